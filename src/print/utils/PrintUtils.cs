/*
 * Turns each kind of business document into XAML text ready for XamlReader, together with an
 * estimated page height. Most builders branch on IsWide. The wide branch fills the wide template's
 * placeholders, hands the body to PrintTemplate's ...Wide builders and returns height 0. The
 * receipt branch assembles paragraphs and four-column tables with the private Paragraph,
 * NarrowTable and NarrowRow helpers. A receipt's height is a template base height plus Lines over
 * the generated fragments times PrintTemplate.TableRowHeight. Supplier statements arrive prebuilt
 * and keep the caller's height on wide paper. Values are formatted by Money, Number and Time, and
 * most document text passes through XmlText before it enters the markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.inventory.model;
using NordeTec.noticeorder.model;
using NordeTec.pay.model;
using NordeTec.pending.model;
using NordeTec.print.model;
using NordeTec.sale.model;
using NordeTec.supply.model;
using NordeTec.sz.model;
using NordeTec.tenant.model;

namespace NordeTec.print.utils
{
    /// <summary>
    /// 打印单据：按打印设置选热敏小票模板或宽幅模板，用 PrintTemplate 填好。
    /// 这个文件只拼模板文本 (不用 WPF)，打印到默认打印机在 PrintUtils.Printer.cs。
    /// 填写顺序：先填单据内容，再 MakeTenantInfo (它会加入 #{FontSize}、#{WmCodeWidth})，最后 MakeFlowDocument(Wide)。
    /// </summary>
    public static partial class PrintUtils
    {
        /// <summary>
        /// One timestamp pattern shared by the record, reject and print times of every document.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 是否作废单据：作废单据的编码以 FJ 结尾 (XSFJ、GSJSFJ、ZCFJ 等)
        /// </summary>
        public static bool IsZf(string documentType)
        {
            // A null or empty code is not a void document.
            return documentType != null && documentType.EndsWith("FJ");
        }

        /// <summary>
        /// 打印时间：单据完成时直接打印的，为单据的录入时间 (作废单据为作废时间)；补打的为当前时间
        /// </summary>
        public static string MakePrintTime(bool isDirectly, DateTime recordedTime, bool isZf, DateTime rejectedTime)
        {
            // Only direct prints use a stored time, taking the reject time for void documents.
            // Reprints take the current time from TimeInterval's shared instance.
            if (isDirectly)
            {
                return (isZf ? rejectedTime : recordedTime).ToString(TimeFormat);
            }
            return TimeInterval.GetInstance().CurrentTime().ToString(TimeFormat);
        }

        /// <summary>
        /// 作废备注：作废人 作废时间 作废原因 (已转义，可直接放入模板)
        /// </summary>
        public static string MakeZfBz(string rejectedEmployeeName, DateTime rejectedTime, string rejectedDescription)
        {
            // Blank parts are dropped and the rest trimmed before being joined with single spaces,
            // and the whole text is then escaped once. The time part is never blank, so the result
            // is never empty.
            var parts = new[] { rejectedEmployeeName, rejectedTime.ToString(TimeFormat), rejectedDescription };
            return XmlText(string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim())));
        }

        /// <summary>
        /// 是否宽幅打印：设置了宽幅纸张 (print_wide_size) 时用宽幅模板，否则用热敏小票模板
        /// </summary>
        public static bool IsWide()
        {
            // Read from the print settings on each call, so a change takes effect on the next
            // print; any non-blank value selects wide.
            return !string.IsNullOrWhiteSpace(PrintConfig.Get("print_wide_size"));
        }

        /// <summary>
        /// 销售单、退货单 (及其作废单)
        /// </summary>
        internal static string MakeSale(Sale sale, decimal accountBalance, out double height)
        {
            // The type code drives the void check, the title text and the final document wrapper.
            string documentType = sale.DocumentType;
            bool isZf = IsZf(documentType);
            // Only void documents get a void note; the others pass null.
            string zfBz = isZf ? MakeZfBz(sale.RejectedEmployeeName, sale.RejectedTime.GetValueOrDefault(), sale.RejectedDescription) : null;
            // Passing false means a sale always prints the current time as its print time.
            string printTime = MakePrintTime(false, sale.RecordedTime.GetValueOrDefault(), isZf, sale.RejectedTime.GetValueOrDefault());

            var productInfo = new ProductInfo();
            decimal count = 0, weight = 0;
            // A null product list prints as empty; the count and weight totals are summed from the
            // same rows.
            foreach (SaleProduct saleProduct in sale.ProductList ?? new List<SaleProduct>())
            {
                AddProduct(productInfo, saleProduct.ProductCode, saleProduct.ProductName, saleProduct.ProductCount, saleProduct.ProductWeight, saleProduct.ProductPrice, saleProduct.SaleMoney);
                count += saleProduct.ProductCount.GetValueOrDefault();
                weight += saleProduct.ProductWeight.GetValueOrDefault();
            }
            // Zero totals become null items, which the joins below drop, while the amount is
            // always printed. For example, 3 pieces with no weight give only the count item and
            // the amount item.
            var summary = new List<string> { count == 0 ? null : "件数:" + Number(count), weight == 0 ? null : "重量:" + Number(weight) + TenantConfig.GetProductWeightUnit(), "金额:" + Money(sale.SaleMoney) };
            foreach (Pay salePay in sale.PayList ?? new List<Pay>())
            {
                PayModeEnum payMode = PayModeEnum.FromCode(salePay.PayMode);
                // An unknown payment code is printed as its escaped raw code instead of a mode
                // name.
                summary.Add((payMode == null ? XmlText(salePay.PayMode) : payMode.Name) + ":" + Money(salePay.Money));
            }

            string template;
            if (IsWide())
            {
                // The balance is shown only when VipCode is neither blank nor "0000".
                template = PrintTemplate.SaleTemplateWide.Replace("#{TenantName}", TenantTitle(documentType))
                    .Replace("#{SupplierInfo}", "货主:" + XmlText(sale.SupplierName)).Replace("#{VipInfo}", "客户:" + XmlText(sale.VipName) + (string.IsNullOrWhiteSpace(sale.VipCode) || sale.VipCode == "0000" ? "" : "   余额:" + Money(accountBalance)))
                    .Replace("#{CreatedTime}", "录入:" + Time(sale.RecordedTime)).Replace("#{EmployeeInfo}", "职员:" + XmlText(sale.EmployeeName))
                    .Replace("#{OrderCode}", "单号:" + XmlText(sale.SaleCode)).Replace("#{PrintTime}", "打印:" + printTime);
                // On wide paper the summary items are joined by two spaces into one line, which is
                // held together with the remarks and the void note.
                productInfo.ZfBzInfo = new ZfBzInfo { Summary = string.Join("  ", summary.Where(line => line != null)), Bz = XmlText(sale.Description), ZfBz = zfBz };
                // Products and tenant info are filled in at offset 0 before the wide document
                // wrapper is applied.
                template = PrintTemplate.MakeSaleProductListWide(template, productInfo, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                // A height of zero makes Print fall back to the printer's page height.
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            string product = MakeProductTable(productInfo.PrintProductList);
            // The summary items become one bordered paragraph, one item per line.
            string summaryRow = Paragraph(true, summary.ToArray());
            // The whole customer paragraph is left out for a blank or "0000" code; the phone line
            // appears only when a phone number is present.
            string vipInfo = string.IsNullOrWhiteSpace(sale.VipCode) || sale.VipCode == "0000"
                ? ""
                : Paragraph(true, "客户:" + XmlText(sale.VipName), string.IsNullOrWhiteSpace(sale.VipMobilePhone) ? null : "手机:" + XmlText(sale.VipMobilePhone), "余额:" + Money(accountBalance));
            // Remarks and the void note collapse into one paragraph, labelled according to whether
            // the code is void.
            string description = DescriptionParagraph(MakeDescription(documentType, XmlText(sale.Description), zfBz));
            template = PrintTemplate.SaleTemplate.Replace("#{TenantName}", TitleParagraph(documentType))
                .Replace("#{Header}", Paragraph(false, "单号:" + XmlText(sale.SaleCode), string.IsNullOrWhiteSpace(sale.SupplierName) ? null : "货主:" + XmlText(sale.SupplierName), "职员:" + XmlText(sale.EmployeeName), "录入:" + Time(sale.RecordedTime), "打印:" + printTime))
                .Replace("#{Product}", product).Replace("#{Summary}", summaryRow).Replace("#{VipInfo}", vipInfo).Replace("#{Description}", description);
            template = PrintTemplate.MakeTenantInfo(template, true);
            // Only the generated fragments are counted; the fixed template text has to fit within
            // SaleBaseHeight. For example, 5 product rows plus the header row, a 3-item summary,
            // and no customer or description give 6 + 3 = 9 lines.
            height = PrintTemplate.SaleBaseHeight + Lines(product + summaryRow + vipInfo + description) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 挂单
        /// </summary>
        internal static string MakePendingSale(PendingSale pendingSale, bool isDirectly, out double height)
        {
            // A missing type prints as GD.
            string documentType = pendingSale.DocumentType ?? DocumentTypeEnum.GD.Code;
            // The created time is passed for both times and isZf is false, so pending sales never
            // print as voided.
            string printTime = MakePrintTime(isDirectly, pendingSale.CreatedTime.GetValueOrDefault(), false, pendingSale.CreatedTime.GetValueOrDefault());

            var productInfo = new ProductInfo();
            decimal count = 0, weight = 0;
            foreach (PendingSaleProduct pendingSaleProduct in pendingSale.ProductList ?? new List<PendingSaleProduct>())
            {
                AddProduct(productInfo, pendingSaleProduct.ProductCode, pendingSaleProduct.ProductName, pendingSaleProduct.ProductCount, pendingSaleProduct.ProductWeight, pendingSaleProduct.ProductPrice, pendingSaleProduct.SaleMoney);
                count += pendingSaleProduct.ProductCount.GetValueOrDefault();
                weight += pendingSaleProduct.ProductWeight.GetValueOrDefault();
            }
            // The discount item appears only when PreYhMoney is non-zero. This is a fixed array,
            // and Paragraph and the join drop its nulls.
            var summary = new[] { count == 0 ? null : "件数:" + Number(count), weight == 0 ? null : "重量:" + Number(weight) + TenantConfig.GetProductWeightUnit(), "金额:" + Money(pendingSale.SaleMoney),
                pendingSale.PreYhMoney.GetValueOrDefault() == 0 ? null : "优惠:" + Money(pendingSale.PreYhMoney) };

            string template;
            if (IsWide())
            {
                template = PrintTemplate.SaleTemplateWide.Replace("#{TenantName}", TenantTitle(documentType))
                    .Replace("#{SupplierInfo}", "货主:" + XmlText(pendingSale.SupplierNameOrCount)).Replace("#{VipInfo}", "客户:" + XmlText(pendingSale.VipName))
                    .Replace("#{CreatedTime}", "录入:" + Time(pendingSale.CreatedTime)).Replace("#{EmployeeInfo}", "职员:" + XmlText(pendingSale.EmployeeName))
                    .Replace("#{OrderCode}", "单号:" + XmlText(pendingSale.SaleCode)).Replace("#{PrintTime}", "打印:" + printTime);
                // No void note is set for pending sales.
                productInfo.ZfBzInfo = new ZfBzInfo { Summary = string.Join("  ", summary.Where(line => line != null)), Bz = XmlText(pendingSale.Description) };
                template = PrintTemplate.MakeSaleProductListWide(template, productInfo, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            string product = MakeProductTable(productInfo.PrintProductList);
            string summaryRow = Paragraph(true, summary);
            string description = DescriptionParagraph(MakeDescription(documentType, XmlText(pendingSale.Description), null));
            // The receipt header starts with the customer, unlike the sale receipt.
            template = PrintTemplate.PendingSaleTemplate.Replace("#{TenantName}", TitleParagraph(documentType))
                .Replace("#{Header}", Paragraph(false, "客户:" + XmlText(pendingSale.VipName), "单号:" + XmlText(pendingSale.SaleCode), "货主:" + XmlText(pendingSale.SupplierNameOrCount), "职员:" + XmlText(pendingSale.EmployeeName), "录入:" + Time(pendingSale.CreatedTime), "打印:" + printTime))
                .Replace("#{Product}", product).Replace("#{Summary}", summaryRow).Replace("#{Description}", description);
            template = PrintTemplate.MakeTenantInfo(template, true);
            // Counts the same fragments as MakeSale, except the customer paragraph, which this
            // template lacks.
            height = PrintTemplate.SaleBaseHeight + Lines(product + summaryRow + description) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 客户的结算单、充值单、退款单、历史欠款单 (及其作废单)
        /// </summary>
        internal static string MakeVipJs(Sale sale, decimal balance, bool isDirectly, out double height)
        {
            // A null type becomes empty so that the prefix checks below cannot throw.
            string documentType = sale.DocumentType ?? "";
            bool isZf = IsZf(documentType);
            // These are prefix checks, so any code beginning with HYQK, HYJS or HYXDJS matches,
            // including longer codes.
            bool isQk = documentType.StartsWith(DocumentTypeEnum.HYQK.Code);
            bool isJs = documentType.StartsWith(DocumentTypeEnum.HYJS.Code) || documentType.StartsWith(DocumentTypeEnum.HYXDJS.Code);
            // Amounts print unsigned: for HYQK the real money, otherwise the received money, so
            // -50 prints as 50.00. Debt documents always show the on-account mode name.
            var zfBzInfo = new ZfBzInfo
            {
                ZfTitle = "支付方式",
                // 历史欠款记在账上，即赊账
                Zffs = isQk ? PayModeEnum.SZ.Name : XmlText(sale.ZFFS),
                Je = Money(Math.Abs((isQk ? sale.RealMoney : sale.ReceivedMoney).GetValueOrDefault())),
                Yh = Money(sale.PreYhMoney),
                Bz = XmlText(sale.Description),
                ZfBz = isZf ? MakeZfBz(sale.RejectedEmployeeName, sale.RejectedTime.GetValueOrDefault(), sale.RejectedDescription) : null
            };
            // Any customer document that is not a settlement, such as a top-up, refund or debt
            // record, takes the amount-only layout.
            return MakeJs(documentType, true, !isJs, "客户:" + XmlText(sale.VipName), XmlText(sale.VipMobilePhone), XmlText(sale.SaleCode), XmlText(sale.EmployeeName), sale.RecordedTime,
                MakePrintTime(isDirectly, sale.RecordedTime.GetValueOrDefault(), isZf, sale.RejectedTime.GetValueOrDefault()), zfBzInfo, "余额:" + Money(balance), out height);
        }

        /// <summary>
        /// 货主的结算单、预付单、平账单 (及其作废单)
        /// </summary>
        internal static string MakeSupplierJs(SupplyBalance supplyBalance, decimal balance, bool isDirectly, out double height)
        {
            // A null type becomes empty so that the comparisons below work on text.
            string documentType = supplyBalance.DocumentType ?? "";
            bool isZf = IsZf(documentType);
            // Only the exact GSTK code gets the amount-only layout and an unsigned amount; other
            // amounts keep their sign.
            bool isTk = documentType == DocumentTypeEnum.GSTK.Code;
            var zfBzInfo = new ZfBzInfo
            {
                ZfTitle = "支付方式",
                Zffs = XmlText(supplyBalance.ZFFS),
                Je = Money(isTk ? Math.Abs(supplyBalance.PayMoney.GetValueOrDefault()) : supplyBalance.PayMoney),
                Yh = Money(supplyBalance.PayDiscountMoney),
                // 补结算的单据在备注前加结算日期
                Bz = (supplyBalance.IsBd ? "(结:" + supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "") + XmlText(supplyBalance.Description),
                ZfBz = isZf ? MakeZfBz(supplyBalance.RejectedEmployeeName, supplyBalance.RejectedTime.GetValueOrDefault(), supplyBalance.RejectedDescription) : null
            };
            // Suppliers pass isVip false, so the receipt labels the discount as rounding and
            // MakeTenantInfo also receives false.
            return MakeJs(documentType, false, isTk, "货主:" + XmlText(supplyBalance.SupplierName), XmlText(supplyBalance.SupplierMobilePhone), XmlText(supplyBalance.BalanceCode), XmlText(supplyBalance.EmployeeName), supplyBalance.RecordedTime,
                MakePrintTime(isDirectly, supplyBalance.RecordedTime.GetValueOrDefault(), isZf, supplyBalance.RejectedTime.GetValueOrDefault()), zfBzInfo, "货款:" + Money(balance), out height);
        }

        /// <summary>
        /// 结算类单据：isCz 时只有金额 (大小写) 和支付方式，否则有结算金额、优惠 (货主为抹零) 金额和支付方式
        /// </summary>
        private static string MakeJs(string documentType, bool isVip, bool isCz, string vipOrSupplierInfo, string mobilePhone, string orderCode, string employeeName,
            DateTime? recordedTime, string printTime, ZfBzInfo zfBzInfo, string balanceInfo, out double height)
        {
            string template;
            if (IsWide())
            {
                // The wide header has its own placeholders, and each label is added here in front
                // of the value.
                template = PrintTemplate.JsTemplateWide.Replace("#{TenantName}", TenantTitle(documentType))
                    .Replace("#{VipOrSupplierInfo}", vipOrSupplierInfo).Replace("#{VipOrSupplierMobilePhone}", "手机:" + mobilePhone)
                    .Replace("#{CreatedTime}", "录入:" + Time(recordedTime)).Replace("#{EmployeeInfo}", "职员:" + employeeName)
                    .Replace("#{OrderCode}", "单号:" + orderCode).Replace("#{PrintTime}", "打印:" + printTime);
                // Amount-only documents and settlements use different wide content builders; only
                // the settlement builder takes isVip.
                template = isCz ? PrintTemplate.MakeCzOrderContentWide(template, zfBzInfo, 0) : PrintTemplate.MakeJsOrderContentWide(template, zfBzInfo, 0, isVip);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            // Amount-only receipts print the amount twice, the second time through
            // Dx.MoneyToUpper, followed by the payment mode. Settlements print the amount, a
            // discount or rounding line chosen by isVip, and the mode.
            string jsInfo = isCz
                ? Paragraph(true, "金额:" + zfBzInfo.Je, "大写:" + Dx.MoneyToUpper(zfBzInfo.Je), zfBzInfo.ZfTitle + ":" + zfBzInfo.Zffs)
                : Paragraph(true, "结算金额:" + zfBzInfo.Je, (isVip ? "优惠金额:" : "抹零金额:") + zfBzInfo.Yh, zfBzInfo.ZfTitle + ":" + zfBzInfo.Zffs);
            string description = DescriptionParagraph(MakeDescription(documentType, zfBzInfo.Bz, zfBzInfo.ZfBz));
            template = PrintTemplate.JsTemplate.Replace("#{TenantName}", TitleParagraph(documentType))
                .Replace("#{Header}", Paragraph(false, vipOrSupplierInfo, "手机:" + mobilePhone, "单号:" + orderCode, "职员:" + employeeName, "录入:" + Time(recordedTime), "打印:" + printTime))
                .Replace("#{JsInfo}", jsInfo).Replace("#{BalanceInfo}", Paragraph(true, balanceInfo)).Replace("#{Description}", description);
            template = PrintTemplate.MakeTenantInfo(template, isVip);
            // Only the payment and description paragraphs are counted; the header and balance
            // lines are left to SaleBaseHeight.
            height = PrintTemplate.SaleBaseHeight + Lines(jsInfo + description) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 批次核算单 (代销核算)
        /// </summary>
        internal static string MakeSupplyBalance(SupplyBalance supplyBalance, decimal balance, bool isDirectly, out double height)
        {
            // A missing type defaults to DXHS.
            string documentType = supplyBalance.DocumentType ?? DocumentTypeEnum.DXHS.Code;
            bool isZf = IsZf(documentType);
            string printTime = MakePrintTime(isDirectly, supplyBalance.RecordedTime.GetValueOrDefault(), isZf, supplyBalance.RejectedTime.GetValueOrDefault());
            // A null product list prints no product rows and also leaves the per-product fee lines
            // empty.
            List<SupplyBalanceProduct> products = supplyBalance.ProductList ?? new List<SupplyBalanceProduct>();

            // 费用支出和代销费：合计在前，明细在后
            var zc = new List<string> { "费用支出:" + Money(supplyBalance.SzMoney) };
            // Each expense follows the total as name:amount; a null expense list leaves just the
            // total.
            zc.AddRange((supplyBalance.SzList ?? new List<SupplyBalanceSz>()).Select(s => XmlText(s.SzTypeName) + ":" + Money(s.PayMoney)));
            var dxFee = new List<string> { "代销费:" + Money(supplyBalance.DxMoney) };
            // 按批次收代销费 (HsType 1) 时没有每个商品的代销费
            if (supplyBalance.HsType != 1)
            {
                // Otherwise there is one fee line per product, taken from its prepared fee text.
                dxFee.AddRange(products.Select(p => XmlText(p.ProductNameWithDxMoney)));
            }
            // Built once as plain text: the wide template takes it directly, while the receipt
            // wraps it in a paragraph.
            string description = MakeDescription(documentType, XmlText(supplyBalance.Description), isZf ? MakeZfBz(supplyBalance.RejectedEmployeeName, supplyBalance.RejectedTime.GetValueOrDefault(), supplyBalance.RejectedDescription) : null);

            string template;
            double docHeight;
            if (IsWide())
            {
                // Six columns per product; Gap and Unit are joined before escaping.
                string productRows = string.Concat(products.Select(p => WideRow(XmlText(p.ProductName), XmlText(p.SupplyCountOrWeightAsString), XmlText(p.SaleCountOrWeightAsString),
                    XmlText(p.Gap + p.Unit), XmlText(p.SaleMoneyAsString), XmlText(p.AveragePriceAsString2))));
                // Supplier, batch with car number, and the money fields fill the wide template.
                // Expenses and fees become right-aligned paragraphs with one item per line.
                template = PrintTemplate.SupplyBalanceTemplateWide.Replace("#{TenantName}", TenantTitle(documentType))
                    .Replace("#{SupplierInfo}", XmlText(supplyBalance.SupplierName)).Replace("#{OrderCode}", XmlText(supplyBalance.BalanceCode))
                    .Replace("#{CreatedTime}", Time(supplyBalance.RecordedTime)).Replace("#{EmployeeInfo}", XmlText(supplyBalance.EmployeeName))
                    .Replace("#{SupplyBatchCode}", XmlText(supplyBalance.SupplyBatchCode) + "  车号:" + XmlText(supplyBalance.CarNo)).Replace("#{PrintTime}", printTime)
                    .Replace("#{Product1}", productRows).Replace("#{SaleMoney}", Money(supplyBalance.SaleMoney))
                    .Replace("#{Zc}", "<Paragraph TextAlignment='Right'>" + string.Join("<LineBreak/>", zc) + "</Paragraph>")
                    .Replace("#{DxFee}", "<Paragraph TextAlignment='Right'>" + string.Join("<LineBreak/>", dxFee) + "</Paragraph>")
                    .Replace("#{HsMoney}", Money(supplyBalance.HsMoney) + "  货款余额:" + Money(balance)).Replace("#{Description}", description);
                // The height reported by the tenant info is not used on wide paper, which takes
                // height 0.
                template = PrintTemplate.MakeTenantInfoForSupplyBalanceWide(template, out docHeight);
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            // Each product becomes its own bordered paragraph, built from
            // PrintTemplate.MakeHsProduct.
            string hsProduct = string.Concat(products.Select(p => Paragraph(true, PrintTemplate.MakeHsProduct(p))));
            string sz = Paragraph(true, zc.ToArray());
            string dx = Paragraph(true, dxFee.ToArray());
            // Three lines: the sales amount, the accounted amount and the remaining balance.
            string hs = Paragraph(true, "货款金额:" + Money(supplyBalance.SaleMoney), "核算货款:" + Money(supplyBalance.HsMoney), "货款余额:" + Money(balance));
            string descriptionRow = DescriptionParagraph(description);
            template = PrintTemplate.SupplyBalanceTemplate.Replace("#{Title2}", TitleParagraph(documentType))
                .Replace("#{Header2}", SupplyHeader(supplyBalance, printTime)).Replace("#{HsProduct}", hsProduct)
                .Replace("#{Sz}", sz).Replace("#{DxFee}", dx).Replace("#{Hs}", hs).Replace("#{DescriptionRow}", descriptionRow);
            template = PrintTemplate.MakeTenantInfoForSupplyBalance(template, out docHeight);
            // Adds the tenant-info height reported above to the base height and the counted lines.
            // For instance, two one-line products, a 3-line expense block, a 2-line fee block, the
            // 3-line money block and no description add 10 lines.
            height = PrintTemplate.SupplyBalanceBaseHeight + docHeight + Lines(hsProduct + sz + dx + hs + descriptionRow) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 下架单
        /// </summary>
        internal static string MakeSupplyXj(SupplyBalance supplyBalance, out double height)
        {
            string documentType = supplyBalance.DocumentType ?? DocumentTypeEnum.DXXJ.Code;
            bool isZf = IsZf(documentType);
            // Passing false means take-down documents always print the current time.
            string printTime = MakePrintTime(false, supplyBalance.RecordedTime.GetValueOrDefault(), isZf, supplyBalance.RejectedTime.GetValueOrDefault());
            List<SupplyBalanceProduct> products = supplyBalance.ProductList ?? new List<SupplyBalanceProduct>();
            string description = MakeDescription(documentType, XmlText(supplyBalance.Description), isZf ? MakeZfBz(supplyBalance.RejectedEmployeeName, supplyBalance.RejectedTime.GetValueOrDefault(), supplyBalance.RejectedDescription) : null);

            string template;
            if (IsWide())
            {
                // Seven columns per product: prime cost is added, and AveragePriceAsString is used
                // in place of AveragePriceAsString2.
                string productRows = string.Concat(products.Select(p => WideRow(XmlText(p.ProductName), XmlText(p.SupplyCountOrWeightAsString), XmlText(p.SaleCountOrWeightAsString),
                    XmlText(p.Gap + p.Unit), XmlText(p.PrimeMoneyAsString), XmlText(p.SaleMoneyAsString), XmlText(p.AveragePriceAsString))));
                template = PrintTemplate.SupplyXjTemplateWide.Replace("#{TenantName}", TenantTitle(documentType))
                    .Replace("#{SupplierInfo}", XmlText(supplyBalance.SupplierName)).Replace("#{OrderCode}", XmlText(supplyBalance.BalanceCode))
                    .Replace("#{CreatedTime}", Time(supplyBalance.RecordedTime)).Replace("#{EmployeeInfo}", XmlText(supplyBalance.EmployeeName))
                    .Replace("#{SupplyBatchCode}", XmlText(supplyBalance.SupplyBatchCode) + "  车号:" + XmlText(supplyBalance.CarNo)).Replace("#{PrintTime}", printTime)
                    .Replace("#{Product1}", productRows).Replace("#{Description}", description);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            string xjProduct = string.Concat(products.Select(p => Paragraph(true, PrintTemplate.MakeXjProduct(p))));
            double docHeight;
            // Take-down receipts reuse the accounting slots #{Title2}, #{Header2}, #{HsProduct}
            // and #{DescriptionRow}.
            template = PrintTemplate.SupplyXjTemplate.Replace("#{Title2}", TitleParagraph(documentType))
                .Replace("#{Header2}", SupplyHeader(supplyBalance, printTime)).Replace("#{HsProduct}", xjProduct).Replace("#{DescriptionRow}", DescriptionParagraph(description));
            template = PrintTemplate.MakeTenantInfoForSupplyBalance(template, out docHeight);
            // Same estimate as the accounting document, but only the product paragraphs and the
            // description are counted.
            height = PrintTemplate.SupplyBalanceBaseHeight + docHeight + Lines(xjProduct + DescriptionParagraph(description)) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 支出单
        /// </summary>
        internal static string MakeSz(SupplierSz supplierSz, out double height)
        {
            string documentType = supplierSz.DocumentType;
            string template;
            if (IsWide())
            {
                // The wide branch leaves title and content to MakeSzTitle and
                // MakeSzOrderContentWide; the void check below applies only to receipts.
                template = PrintTemplate.SzTemplateWide.Replace("#{TenantName}", TenantTitle(documentType));
                template = PrintTemplate.MakeSzTitle(template, supplierSz, false);
                template = PrintTemplate.MakeSzOrderContentWide(template, supplierSz, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            bool isZf = IsZf(documentType);
            // The amount appears twice, the second time through Dx.MoneyToUpper, both times from
            // ActualPaidMoneyAsString.
            string zcInfo = Paragraph(true, "支出名称:" + XmlText(supplierSz.SzTypeName), "金额:" + supplierSz.ActualPaidMoneyAsString,
                "大写:" + Dx.MoneyToUpper(supplierSz.ActualPaidMoneyAsString), "支付方式:" + XmlText(supplierSz.ZFFS));
            // 补录的支出单在备注前加补录日期
            string bz = (supplierSz.IsBd ? "(补:" + supplierSz.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "") + XmlText(supplierSz.Description);
            // The void note is added only for void codes, and MakeDescription merges it with the
            // remark.
            string description = DescriptionParagraph(MakeDescription(documentType, bz, isZf ? MakeZfBz(supplierSz.RejectedEmployeeName, supplierSz.RejectedTime.GetValueOrDefault(), supplierSz.RejectedDescription) : null));
            // The header inserts placeholders rather than values. MakeSzTitle runs afterwards, so
            // whichever of them it fills are already present.
            template = PrintTemplate.SzTemplate.Replace("#{TenantName}", TitleParagraph(documentType))
                .Replace("#{Header}", "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>#{SupplierNameWithCode}<LineBreak/>#{SupplyBatchCode}<LineBreak/>#{OrderCode}<LineBreak/>#{EmployeeInfo}<LineBreak/>#{CreatedTime}<LineBreak/>#{PrintTime}</Paragraph>")
                .Replace("#{ZcInfo}", zcInfo).Replace("#{Description}", description);
            template = PrintTemplate.MakeSzTitle(template, supplierSz, false);
            template = PrintTemplate.MakeTenantInfo(template, false);
            height = PrintTemplate.SaleBaseHeight + Lines(zcInfo + description) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 通知单 (客户在线下的订单)
        /// </summary>
        internal static string MakeOrder(NoticeOrder noticeOrder, bool isDirectly, out double height)
        {
            // Notice documents always use the DD type and are never checked for a void code.
            string documentType = DocumentTypeEnum.DD.Code;
            string template;
            if (IsWide())
            {
                template = PrintTemplate.NoticeOrderTemplateWide.Replace("#{TenantName}", TenantTitle(documentType));
                template = PrintTemplate.MakeNoticeOrderTitle(template, noticeOrder, isDirectly);
                template = PrintTemplate.MakeNoticeOrderContentWide(template, noticeOrder, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            // 货主或批次变化处另起一段，段首是货主和批次
            string product = "";
            // Holds the lines of the current group, and a detail flagged PrintShowSupplierName
            // starts a new group. Details A (flagged), B, C (flagged) and D give two paragraphs:
            // A's header, A, B, then C's header, C, D. A null list prints no product paragraphs.
            var lines = new List<string>();
            foreach (NoticeOrderDetail detail in noticeOrder.ProductList ?? new List<NoticeOrderDetail>())
            {
                // The count check keeps the first flagged detail from emitting an empty paragraph.
                if (detail.PrintShowSupplierName && lines.Count > 0)
                {
                    product += Paragraph(true, lines.ToArray());
                    lines.Clear();
                }
                if (detail.PrintShowSupplierName)
                {
                    lines.Add("货主:" + XmlText(detail.SupplierName) + " 批次:" + XmlText(detail.SupplyBatchCode));
                }
                // Index and name are escaped and joined with no separator; the price text is used
                // as stored.
                lines.Add(XmlText(detail.Index) + XmlText(detail.ProductName) + " 单价:" + detail.ProductPriceAsString + " 件数:" + Number(detail.ProductCount));
            }
            // Flushes the last group, since no later flagged detail closed it.
            if (lines.Count > 0) product += Paragraph(true, lines.ToArray());
            // Remarks and address are always printed, with empty values after their labels when
            // missing.
            string description = Paragraph(true, "下单备注:" + XmlText(noticeOrder.Description), "收货地址:" + XmlText(noticeOrder.Address));
            template = PrintTemplate.OrderTemplate.Replace("#{TenantName}", TitleParagraph(documentType))
                .Replace("#{Header}", "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>#{VipName}<LineBreak/>#{VipMobilePhone}<LineBreak/>#{SupplierCount}<LineBreak/>#{OrderCode}<LineBreak/>#{CreatedTime}<LineBreak/>#{PrintTime}</Paragraph>")
                .Replace("#{Product}", product).Replace("#{Description}", description);
            // MakeNoticeOrderTitle runs after the header placeholders are inserted, so whichever
            // of them it fills are already present.
            template = PrintTemplate.MakeNoticeOrderTitle(template, noticeOrder, isDirectly);
            height = PrintTemplate.SaleBaseHeight + Lines(product + description) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 盘点单
        /// </summary>
        internal static string MakeInventory(Inventory inventory, bool isDirectly, out double height)
        {
            string documentType = DocumentTypeEnum.PD.Code;
            string template;
            if (IsWide())
            {
                template = PrintTemplate.InventoryTemplateWide.Replace("#{TenantName}", TenantTitle(documentType));
                template = PrintTemplate.MakeInventoryTitle(template, inventory, isDirectly);
                template = PrintTemplate.MakeInventoryContentWide(template, inventory, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                height = 0;
                return PrintTemplate.MakeFlowDocumentWide(documentType, template);
            }

            // The header row comes first; each item then shows its quantity before and after with
            // its unit, and its amount.
            string rows = NarrowRow("品名", "盘前", "盘后", "金额");
            // Quantities are formatted by Number, and the item's unit is appended unescaped.
            foreach (InventoryItem item in inventory.ProductList)
            {
                rows += NarrowRow(XmlText(item.ProductName), Number(item.InventoryBefore) + item.Unit, Number(item.InventoryAfter) + item.Unit, Money(item.InventoryMoney));
            }
            // The summary that follows reuses the wide summary text by filling a bare placeholder,
            // then breaks it before " 盘亏:" and " 盈亏金额:". This depends on the wide text keeping
            // those labels, each preceded by one space.
            string product = NarrowTable(rows);
            // 合计与宽幅的相同 (盘盈、盘亏的件数/重量和金额，盈亏金额)，小票上各占一行
            string summary = Paragraph(true, PrintTemplate.MakeInventoryContentWide("#{InventorySummary}", inventory, 0).Trim()
                .Replace(" 盘亏:", "<LineBreak/>盘亏:").Replace(" 盈亏金额:", "<LineBreak/>盈亏金额:"));
            // No void note is passed for stocktaking, so only the remarks can appear.
            string description = DescriptionParagraph(MakeDescription(documentType, XmlText(inventory.Description), null));
            template = PrintTemplate.InventoryTemplate.Replace("#{TenantName}", TitleParagraph(documentType))
                .Replace("#{Header}", "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>#{SupplierNameWithCode}<LineBreak/>#{SupplierMobilePhone}<LineBreak/>#{OrderCode}<LineBreak/>#{EmployeeInfo}<LineBreak/>#{CreatedTime}<LineBreak/>#{PrintTime}</Paragraph>")
                .Replace("#{Product}", product).Replace("#{Summary}", summary).Replace("#{Description}", description);
            template = PrintTemplate.MakeInventoryTitle(template, inventory, isDirectly);
            template = PrintTemplate.MakeTenantInfo(template, false);
            // This template uses InventoryBaseHeight instead of SaleBaseHeight.
            height = PrintTemplate.InventoryBaseHeight + Lines(product + summary + description) * PrintTemplate.TableRowHeight;
            return PrintTemplate.MakeFlowDocument(documentType, template, false);
        }

        /// <summary>
        /// 货主对账单：template 为 PrintUtilsSupplierDz 的 MakeDz/MakeCkzd/MakeSqzd/MakeJshs，
        /// 宽幅 (IsWide) 时为对应的 ...Wide，docHeight 为其估算的高度
        /// </summary>
        internal static string MakeSupplierDz(string template, double docHeight, out double height)
        {
            if (IsWide())
            {
                // Wide statements keep the height their builder estimated.
                height = docHeight;
                return PrintTemplate.MakeFlowDocumentWideWithDz(DocumentTypeEnum.DXHS.Code, template);
            }
            // Receipt statements are measured over the whole template, since the caller built all
            // of it.
            height = Lines(template) * PrintTemplate.TableRowHeight;
            // 货主账单的应结货款用大字体
            return PrintTemplate.MakeFlowDocument(DocumentTypeEnum.DXHS.Code, template, true);
        }

        internal static string XmlText(object value)
        {
            // Null becomes an empty string and the XML special characters are escaped, so A&B
            // prints as A&amp;B. Unescaped text could make XamlReader fail in Print.
            return SecurityElement.Escape(Convert.ToString(value));
        }

        private static string Money(decimal? money)
        {
            // A null amount prints as zero; the rounding and the text come from
            // RoundAsStringWithDecimalExactly with 2 places.
            return money.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
        }

        private static string Number(decimal? value)
        {
            // Uses the pattern 0.####, which keeps up to four decimals and drops trailing zeros:
            // 2.50 prints as 2.5, and 3 as 3.
            return MathCalculateUtil.ToString(value.GetValueOrDefault(), "0.####");
        }

        private static string Time(DateTime? time)
        {
            // A null time prints as DateTime.MinValue in TimeFormat.
            return time.GetValueOrDefault().ToString(TimeFormat);
        }

        /// <summary>
        /// 店铺名(单据名)，如 XX商行(销售单)
        /// </summary>
        private static string TenantTitle(string documentType)
        {
            // A blank tenant name is replaced by a fixed notice.
            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : TenantInfoCache.TenantInfo.TenantName;
            DocumentTypeEnum type = DocumentTypeEnum.FromCode(documentType);
            string title = type == null ? "" : type.PrintName;
            // An unknown code gives an empty title and prints as name(单). A print name that
            // already ends in 单 is not doubled, so 销售 and 销售单 both give name(销售单). Only the tenant
            // name is escaped.
            return XmlText(tenantName) + "(" + (title.EndsWith("单") ? title : title + "单") + ")";
        }

        private static string TitleParagraph(string documentType)
        {
            // #{FontSizeTitle} is left in the text as a placeholder.
            return "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + TenantTitle(documentType) + "</Paragraph>\n";
        }

        /// <summary>
        /// 小票上的一段，每项一行 (null 不打印)；bordered 时上面有分隔线
        /// </summary>
        private static string Paragraph(bool bordered, params string[] lines)
        {
            // Null items are skipped, but empty strings still produce a line. Items are inserted
            // unescaped, so callers escape them first.
            return (bordered
                       ? "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>"
                       : "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>")
                   + string.Join("<LineBreak/>", lines.Where(line => line != null)) + "</Paragraph>\n";
        }

        /// <summary>
        /// 备注：作废单据为 作废:作废备注，否则为 备注:备注；都没有时为空
        /// </summary>
        private static string MakeDescription(string documentType, string description, string zfBz)
        {
            // A null from PrintTemplate.MakeDescription means there is nothing to print, and it
            // becomes an empty string here.
            string text = PrintTemplate.MakeDescription(documentType, description, zfBz);
            if (text == null) return "";
            return (IsZf(documentType) ? "作废:" : "备注:") + text;
        }

        private static string DescriptionParagraph(string description)
        {
            // An empty description yields no paragraph at all, so there is no divider and no added
            // height.
            return description == "" ? "" : Paragraph(true, description);
        }

        /// <summary>
        /// 货主单据的抬头：货主、批次和车号、单号、职员、录入时间、打印时间
        /// </summary>
        private static string SupplyHeader(SupplyBalance supplyBalance, string printTime)
        {
            // The batch number and the car number share one line.
            return Paragraph(false, "货主:" + XmlText(supplyBalance.SupplierName), "批次:" + XmlText(supplyBalance.SupplyBatchCode) + " 车号:" + XmlText(supplyBalance.CarNo),
                "单号:" + XmlText(supplyBalance.BalanceCode), "职员:" + XmlText(supplyBalance.EmployeeName), "录入:" + Time(supplyBalance.RecordedTime), "打印:" + printTime);
        }

        private static void AddProduct(ProductInfo productInfo, string productCode, string productName, decimal? count, decimal? weight, decimal? price, decimal? money)
        {
            // A zero or missing count or weight becomes an empty string, which MakeProductTable
            // uses to leave it out.
            productInfo.PrintProductList.Add(new PrintProduct
            {
                ProductCode = XmlText(productCode),
                ProductName = XmlText(productName),
                ProductCount = count.GetValueOrDefault() == 0 ? "" : Number(count),
                ProductWeight = weight.GetValueOrDefault() == 0 ? "" : Number(weight),
                UnitPrice = Money(price),
                TotalMoney = Money(money)
            });
        }

        /// <summary>
        /// 小票的商品表：品名、数量 (件数/重量)、单价、金额，列宽 #{Cw1}~#{Cw4} 由 MakeFlowDocument 按纸宽填写
        /// </summary>
        private static string MakeProductTable(List<PrintProduct> printProducts)
        {
            // The quantity column joins whichever of count and weight are present with a slash,
            // e.g. 3件/12.5 followed by the tenant's weight unit. A row with neither shows an empty
            // cell.
            string rows = NarrowRow("品名", "数量", "单价", "金额");
            foreach (PrintProduct printProduct in printProducts)
            {
                var quantity = new List<string>();
                if (printProduct.ProductCount != "") quantity.Add(printProduct.ProductCount + "件");
                if (printProduct.ProductWeight != "") quantity.Add(printProduct.ProductWeight + TenantConfig.GetProductWeightUnit());
                rows += NarrowRow(printProduct.ProductName, string.Join("/", quantity), printProduct.UnitPrice, printProduct.TotalMoney);
            }
            return NarrowTable(rows);
        }

        /// <summary>
        /// 小票的四列表格，列宽 #{Cw1}~#{Cw4} 由 MakeFlowDocument 按纸宽填写
        /// </summary>
        private static string NarrowTable(string rows)
        {
            // The table's top border serves as the divider above its rows, matching bordered
            // paragraphs.
            return "<Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0'>\n<Table.Columns><TableColumn Width='#{Cw1}'/><TableColumn Width='#{Cw2}'/><TableColumn Width='#{Cw3}'/><TableColumn Width='#{Cw4}'/></Table.Columns>\n<TableRowGroup>\n"
                   + rows + "</TableRowGroup>\n</Table>\n";
        }

        private static string NarrowRow(params string[] cells)
        {
            // The first cell is left-aligned and the rest right-aligned; cells go in unescaped.
            return "<TableRow>" + string.Concat(cells.Select((cell, i) => "<TableCell><Paragraph TextAlignment='" + (i == 0 ? "Left" : "Right") + "'>" + cell + "</Paragraph></TableCell>")) + "</TableRow>\n";
        }

        /// <summary>
        /// 宽幅表格的一行 (多行文字用换行)
        /// </summary>
        private static string WideRow(params string[] cells)
        {
            // The first cell is centred and the rest right-aligned. Only CRLF pairs become line
            // breaks; a lone newline stays as it is.
            return "<TableRow>" + string.Concat(cells.Select((cell, i) => "<TableCell Style='{StaticResource BorderedCell}'><Paragraph TextAlignment='" + (i == 0 ? "Center" : "Right") + "'>"
                                                                          + cell.Replace("\r\n", "<LineBreak/>") + "</Paragraph></TableCell>")) + "</TableRow>\n";
        }

        /// <summary>
        /// 估算高度用的行数：段落、换行和表格行
        /// </summary>
        private static int Lines(string xaml)
        {
            // Counts marks in the text, not rendered lines, so long text that wraps is not
            // counted.
            int lines = 0;
            // 表格的每格一段，按行计
            foreach (string mark in new[] { "<LineBreak/>", "</Paragraph>", "</TableRow>", "</TableCell>" })
            {
                int count = 0;
                // An ordinal search that steps past each match, so occurrences are counted without
                // overlap.
                for (int i = xaml.IndexOf(mark, StringComparison.Ordinal); i >= 0; i = xaml.IndexOf(mark, i + mark.Length, StringComparison.Ordinal))
                {
                    count++;
                }
                // Cells are subtracted because each cell's paragraph has already counted once. A
                // four-cell row gives 4 paragraphs + 1 row − 4 cells = 1 line, and a paragraph
                // with two line breaks gives 3.
                lines += mark == "</TableCell>" ? -count : count;
            }
            return lines;
        }
    }
}
