/*
 * WeightMode is 1 here; cast by number to SupplyEnum1, it becomes PackageMode.
 */
namespace NordeTec.supply.model
{
    public enum SupplyModeEnum
    {
        WeightMode = 1,
        PackageMode = 2
    }
}
