/*
 * Holds one product's line in a supply daily balance and turns its raw counts, weights and money
 * into display strings. SupplyMode picks the branch for nearly every derived property: 2 is
 * treated as supplied by piece, 1 as supplied by weight, and any other value, null included,
 * yields empty, backslash or null text. Several string properties are computed lazily: their
 * getters call InitSaleInfo or InitSaleInfo3, which fill a group of private fields in one pass,
 * and later reads return the stored text. Nothing clears these fields, so sale and supply values
 * should be set before any of these strings is first read.
 */
using NordeTec.common.annotation;
using NordeTec.common.utils;
using NordeTec.sale.model;
using NordeTec.tenant.model;
using System.Collections.Generic;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 上架日结货品明细
    /// </summary> 
    public class SupplyBalanceProduct
    {
        /// <summary>
        ///唯一标示 guid 
        /// </summary>
        public string Id { get; set; }
        public int? Px { get; set; }
        /// <summary>
        ///上架日结表（外键） 
        /// </summary>
        public string SupplyBalanceId { get; set; }
        /// <summary>
        ///货品id（外键） 
        /// </summary>
        public string ProductId { get; set; }
        /// <summary>
        ///半成品上架方式 
        /// </summary>
        public int? SupplyMode { get; set; }
        /// <summary>
        ///订货件数 
        /// </summary>
        public decimal? SupplyCount { get; set; }
        /// <summary>
        ///订货重量 
        /// </summary>
        public decimal? SupplyWeight { get; set; }
        /// <summary>
        ///成本价 
        /// </summary>
        public decimal? PrimeMoney { get; set; }
        /// <summary>
        ///销货总件数 
        /// </summary>
        public decimal? SaleCount { get; set; }
        /// <summary>
        ///销货总重量 
        /// </summary>
        public decimal? SaleWeight { get; set; }
        /// <summary>
        ///销货总金额 
        /// </summary>
        public decimal? SaleMoney { get; set; }
        /// <summary>
        ///批次码 
        /// </summary>
        public string SupplyBatchCode { get; set; }
        /// <summary>
        ///车牌号 
        /// </summary>
        public string CarNo { get; set; }
        /// <summary>
        ///售出单数 
        /// </summary>
        public decimal? SaleOrderCount { get; set; }
        /// <summary>
        ///按件销售单数 
        /// </summary>
        public decimal? PackageSaleOrderCount { get; set; }
        /// <summary>
        ///按件销售货品件数 
        /// </summary>
        public decimal? PackageSaleCount { get; set; }
        /// <summary>
        ///按件销售金额
        /// </summary>
        public decimal? PackageSaleMoney { get; set; }
        /// <summary>
        ///按件销售货品成本金额
        /// </summary>
        public decimal? PackagePrimeMoney { get; set; }
        /// <summary>
        ///大小票费用
        /// </summary>
        public decimal? UnitDxFee { get; set; }
        #region cp
        /// <summary>
        ///货品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        ///货品大小票总费用
        /// </summary>
        public decimal? DxMoney
        {
            // Total fee is the per-unit fee times sold weight in weight mode, or times sold pieces
            // in piece mode, rounded to 2 places. For example, a fee of 0.5 and a sold weight of
            // 120.4 give 60.2. A null or negative UnitDxFee, or a mode other than 1 or 2, gives
            // null.
            get
            {
                if (UnitDxFee != null && UnitDxFee >= 0)
                {
                    if (IsSupplyByWeight == true)
                    {
                        // A null SaleWeight counts as zero here, so the fee becomes 0 rather than
                        // null.
                        return MathCalculateUtil.Round(UnitDxFee.GetValueOrDefault() * SaleWeight.GetValueOrDefault(), 2);
                    }
                    else if (IsSupplyByPackage == true)
                    {
                        return MathCalculateUtil.Round(UnitDxFee.GetValueOrDefault() * SaleCount.GetValueOrDefault(), 2);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A null DxMoney is printed as zero through GetValueOrDefault, so an absent fee looks the
        /// same as a zero fee in this text.
        /// </summary>
        public string ProductNameWithDxMoney { get { return this.ProductName + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(this.DxMoney.GetValueOrDefault(), 2); } }

        /// <summary>
        ///上架盈亏
        /// </summary>
        public string Gap
        {
            // Signed difference of sold minus supplied, in pieces for piece mode and in weight for
            // weight mode. For example, 52 sold against 50 supplied gives a gap of 2, printed with
            // a leading plus. A non-positive gap keeps the formatter's own sign, a null formatter
            // result becomes empty, and other modes give an empty string.
            get
            {
                if (IsSupplyByPackage == true)
                {
                    // Null counts are treated as zero, so a missing SupplyCount makes the gap
                    // equal to the whole sold count.
                    var gap = this.SaleCount.GetValueOrDefault() - this.SupplyCount.GetValueOrDefault();
                    if (gap > 0)
                    {
                        return "+" + MathCalculateUtil.ToString(gap, "0.####");
                    }
                    else
                    {
                        return MathCalculateUtil.ToString(gap, "0.####") ?? "";
                    }
                }
                else if (IsSupplyByWeight == true)
                {
                    var gap = this.SaleWeight.GetValueOrDefault() - this.SupplyWeight.GetValueOrDefault();
                    if (gap > 0)
                    {
                        return "+" + MathCalculateUtil.ToString(gap, "0.####");
                    }
                    else
                    {
                        return MathCalculateUtil.ToString(gap, "0.####") ?? "";
                    }
                }
                else
                    return "";
            }
        }
        /// <summary>
        /// Cache for AveragePriceAsString2. Once it is non-null it is returned as is, and every
        /// branch below assigns it, so the text is worked out only once per object.
        /// </summary>
        private string _avgPriceAsString2 = null;
        /// <summary>
        ///上架均价，方便打印
        /// </summary> 
        public string AveragePriceAsString2
        {
            get
            {
                if (_avgPriceAsString2 != null)
                    return _avgPriceAsString2;
                if (IsSupplyByWeight == true)
                {
                    // A zero or missing sold weight shows a backslash instead of dividing by zero.
                    if (this.SaleWeight.GetValueOrDefault() == 0)
                    {
                        _avgPriceAsString2 = "\\";
                    }
                    else
                    {
                        _avgPriceAsString2 = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.SaleMoney.GetValueOrDefault() / this.SaleWeight.GetValueOrDefault(), 2) + "/" + TenantConfig.GetProductWeightUnit();
                    }
                }
                else if (IsSupplyByPackage == true)
                {
                    // Piece mode can give two lines. The first is total SaleMoney over all sold
                    // pieces. The second, added only when weight was sold, is the money not taken
                    // by whole-piece sales divided by the sold weight. For example, SaleMoney 600,
                    // SaleCount 40, PackageSaleMoney 400 and SaleWeight 20 give 15.00/件 and then
                    // 10.00 per weight unit.
                    if (this.SaleCount.GetValueOrDefault() != 0)
                    {
                        _avgPriceAsString2 = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.SaleMoney.GetValueOrDefault() / this.SaleCount.GetValueOrDefault(), 2) + "/件";
                    }
                    else
                    {
                        _avgPriceAsString2 = "\\";
                    }
                    if (this.SaleWeight.GetValueOrDefault() != 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_avgPriceAsString2))
                        {
                            // Lines are joined with CR LF, so the two prices print on separate
                            // lines.
                            _avgPriceAsString2 += "\r\n";
                        }
                        else
                        {
                            _avgPriceAsString2 = "";
                        }
                        _avgPriceAsString2 += MathCalculateUtil.RoundAsStringWithDecimalExactly((SaleMoney.GetValueOrDefault() - PackageSaleMoney.GetValueOrDefault()) / this.SaleWeight.GetValueOrDefault(), 2) + "/" + TenantConfig.GetProductWeightUnit();
                    }
                    // A backslash stands in whenever nothing printable was produced.
                    if (string.IsNullOrWhiteSpace(_avgPriceAsString2))
                        _avgPriceAsString2 = "\\";
                }
                else
                {
                    // Modes other than 1 or 2 also cache a backslash.
                    _avgPriceAsString2 = "\\";
                }
                return _avgPriceAsString2;
            }
        }


        /// <summary>
        ///销货总重量
        /// </summary>
        public string SaleWeightAsString
        {
            get
            {
                // Zero and null both show as a backslash rather than a number.
                if (this.SaleWeight.GetValueOrDefault() == 0)
                {
                    return "\\";
                }
                else
                    return MathCalculateUtil.ToString(this.SaleWeight.GetValueOrDefault(), "0.####");
            }
        }

        /// <summary>
        ///销货总件数
        /// </summary>
        public string SaleCountAsString
        {
            get
            {
                if (this.SaleCount.GetValueOrDefault() == 0)
                {
                    return "\\";
                }
                else
                    return MathCalculateUtil.ToString(this.SaleCount.GetValueOrDefault(), "0.####");
            }
        }

        /// <summary>
        /// Shared with SaleMoneyAsString, AveragePriceAsString and PrimeMoneyAsString: one
        /// InitSaleInfo call fills all four of these fields together.
        /// </summary>
        private string _saleCountOrWeightAsString;
        /// <summary>
        ///销货总件数或重量
        /// </summary>
        public string SaleCountOrWeightAsString
        {
            get
            {
                // Only non-blank text counts as cached. When InitSaleInfo leaves this field null,
                // as it does in a mode other than 1 or 2, the whole computation runs again on
                // every read.
                if (!string.IsNullOrWhiteSpace(_saleCountOrWeightAsString)) return _saleCountOrWeightAsString;
                InitSaleInfo();
                return _saleCountOrWeightAsString;
            }
        }
        private string _saleMoneyAsString;
        /// <summary>
        ///销货总金额
        /// </summary>
        public string SaleMoneyAsString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_saleMoneyAsString)) return _saleMoneyAsString;
                InitSaleInfo();
                return _saleMoneyAsString;
            }
        }
        private string _avgPriceAsString;
        /// <summary>
        ///销货均价
        /// </summary>
        public string AveragePriceAsString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_avgPriceAsString)) return _avgPriceAsString;
                InitSaleInfo();
                return _avgPriceAsString;
            }
        }

        private string _primeMoneyAsString;
        /// <summary>
        ///销货总成本
        /// </summary>
        public string PrimeMoneyAsString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_primeMoneyAsString)) return _primeMoneyAsString;
                InitSaleInfo();
                return _primeMoneyAsString;
            }
        }

        /// <summary>
        /// Filled only by InitSaleInfo3, separately from the InitSaleInfo fields; blank counts as
        /// not yet computed.
        /// </summary>
        private string _avgPriceAsString3;
        /// <summary>
        ///销货均价3(仅显示售出散件的均价，不显示整件的)
        /// </summary>
        public string AveragePriceAsString3
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_avgPriceAsString3)) return _avgPriceAsString3;
                InitSaleInfo3();
                return _avgPriceAsString3;
            }
        }

        /// <summary>
        /// This getter and the next two check for null rather than blank. InitSaleInfo ends by
        /// turning a blank value into an empty string, so after one pass even an empty result stays
        /// cached. These three fields get non-empty text only in piece mode, and only when some
        /// orders were not whole-piece sales.
        /// </summary>
        private string _packageSaleMoneyAsString;
        /// <summary>
        ///销售总金额
        /// </summary>
        public string PackageSaleMoneyAsString
        {
            get
            {
                if (_packageSaleMoneyAsString != null) return _packageSaleMoneyAsString;
                InitSaleInfo();
                return _packageSaleMoneyAsString;
            }
        }
        /// <summary>
        /// Holds the overall per-piece price, all SaleMoney over all SaleCount, rather than the
        /// whole-piece price shown on the first line of AveragePriceAsString.
        /// </summary>
        private string _packageAvgPriceAsString;
        /// <summary>
        ///平均价格
        /// </summary>
        public string PackageAvgPriceAsString
        {
            get
            {
                if (_packageAvgPriceAsString != null) return _packageAvgPriceAsString;
                InitSaleInfo();
                return _packageAvgPriceAsString;
            }
        }
        private string _packagePrimeMoneyAsString;
        /// <summary>
        ///成本金额
        /// </summary>
        public string PackagePrimeMoneyAsString
        {
            get
            {
                if (_packagePrimeMoneyAsString != null) return _packagePrimeMoneyAsString;
                InitSaleInfo();
                return _packagePrimeMoneyAsString;
            }
        }

        /// <summary>
        /// Builds the count, money, cost and average-price texts for both modes in one pass and
        /// stores them in the cache fields read by the getters above. In a mode other than 1 or 2
        /// the four main fields stay null, and only the three Package* fields are set, to empty
        /// strings.
        /// </summary>
        private void InitSaleInfo()
        {
            if (IsSupplyByPackage == true)
            {
                // These locals collect the piece-mode texts line by line and are copied to the
                // fields at the end of the branch.
                string _packageSaleCount = string.Empty;
                string _packageSaleMoney = string.Empty;
                string _packagePrimeMoney = string.Empty;
                string _packageAvgPrice = string.Empty;
                // With no sale orders, money and cost show 0.00, count and price show a backslash,
                // and the per-line logic is skipped.
                if (this.SaleOrderCount.GetValueOrDefault() == 0)
                {
                    _packageSaleMoney = "0.00";
                    _packagePrimeMoney = "0.00";
                    _packageSaleCount = "\\";
                    _packageAvgPrice = "\\";
                }
                else
                {
                    // First line, for whole-piece sales: the count with the 件 suffix, money and
                    // cost to 2 places, and money per piece. For example, PackageSaleMoney 450
                    // over PackageSaleCount 30 gives 15.00/件.
                    if (this.PackageSaleOrderCount.GetValueOrDefault() != 0)
                    {
                        if (this.PackageSaleCount.GetValueOrDefault() == 0)
                        {
                            _packageSaleCount += "\\";
                        }
                        else
                        {
                            _packageSaleCount += MathCalculateUtil.ToString(PackageSaleCount.GetValueOrDefault(), "0.####") + "件";
                        }
                        _packageSaleMoney += MathCalculateUtil.RoundAsStringWithDecimalExactly(this.PackageSaleMoney.GetValueOrDefault(), 2);
                        _packagePrimeMoney += MathCalculateUtil.RoundAsStringWithDecimalExactly(this.PackagePrimeMoney.GetValueOrDefault(), 2);
                        // If either value is zero, a backslash is shown instead of a price, which
                        // also avoids dividing by zero.
                        if (this.PackageSaleCount.GetValueOrDefault() == 0 || this.PackageSaleMoney.GetValueOrDefault() == 0)
                        {
                            _packageAvgPrice += "\\";
                        }
                        else
                        {
                            _packageAvgPrice += MathCalculateUtil.RoundAsStringWithDecimalExactly(this.PackageSaleMoney.GetValueOrDefault() / this.PackageSaleCount.GetValueOrDefault(), 2) + "/件";
                        }
                    }

                    // 处理按重量卖的情况
                    if (this.SaleOrderCount.GetValueOrDefault() != this.PackageSaleOrderCount.GetValueOrDefault())
                    {
                        // Separators are added to all four texts only when a first line exists, so
                        // the lines in each column stay aligned. The check uses the count text,
                        // which is non-blank whenever the first line was built.
                        if (!string.IsNullOrWhiteSpace(_packageSaleCount))
                        {
                            _packageSaleCount += "\r\n";
                            _packageSaleMoney += "\r\n";
                            _packagePrimeMoney += "\r\n";
                            _packageAvgPrice += "\r\n";
                        }
                        // The by-weight line uses what remains after whole-piece sales: remaining
                        // pieces, money and cost are the totals minus the Package* values.
                        // Continuing the example, SaleCount 40, SaleMoney 650 and SaleWeight 25
                        // give 10件 followed directly by 25 and the weight unit, then 200.00, then
                        // 8.00 per unit.
                        var packageSaleCount = this.SaleCount.GetValueOrDefault() - this.PackageSaleCount.GetValueOrDefault();
                        if (packageSaleCount == 0 && this.SaleWeight.GetValueOrDefault() == 0)
                        {
                            _packageSaleCount += "\\";
                        }
                        else
                        {
                            // Pieces and weight are appended without a separator, and each part
                            // appears only when it is non-zero.
                            if (packageSaleCount != 0)
                            {
                                _packageSaleCount += MathCalculateUtil.ToString(packageSaleCount, "0.####") + "件";
                            }
                            if (this.SaleWeight.GetValueOrDefault() != 0)
                            {
                                _packageSaleCount += MathCalculateUtil.ToString(this.SaleWeight.GetValueOrDefault(), "0.####") + TenantConfig.GetProductWeightUnit();
                            }
                        }


                        var packageSaleMoney = this.SaleMoney.GetValueOrDefault() - this.PackageSaleMoney.GetValueOrDefault();
                        _packageSaleMoney += MathCalculateUtil.RoundAsStringWithDecimalExactly(packageSaleMoney, 2);

                        var packagePrimeMoney = this.PrimeMoney.GetValueOrDefault() - this.PackagePrimeMoney.GetValueOrDefault();
                        _packagePrimeMoney += MathCalculateUtil.RoundAsStringWithDecimalExactly(packagePrimeMoney, 2);

                        // The by-weight price divides the remaining money by the full SaleWeight;
                        // zero weight or zero remaining money shows a backslash.
                        if (this.SaleWeight.GetValueOrDefault() == 0 || packageSaleMoney == 0)
                        {
                            _packageAvgPrice += "\\";
                        }
                        else
                        {
                            _packageAvgPrice += MathCalculateUtil.RoundAsStringWithDecimalExactly(packageSaleMoney / this.SaleWeight.GetValueOrDefault(), 2) + "/" + TenantConfig.GetProductWeightUnit();
                        }
                        // These three Package* fields get whole-product totals rather than
                        // by-weight remainders, and this is the only place they receive numbers.
                        if (SaleCount.GetValueOrDefault() == 0 || SaleMoney.GetValueOrDefault() == 0)
                        {
                            _packageAvgPriceAsString = "\\";
                        }
                        else
                        {
                            _packageAvgPriceAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(SaleMoney.GetValueOrDefault() / SaleCount.GetValueOrDefault(), 2) + "/件";
                        }
                        _packageSaleMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.SaleMoney.GetValueOrDefault(), 2);
                        _packagePrimeMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.PrimeMoney.GetValueOrDefault(), 2);
                    }
                }
                _saleCountOrWeightAsString = _packageSaleCount;
                _saleMoneyAsString = _packageSaleMoney;
                _primeMoneyAsString = _packagePrimeMoney;
                _avgPriceAsString = _packageAvgPrice;
            }
            else if (IsSupplyByWeight == true)
            {
                // Weight mode shows pieces first and then weight. For example, SaleCount 3 and
                // SaleWeight 12.5 give 3件12.5 followed by the unit. If both are zero, a backslash
                // is shown.
                if (SaleCount.GetValueOrDefault() == 0 && this.SaleWeight.GetValueOrDefault() == 0)
                {
                    _saleCountOrWeightAsString = "\\";
                }
                else
                {
                    if (this.SaleWeight.GetValueOrDefault() != 0)
                    {
                        // Uses the cached Unit, which in weight mode is the tenant weight unit as
                        // read on the first access.
                        _saleCountOrWeightAsString = MathCalculateUtil.ToString(this.SaleWeight.GetValueOrDefault(), "0.####") + this.Unit;
                    }
                    if (this.SaleCount.GetValueOrDefault() != 0)
                    {
                        // Prepends the piece count so it comes before any weight text already
                        // built.
                        _saleCountOrWeightAsString = MathCalculateUtil.ToString(this.SaleCount.GetValueOrDefault(), "0.####") + "件" + _saleCountOrWeightAsString;
                    }
                }
                _saleMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.SaleMoney.GetValueOrDefault(), 2);
                _primeMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.PrimeMoney.GetValueOrDefault(), 2);
                // The average is SaleMoney over SaleWeight; zero weight or zero money shows a
                // backslash.
                if (SaleWeight.GetValueOrDefault() != 0 && this.SaleMoney.GetValueOrDefault() != 0)
                {
                    _avgPriceAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.SaleMoney.GetValueOrDefault() / this.SaleWeight.GetValueOrDefault(), 2) + "/" + TenantConfig.GetProductWeightUnit();
                }
                else
                {
                    _avgPriceAsString = "\\";
                }
            }
            // These checks run in every mode, so after any InitSaleInfo call these three fields
            // are non-null and their getters stop calling back in.
            if (string.IsNullOrWhiteSpace(_packageSaleMoneyAsString))
                _packageSaleMoneyAsString = "";
            if (string.IsNullOrWhiteSpace(_packagePrimeMoneyAsString))
                _packagePrimeMoneyAsString = "";
            if (string.IsNullOrWhiteSpace(_packageAvgPriceAsString))
                _packageAvgPriceAsString = "";
        }

        /// <summary>
        /// Computes only the price shown by AveragePriceAsString3. In piece mode it picks a single
        /// line. If some orders were not whole-piece sales, it uses the remaining money over
        /// SaleWeight. Otherwise, if there were whole-piece orders, it uses money per whole piece.
        /// Outside modes 1 and 2 the field stays null, so each read recomputes.
        /// </summary>
        private void InitSaleInfo3()
        {
            if (IsSupplyByPackage == true)
            {
                // This is a local variable that shares its name with a field; the field read by
                // PackageAvgPriceAsString is not changed here.
                var _packageAvgPriceAsString = string.Empty;
                if (this.SaleOrderCount.GetValueOrDefault() == 0)
                {
                    _packageAvgPriceAsString = "\\";
                }
                else
                {
                    // 处理按重量卖的情况
                    if (this.SaleOrderCount.GetValueOrDefault() != this.PackageSaleOrderCount.GetValueOrDefault())
                    {
                        var packageSaleMoney = this.SaleMoney.GetValueOrDefault() - this.PackageSaleMoney.GetValueOrDefault();
                        if (this.SaleWeight.GetValueOrDefault() == 0 || packageSaleMoney == 0)
                        {
                            _packageAvgPriceAsString += "\\";
                        }
                        else
                        {
                            _packageAvgPriceAsString += MathCalculateUtil.RoundAsStringWithDecimalExactly(packageSaleMoney / this.SaleWeight.GetValueOrDefault(), 2) + "/" + TenantConfig.GetProductWeightUnit();
                        }
                    }
                    else if (this.PackageSaleOrderCount.GetValueOrDefault() != 0)
                    {
                        if (this.PackageSaleCount.GetValueOrDefault() == 0 || this.PackageSaleMoney.GetValueOrDefault() == 0)
                        {
                            _packageAvgPriceAsString += "\\";
                        }
                        else
                        {
                            _packageAvgPriceAsString += MathCalculateUtil.RoundAsStringWithDecimalExactly(this.PackageSaleMoney.GetValueOrDefault() / this.PackageSaleCount.GetValueOrDefault(), 2) + "/件";
                        }
                    }
                }
                _avgPriceAsString3 = _packageAvgPriceAsString;
            }
            else if (IsSupplyByWeight == true)
            {
                // Same by-weight average as InitSaleInfo, with a backslash for zero weight or zero
                // money.
                if (SaleWeight.GetValueOrDefault() != 0 && this.SaleMoney.GetValueOrDefault() != 0)
                {
                    _avgPriceAsString3 = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.SaleMoney.GetValueOrDefault() / this.SaleWeight.GetValueOrDefault(), 2) + "/" + TenantConfig.GetProductWeightUnit();
                }
                else
                {
                    _avgPriceAsString3 = "\\";
                }
            }
        }


        /// <summary>
        ///上架件数或重量
        /// </summary>
        public string SupplyCountOrWeight
        {
            // Returns a bare number with no unit, and an empty string for other modes.
            get
            {
                if (IsSupplyByPackage == true)
                {
                    return MathCalculateUtil.ToString(this.SupplyCount.GetValueOrDefault(), "0.####");
                }
                else if (IsSupplyByWeight == true)
                {
                    return MathCalculateUtil.ToString(this.SupplyWeight.GetValueOrDefault(), "0.####");
                }
                return "";
            }
        }
        /// <summary>
        ///上架件数或重量（带单位）
        /// </summary>
        public string SupplyCountOrWeightAsString
        {
            // Piece mode appends 件 and weight mode appends the tenant weight unit; other modes
            // give an empty string.
            get
            {
                if (IsSupplyByPackage == true)
                {
                    return MathCalculateUtil.ToString(this.SupplyCount.GetValueOrDefault(), "0.####") + "件";
                }
                else if (IsSupplyByWeight == true)
                {
                    return MathCalculateUtil.ToString(this.SupplyWeight.GetValueOrDefault(), "0.####") + TenantConfig.GetProductWeightUnit();
                }
                return "";
            }
        }



        /// <summary>
        ///件数+(重量)
        /// </summary>
        public string SaleCountWithWeightAsString
        {
            // Ignores SupplyMode. The count and weight are each appended only when non-zero, e.g.
            // 4 pieces and 10.5 weight give 4件10.5 followed by the unit. If both are zero, the
            // result is a backslash.
            get
            {
                string countWithWeightAsString = string.Empty;
                if (this.SaleCount.GetValueOrDefault() != 0)
                {
                    countWithWeightAsString += MathCalculateUtil.ToString(this.SaleCount.GetValueOrDefault(), "0.####") + "件";
                }
                if (this.SaleWeight.GetValueOrDefault() != 0)
                {
                    countWithWeightAsString += MathCalculateUtil.ToString(this.SaleWeight.GetValueOrDefault(), "0.####") + TenantConfig.GetProductWeightUnit();
                }
                if (string.IsNullOrWhiteSpace(countWithWeightAsString))
                    countWithWeightAsString = "\\";
                return countWithWeightAsString;
            }
        }
        private string _unit = null;
        /// <summary>
        ///单位，件、斤、公斤、kg等
        /// </summary>
        public string Unit
        {
            get
            {
                // Once non-null, the value is kept. Piece mode fixes it to 件 and weight mode takes
                // the tenant unit, so later changes to SupplyMode or to the tenant unit are not
                // reflected. Other modes leave it null and recompute it on each read.
                if (_unit != null) return _unit;
                if (IsSupplyByPackage == true)
                {
                    _unit = "件";
                }
                else if (IsSupplyByWeight == true)
                {
                    _unit = TenantConfig.GetProductWeightUnit();
                }
                return _unit;
            }
        }

        /// <summary>
        ///是否按件上架
        /// </summary>
        [IgnoreCopy]
        public bool? IsSupplyByPackage { get { return this.SupplyMode == 2; } }
        /// <summary>
        ///是否称重上架
        /// </summary>
        [IgnoreCopy]
        public bool? IsSupplyByWeight { get { return this.SupplyMode == 1; } }
        /// <summary>
        /// 产品计重单位
        /// eg:公斤、斤等
        /// </summary>
        public string ProductWeightUnit
        {
            // Read from TenantConfig on every call, unlike the cached Unit.
            get
            {
                return TenantConfig.GetProductWeightUnit();
            }
        }

        #endregion

    }
}
