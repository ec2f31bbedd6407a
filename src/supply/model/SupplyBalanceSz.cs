namespace NordeTec.supply.model
{
    /// <summary>
    /// One expense line of a daily settlement, tied to it by SupplyBalanceId. PayModes keeps
    /// several payment keys in one comma-separated string.
    /// </summary>
    public class SupplyBalanceSz
    {

        /// <summary>
        ///唯一标识 guid 
        /// </summary>
        public string Id { get; set; }

        public int? Px { get; set; }
        /// <summary>
        ///上架日结表 （外键） 
        /// </summary>
        public string SupplyBalanceId { get; set; }
        /// <summary>
        ///商户设置支出类型(外键) 
        /// </summary>
        public string SzTypeId { get; set; }
        /// <summary>
        ///支付方式 
        ///格式为    key1,key2,key3； 
        /// </summary>
        public string PayModes { get; set; }
        /// <summary>
        ///支出总金额 
        /// </summary>
        public decimal? PayMoney { get; set; }

        #region cp 
        /// <summary>
        ///支出类型名称
        /// </summary>
        public string SzTypeName { get; set; }
        #endregion 
    }
}
