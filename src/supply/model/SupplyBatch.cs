/*
 * Describes one supply batch record: batch and supply codes, supplier, car number, payment state
 * and a change marker. ByTable attributes name table t_supply_batch, give each mapped property a
 * column and mark Id as the primary key. The two lists and MqttOptType have no column attribute.
 */
using NordeTec.common.annotation;
using NordeTec.product.model;
using NordeTec.sz.model;
using System.Collections.Generic;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 上架的批次表
    /// </summary>
    [ByTable(Table = "t_supply_batch")]
    public class SupplyBatch
    {
        /// <summary>
        ///唯一标识 
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        /// <summary>
        ///批次码 
        /// </summary>
        [ByTable(Column = "batch_code")]
        public string BatchCode { get; set; }
        /// <summary>
        ///供应流水号 
        /// </summary>
        [ByTable(Column = "supply_code")]
        public string SupplyCode { get; set; }
        /// <summary>
        ///供应商表(外键) 
        /// </summary>
        [ByTable(Column = "supplier_id")]
        public string SupplierId { get; set; }
        /// <summary>
        ///车牌号 
        /// </summary>
        [ByTable(Column = "car_no")]
        public string CarNo { get; set; }
        /// <summary>
        ///批次码状态  0 等待支付  1  支付完成 
        /// </summary>
        [ByTable(Column = "state")]
        public int? State { get; set; }
        /// <summary>
        ///  0没有变化   1保存被修改 2  付款状态被修改  3  删除
        /// </summary> 
        [ByTable(Column = "did_data")]
        public byte? DidData { get; set; }

        #region 供应支出表头，不同步
        /// <summary>
        /// Plain backing field: the setter stores the given list itself and the getter returns it,
        /// so callers share one list instance. It is null until assigned.
        /// </summary>
        private List<SupplierSz> _szList;
        /// <summary>
        /// 供应支出表头，不同步
        /// </summary>
        public List<SupplierSz> SzList
        {
            get
            {
                return _szList;
            }
            set
            {
                _szList = value;

            }
        }
        #endregion 

        #region 供应品项，不同步
        /// <summary>
        /// Same pass-through pattern as SzList, holding Product items; null until set.
        /// </summary>
        private List<Product> _productList;
        /// <summary>
        /// 供应品项，不同步
        /// </summary>
        public List<Product> ProductList
        {
            get
            {
                return _productList;
            }
            set
            {
                _productList = value;

            }
        }
        #endregion

        #region qz 
        /// <summary>
        /// Has no ByTable column, unlike the mapped fields above.
        /// </summary>
        public int? MqttOptType { get; set; }
         
        #endregion 
    }
}
