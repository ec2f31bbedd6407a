/*
 * Same member names as SupplyModeEnum but with swapped values, so PackageMode is 1 here.
 */
namespace NordeTec.supply.model
{
    public enum SupplyEnum1
    {
        PackageMode = 1,
        WeightMode = 2
    }
}
