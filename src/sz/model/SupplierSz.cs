namespace NordeTec.sz.model {
    /// <summary>
    /// 货主支出单（供应支出表头，不保存在本地）
    /// </summary>
    public class SupplierSz {
    }
}
