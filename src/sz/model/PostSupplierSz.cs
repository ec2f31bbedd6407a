namespace NordeTec.sz.model {
    /// <summary>
    /// 货主支出单请求体 (作废时为单据 Id 和作废原因)
    /// </summary>
    public class PostSupplierSz {
        public string Id { get; set; }
        public string Description { get; set; }
    }
}
