/*
 * Describes a sale as a mutable object: header values such as document type, VIP id and money
 * totals, plus lists of sale products, payments and further PostSale instances. Each property only
 * gets or sets its backing field, with no checks. Keeping the totals consistent with the lists is
 * up to whoever fills them.
 */
using System;
using System.Collections.Generic;

namespace NordeTec.sale.model
{
    public class PostSale
    {
        private string _id;
        private string _documentType;
        private string _vipId;
        /// <summary>
        /// Money values are nullable decimals, and lifted arithmetic on them yields null if any
        /// operand is null.
        /// </summary>
        private decimal? _saleMoney;
        private decimal? _realMoney;
        private decimal? _orderPayMoney;
        private decimal? _mlMoney;
        private string _description;
        private byte? _bd;
        private DateTime? _createdTime;
        /// <summary>
        /// The three list fields have no initializer, so they are null until assigned. Callers must
        /// check for null before iterating or adding.
        /// </summary>
        private List<PostSaleProduct> _productList;
        private List<pay.model.PostPay> _payList;
        /// <summary>
        /// The element type is PostSale itself, so sales can nest inside other sales to any depth.
        /// </summary>
        private List<PostSale> _saleList;
        private long? _st;
        private long? _et;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; }
        }

        public string VipId
        {
            get { return _vipId; }
            set { _vipId = value; }
        }

        public decimal? SaleMoney
        {
            get { return _saleMoney; }
            set { _saleMoney = value; }
        }

        public decimal? RealMoney
        {
            get { return _realMoney; }
            set { _realMoney = value; }
        }

        public decimal? OrderPayMoney
        {
            get { return _orderPayMoney; }
            set { _orderPayMoney = value; }
        }

        public decimal? MlMoney
        {
            get { return _mlMoney; }
            set { _mlMoney = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public byte? Bd
        {
            get { return _bd; }
            set { _bd = value; }
        }

        public DateTime? CreatedTime
        {
            get { return _createdTime; }
            set { _createdTime = value; }
        }

        /// <summary>
        /// The getter returns the stored list reference itself, so items added or removed through
        /// it change this sale's list directly.
        /// </summary>
        public List<PostSaleProduct> ProductList
        {
            get { return _productList; }
            set { _productList = value; }
        }

        public List<pay.model.PostPay> PayList
        {
            get { return _payList; }
            set { _payList = value; }
        }

        public List<PostSale> SaleList
        {
            get { return _saleList; }
            set { _saleList = value; }
        }

        public long? St
        {
            get { return _st; }
            set { _st = value; }
        }

        public long? Et
        {
            get { return _et; }
            set { _et = value; }
        }
    }
}
