/*
 * Builds printable WPF FlowDocument XAML for supplier account statements by filling one of two
 * template strings: a narrow single-column receipt and a wide bordered table. Each public Make
 * method fills the tenant name and the header placeholders, then builds the body from a list of
 * SupplyBalance entries through the private row builders. Rows are chosen by each entry's document
 * type code and by a djlx tag (Sqzd, Ckzd, Dz or empty) that decides which extra lines or cells
 * appear. Narrow output is finished by PrintTemplate.MakeTenantInfo and wide output by
 * PrintTemplate.MakeTenantInfoWide. The wide methods also return an estimated document height,
 * summed from shared static per-row constants, and some of them write LjMoney back into the
 * caller's DzSummaryInfo.
 */
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.print.model;
using NordeTec.supply.model;
using System;
using System.Collections.Generic;

namespace NordeTec.print.utils
{
    /// <summary>
    /// All members are static, so the class works as a set of functions. The only data they share
    /// are the two template strings, the three djlx tags and the three height constants declared
    /// further down.
    /// </summary>
    public class PrintUtilsSupplierDz
    {
        /// <summary>
        /// Narrow receipt template. #{TenantName}, #{Header} and #{Content} are replaced by plain
        /// string substitution; names and codes are escaped with PrintUtils.XmlText before they
        /// are inserted.
        /// </summary>
        private static string Template = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              FontFamily='宋体' FontSize='#{FontSize}' ColumnWidth='#{ColumnWidth}'
              PagePadding='0 0 0 0'>
    <FlowDocument.Resources>
        <Style TargetType='TableCell'>
            <Setter Property='Padding' Value='0'/>
        </Style>
        <Style TargetType='Table'>
            <Setter Property='Margin' Value='0'/>
            <Setter Property='Padding' Value='0'/>
            <Setter Property='CellSpacing' Value='0'/>
        </Style>
        <Style TargetType='Paragraph'>
            <Setter Property='Margin' Value='0'/>
            <Setter Property='Padding' Value='0'/>
        </Style>
    </FlowDocument.Resources>
    <Table>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'></TableColumn>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell>
                    #{TenantName}
                    #{Header}
                    #{Content}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Wide layout: a centered title paragraph, then a three-column header table (the supplier
        /// line across all three columns, then start, end and print time), then a bordered detail
        /// table whose columns (#{TableColumns}) and rows (#{Content}) the wide Make methods
        /// supply. BorderedTable draws only top and left borders and BorderedCell only right and
        /// bottom ones, so every cell adds its own right and bottom edge and the table edges close
        /// the grid. #{FontSize}, #{ColumnWidth}, #{TitleFontSize}, #{HeaderFontSize} and the two
        /// header column widths are not replaced in this class. PrintTemplate.TenantInfoBottomWide
        /// is concatenated just before the closing FlowDocument tag.
        /// </summary>
        private static string WideTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0' />
            <Setter Property='BorderThickness' Value='1' />
            <Setter Property='BorderBrush' Value='#666' />
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0' />
            <Setter Property='BorderThickness' Value='1 1 0 0' />
            <Setter Property='BorderBrush' Value='#000' />
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1' />
            <Setter Property='BorderBrush' Value='#000' />
            <Setter Property='Padding' Value='3' />
        </Style>
    </FlowDocument.Resources>
    <Table Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='0 5'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph xml:space='preserve'>#{SupplierName}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{StartTime}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{EndTime}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        #{TableColumns}
                        <TableRowGroup>
                                      #{Content}                        </TableRowGroup>
                    </Table>
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + PrintTemplate.TenantInfoBottomWide + @"</FlowDocument>
";

        /// <summary>
        /// Report tags passed around as djlx. In the narrow layout only Sqzd changes output, adding
        /// the 应结货款 line per batch and as the summary total. In the wide layout Dz and Ckzd add two
        /// trailing cells (结算金额 and 应结变动) per row and Sqzd adds one (应结货款). Any other value,
        /// including the empty string, adds nothing.
        /// </summary>
        private const String Sqzd = "SQZD";
        private const String Ckzd = "CKZD";
        private const String Dz = "DZ";

        /// <summary>
        /// Narrow settlement printout for one settlement record (supplyBalance) and the batch
        /// entries it covers. The header shows that record's RecordedTime, BalanceCode and
        /// SupplierName; a null RecordedTime prints as 0001-01-01 00:00:00, because
        /// GetValueOrDefault gives the default DateTime. The body is the per-entry blocks from
        /// MakeProductList with an empty tag, so no payable line, followed by a summary built
        /// inline rather than by MakeSubtotal. That summary carries only dzSummaryInfo.Count, with
        /// no money total.
        /// </summary>
        public static string MakeJshs(List<SupplyBalance> supplyBalanceList,
            DzSummaryInfo dzSummaryInfo, SupplyBalance supplyBalance)
        {
            string template = Template;

            // A null, empty or whitespace-only tenant name is replaced by the fixed text 未设置店铺名称.
            // A real name is escaped with PrintUtils.XmlText first, because it goes into the XAML
            // by plain concatenation.
            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
              ? "未设置店铺名称"
               : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);
            // The replacement text carries #{FontSizeTitle}, so this Replace adds a new
            // placeholder rather than completing the title. That placeholder remains in the string
            // passed to PrintTemplate.MakeTenantInfo.
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + tenantName + "(结算-批次单明细)</Paragraph>");

            // The three header lines share one Paragraph, split by LineBreak elements. The code
            // and supplier name pass through PrintUtils.XmlText; the time comes from a fixed
            // format string and contains no markup characters.
            string title = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                           "时间:" +
                           supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                           "结算单号:" + PrintUtils.XmlText(supplyBalance.BalanceCode) + "<LineBreak/>" +
                           "货主:" + PrintUtils.XmlText(supplyBalance.SupplierName)
                           + "</Paragraph>";
            template = template.Replace("#{Header}", title);



            string products = string.Empty;
            // MakeProductList appends to the string it is given and returns the result, so
            // starting from the empty string and assigning back yields only the product blocks.
            products = MakeProductList(supplyBalanceList, products, string.Empty);



            // The summary paragraph draws a one-unit top rule (BorderThickness 0 1 0 0) plus
            // margin and padding to set it apart from the last block. Count is concatenated with
            // its default string form, without the two-decimal formatting used for money.
            products += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>"
                            + "单数:"
                            + dzSummaryInfo.Count;

            products += "</Paragraph>";
            // #{Content} is filled once with the whole body; anything appended to products after
            // this point would not reach the output.
            template = template.Replace("#{Content}", products);

            // Every narrow method here ends with this call, passing false as its second argument;
            // the tenant placeholders described above are still present at this point.
            template = PrintTemplate.MakeTenantInfo(template, false);
            return template;
        }

        /// <summary>
        /// Narrow statement (对账) for one supplier. supplyBalanceList must have at least one entry:
        /// the start and end times are read from its first and last entries' CreatedTime, so an
        /// empty list throws ArgumentOutOfRangeException, and the order of the list decides which
        /// range is printed. The body comes from MakeProductList with an empty tag, and
        /// MakeSubtotal with the Dz tag closes it with the count and the 核算货款 total.
        /// </summary>
        public static string MakeDz(List<SupplyBalance> supplyBalanceList,
            Supplier supplier, DzSummaryInfo dzSummaryInfo)
        {

            string template = Template;

            // Same tenant-name fallback and escaping as in MakeJshs.
            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
               ? "未设置店铺名称"
                : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + tenantName + "(对账)</Paragraph>");

            string title = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                           "货主:" + PrintUtils.XmlText(supplier.SupplierName) + "<LineBreak/>" +
                           "货款:" + supplier.TimeAccountBalance.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
            // A second balance line appears only when the two balances differ, with null counting
            // as 0. Example: TimeAccountBalance 500 and AccountBalance 800 print 货款:500.00 and
            // then 总货款:800.00; if both are 500, only 货款:500.00 is printed.
            if (supplier.AccountBalance.GetValueOrDefault() != supplier.TimeAccountBalance.GetValueOrDefault())
            {
                title += "<LineBreak/>总货款:" + supplier.AccountBalance.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
            }
            // Start and end times are taken from list positions, not from the earliest and latest
            // values, so the caller's ordering matters.
            title += "<LineBreak/>开始时间:" + supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                           "结束时间:" + supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                           "打印时间:" + NordeTec.common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss")
                           + "</Paragraph>";
            template = template.Replace("#{Header}", title);



            string products = string.Empty;
            // The empty tag keeps MakeProductFooter to the 核算货款 line per batch; the 应结货款 line is
            // added only for Sqzd.
            products = MakeProductList(supplyBalanceList, products, string.Empty);

            // MakeSubtotal both appends the summary paragraph and performs the #{Content}
            // replacement, so what it returns is the template, not the body.
            template = MakeSubtotal(products, template, dzSummaryInfo, Dz);

            template = PrintTemplate.MakeTenantInfo(template, false);
            return template;
        }

        /// <summary>
        /// Narrow all-bills printout (全部账单): the same structure as MakeDz, but the header has no
        /// balance lines and no print time, and the Ckzd tag goes to MakeSubtotal. Like Dz, Ckzd
        /// totals 核算货款. The list must be non-empty for the same reason as in MakeDz.
        /// </summary>
        public static string MakeCkzd(List<SupplyBalance> supplyBalanceList,
            Supplier supplier, DzSummaryInfo dzSummaryInfo)
        {

            string template = Template;

            // Same tenant-name fallback and escaping as in MakeJshs.
            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
                ? "未设置店铺名称"
                : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + tenantName + "(全部账单)</Paragraph>");

            string title = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                           "货主:" + PrintUtils.XmlText(supplier.SupplierName) + "<LineBreak/>" +
                           "开始时间:" + supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                           "结束时间:" + supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                           + "</Paragraph>";
            template = template.Replace("#{Header}", title);



            string products = string.Empty;
            // An empty tag again, so each batch block ends with 核算货款 only.
            products = MakeProductList(supplyBalanceList, products, string.Empty);

            template = MakeSubtotal(products, template, dzSummaryInfo, Ckzd);

            template = PrintTemplate.MakeTenantInfo(template, false);
            return template;
        }

        /// <summary>
        /// Narrow supplier bill (货主账单), the only narrow report that passes Sqzd to both
        /// MakeProductList and MakeSubtotal. Each batch block therefore ends with its own 应结货款. The
        /// summary shows dzSummaryInfo.QkMoney wrapped by PrintTemplate.WrapperByLargeFontSizeRun
        /// in place of the 核算货款 total. The list must be non-empty, since the header reads its first
        /// and last entries.
        /// </summary>
        public static string MakeSqzd(List<SupplyBalance> supplyBalanceList,
            Supplier supplier, DzSummaryInfo dzSummaryInfo)
        {
            string template = Template;

            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
                ? "未设置店铺名称"
                : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + tenantName + "(货主账单)</Paragraph>");

            string title = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                           "货主:" + PrintUtils.XmlText(supplier.SupplierName) + "<LineBreak/>" +
                           "开始时间:" + supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                           "结束时间:" + supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                           "打印时间:" + NordeTec.common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss")
                           + "</Paragraph>";
            template = template.Replace("#{Header}", title);



            string products = string.Empty;
            // Passing Sqzd here is what makes MakeProductFooter add the per-batch 应结货款 line.
            products = MakeProductList(supplyBalanceList, products, Sqzd);

            template = MakeSubtotal(products, template, dzSummaryInfo, Sqzd);

            template = PrintTemplate.MakeTenantInfo(template, false);
            return template;
        }

        /// <summary>
        /// Appends one table to p for each entry in supplyBalanceList and returns the result. Batch
        /// entries (DXHS, DXHSFJ) get header, sale money, expense, commission and footer rows, in
        /// that order. Settlement-type entries (GSJS, GSXDJS, GSYF, GSTK) get a title row, an
        /// optional 抹零 row and a payment-method row. djlx is used only by MakeProductFooter. The
        /// type comes from DocumentTypeEnum.FromCode on each entry's DocumentType.
        /// </summary>
        private static string MakeProductList(List<SupplyBalance> supplyBalanceList, string p, string djlx)
        {
            foreach (SupplyBalance supplyBalance in supplyBalanceList)
            {
                // pInnner collects only this entry's rows and is reset at the start of every
                // iteration, so rows never carry over into the next entry's table.
                string pInnner = string.Empty;
                DocumentTypeEnum documentTypeEnum = DocumentTypeEnum.FromCode(supplyBalance.DocumentType);
                if (documentTypeEnum == DocumentTypeEnum.DXHS || documentTypeEnum == DocumentTypeEnum.DXHSFJ)
                {
                    // MakeProductHeader and MakeProductFooter take the accumulated string and
                    // return it extended, while the three middle builders return only their own
                    // rows; that is why the calls alternate between assignment and +=.
                    pInnner = MakeProductHeader(pInnner, supplyBalance);
                    pInnner += MakeProduct(supplyBalance);
                    pInnner += MakeSzMoney(supplyBalance);
                    pInnner += MakeDxMoney(supplyBalance);
                    pInnner = MakeProductFooter(pInnner, supplyBalance, djlx);
                }
                else if (documentTypeEnum == DocumentTypeEnum.GSJS
                    || documentTypeEnum == DocumentTypeEnum.GSXDJS
                    || documentTypeEnum == DocumentTypeEnum.GSYF
                    || documentTypeEnum == DocumentTypeEnum.GSTK)
                {
                    // The title amount adds the discount back to the paid amount. Example:
                    // PayMoney 98 and PayDiscountMoney 2 give 100.00 on the title row, then a 抹零
                    // row of 2.00 and a payment-method row of 98.00. Nulls count as 0.
                    string payMoney = (supplyBalance.PayMoney.GetValueOrDefault()
                        + supplyBalance.PayDiscountMoney.GetValueOrDefault()).RoundAsStringWithDecimalExactly(2);
                    // GSXDJS is labeled 结算; the other three types print the enum's Name.
                    string docType = documentTypeEnum == DocumentTypeEnum.GSXDJS ? "结算" : documentTypeEnum.Name;
                    // Spans 5 and 3 fill the eight-column grid: the label and time on the left,
                    // the amount right-aligned.
                    pInnner += @"<TableRow>
                                <TableCell ColumnSpan='5'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >" + docType + " "
                                                   + supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd HH:mm:ss")
                                                   + @"</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + payMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    // The 抹零 row is left out when the discount is zero or null. Its spans (empty
                    // cell, 3, 4) add up to eight, with the empty first cell serving as an indent.
                    if (supplyBalance.PayDiscountMoney.GetValueOrDefault() != 0)
                    {
                        pInnner += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph>抹零:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right'>"
                    + supplyBalance.PayDiscountMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    }
                    // ZFFS is printed, escaped, as the label of the payment row. The row is
                    // present for every settlement-type entry, even when PayMoney is 0 or null.
                    pInnner += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph>" + PrintUtils.XmlText(supplyBalance.ZFFS) + @":</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right'>"
                    + supplyBalance.PayMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                }

                // The table has exactly eight columns because every row above spans eight: 8, 4+4,
                // 5+3, 1+3+4 or 1+7. Adding or removing a column here means changing every
                // ColumnSpan in the row builders. The top border and top margin separate
                // consecutive entries.
                p += @"<Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0'>
        <Table.Columns>
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
        </Table.Columns>
        <TableRowGroup>
" + pInnner + @"        </TableRowGroup>
    </Table>";
            }

            return p;
        }

        /// <summary>
        /// Adds two full-width rows: the batch time (month-day and time, no year) and the batch
        /// code with the car number. CarNo must not be null, because Replace is called on it
        /// directly. All spaces are removed before display, so a stored 'A 12 345' prints as
        /// 'A12345'. The wide layout prints CarNo without this step.
        /// </summary>
        private static string MakeProductHeader(string p1, SupplyBalance supplyBalance)
        {
            string coverCarNo = supplyBalance.CarNo.Replace(" ", "");

            p1 += @"<TableRow>
                                <TableCell ColumnSpan='8'>
                                    <Paragraph TextAlignment='Left' >批次 " + supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd HH:mm:ss") +
                    @"</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell ColumnSpan='8'>
                                    <Paragraph TextAlignment='Left' >批次:" + PrintUtils.XmlText(supplyBalance.SupplyBatchCode) +
                    " 车号:" + PrintUtils.XmlText(coverCarNo) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            return p1;
        }

        /// <summary>
        /// Appends the 核算货款 row from HsMoney. Only when djlx equals Sqzd does it also append 应结货款,
        /// computed as QkMoney minus QkPaidMoney with nulls as 0. djlx must not be null, because
        /// Equals is called on it.
        /// </summary>
        private static string MakeProductFooter(string p1, SupplyBalance supplyBalance, string djlx)
        {
            string hsMoney = supplyBalance.HsMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
            p1 += @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >核算货款:</Paragraph>
                                </TableCell>
                                <TableCell  ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + hsMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            if (djlx.Equals(Sqzd))
            {
                // Example: QkMoney 1200 and QkPaidMoney 200 print 1000.00, and a fully paid batch
                // prints 0.00. Unlike the wide layout, the subtraction is done whatever the sign
                // of QkMoney.
                string qkMoney = (supplyBalance.QkMoney.GetValueOrDefault()
                    - supplyBalance.QkPaidMoney.GetValueOrDefault()).RoundAsStringWithDecimalExactly(2);
                p1 += @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >应结货款:</Paragraph>
                                </TableCell>
                                <TableCell  ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + qkMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            return p1;
        }

        /// <summary>
        /// Closes the body with a summary paragraph and substitutes body plus summary for
        /// #{Content} in template; p is the body built so far. The comparison with Sqzd is by
        /// string value, so Dz, Ckzd, the empty string or any other tag all fall to the 核算货款
        /// branch.
        /// </summary>
        private static string MakeSubtotal(string p, string template, DzSummaryInfo dzSummaryInfo, string djlx)
        {
            p += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
            p += "单数:" + dzSummaryInfo.Count;
            if (djlx == Sqzd)
            {
                // Only the payable amount is wrapped for the larger font; the label and the count
                // stay at the paragraph's size.
                p += "<LineBreak/>应结货款:" + PrintTemplate.WrapperByLargeFontSizeRun(dzSummaryInfo.QkMoney.RoundAsStringWithDecimalExactly(2));
            }
            else
            {
                p += "<LineBreak/>核算货款:" + dzSummaryInfo.HsMoney.RoundAsStringWithDecimalExactly(2);
            }
            p += "</Paragraph>";
            template = template.Replace("#{Content}", p);
            return template;
        }

        /// <summary>
        /// Returns the 货款金额 row from SaleMoney and then, if ProductList has items, a second row
        /// with an empty indent cell and a seven-column cell listing each product's name and
        /// SaleMoney in one paragraph. A null supplyBalance yields the empty string; a null or
        /// empty ProductList yields the first row alone.
        /// </summary>
        private static string MakeProduct(SupplyBalance supplyBalance)
        {
            string product = string.Empty;

            if (supplyBalance != null)
            {
                product += @"                            <TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' >货款金额:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' >" + supplyBalance.SaleMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                if (supplyBalance.ProductList != null && supplyBalance.ProductList.Count > 0)
                {
                    string productsNames = "";
                    productsNames = "<Paragraph>";
                    // num1 only marks the first item, so LineBreak goes between entries and never
                    // before the first. Example: products A with 10 and B with 5 give
                    // 'A:10.00<LineBreak/>B:5.00'.
                    int num1 = 0;
                    foreach (var p in supplyBalance.ProductList)
                    {
                        if (num1 == 0)
                        {
                            productsNames += PrintUtils.XmlText(p.ProductName) + ":" + p.SaleMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
                        }
                        else
                        {
                            productsNames += "<LineBreak/>" + PrintUtils.XmlText(p.ProductName) + ":" + p.SaleMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
                        }
                        num1++;
                    }
                    productsNames += "</Paragraph>\n";

                    product += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell  ColumnSpan='7' TextAlignment='Left' >
" + productsNames + @"                                </TableCell>
                            </TableRow>
";
                }
            }

            return product;
        }

        /// <summary>
        /// Commission (代销费) row from DxMoney, present for every non-null entry even when the amount
        /// is zero. The per-product breakdown that follows uses each product's DxMoney.
        /// </summary>
        private static string MakeDxMoney(SupplyBalance supplyBalance)
        {
            string product = string.Empty;
            if (supplyBalance != null)
            {
                product += @"                            <TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >代销费:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + supplyBalance.DxMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                if (supplyBalance.ProductList != null && supplyBalance.ProductList.Count > 0)
                {
                    string productsNames = "";
                    // When HsType equals 1 the per-product commission list is left out and only
                    // the total row remains; the wide layout likewise leaves each product's
                    // commission cell empty for that HsType.
                    if (supplyBalance.HsType != 1)
                    {
                        productsNames = "<Paragraph>";
                        int num1 = 0;
                        foreach (var p in supplyBalance.ProductList)
                        {
                            if (num1 == 0)
                            {
                                productsNames += PrintUtils.XmlText(p.ProductName) + ":" + p.DxMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
                            }
                            else
                            {
                                productsNames += "<LineBreak/>" + PrintUtils.XmlText(p.ProductName) + ":" + p.DxMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
                            }
                            num1++;
                        }
                        productsNames += "</Paragraph>\n";

                        product += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='7' TextAlignment='Left'>
" + productsNames + @"                                </TableCell>
                            </TableRow>
";
                    }
                }
            }

            return product;
        }

        /// <summary>
        /// Expense (费用支出) section, emitted only when SzMoney is above zero. A zero, null or
        /// negative SzMoney yields the empty string, and SzList is then not read even if it has
        /// items.
        /// </summary>
        private static string MakeSzMoney(SupplyBalance supplyBalance)
        {
            string product = string.Empty;
            if (supplyBalance != null && supplyBalance.SzMoney.GetValueOrDefault() > 0)
            {
                product += @"                            <TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >费用支出:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + supplyBalance.SzMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                if (supplyBalance.SzList != null && supplyBalance.SzList.Count > 0)
                {
                    string productsNames = "";

                    productsNames = "<Paragraph>";
                    int num1 = 0;
                    // Each SzList item prints its escaped SzTypeName with its own PayMoney, joined
                    // by LineBreak as in MakeProduct.
                    foreach (var p in supplyBalance.SzList)
                    {
                        if (num1 == 0)
                        {
                            productsNames += PrintUtils.XmlText(p.SzTypeName) + ":" + p.PayMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
                        }
                        else
                        {
                            productsNames += "<LineBreak/>" + PrintUtils.XmlText(p.SzTypeName) + ":" + p.PayMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
                        }
                        num1++;
                    }
                    productsNames += "</Paragraph>\n";

                    product += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='7' TextAlignment='Left'>
" + productsNames + @"                                </TableCell>
                            </TableRow>
";
                }
            }

            return product;
        }

        /// <summary>
        /// Wide statement (对账) for one supplier, in nine columns: eight fixed widths plus an Auto
        /// column. Batch entries are drawn by MakeSupplyProductWide with the Dz tag, settlement
        /// entries by MakeJsWide (which always writes nine cells per row), and the last row is the
        /// totals row. docHeight is WideBasicHeight plus the height each of those builders reports;
        /// the bold column-heading row adds nothing to it. The list must be non-empty for the start
        /// and end times.
        /// </summary>
        public static string MakeDzWide(List<SupplyBalance> supplyBalanceList,
            Supplier supplier, DzSummaryInfo dzSummaryInfo, out double docHeight)
        {
            string template = WideTemplate;

            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
              ? "未设置店铺名称"
               : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);

            // The leading spaces keep the balances apart from the supplier name on the same line;
            // the supplier paragraph in WideTemplate has xml:space='preserve', which keeps them in
            // the output. The second balance appears under the same rule as in MakeDz.
            string totalAccountBalance = "   货款:" + supplier.TimeAccountBalance.GetValueOrDefault()
                   .RoundAsStringWithDecimalExactly(2);
            if (supplier.AccountBalance.GetValueOrDefault() != supplier.TimeAccountBalance.GetValueOrDefault())
            {
                totalAccountBalance += "   总货款:" + supplier.AccountBalance.GetValueOrDefault()
                .RoundAsStringWithDecimalExactly(2);
            }

            string column1 = "60";
            string column2 = "80";
            string column3 = "160";
            string column4 = "80";
            string column5 = "65";
            string column6 = "65";
            string column7 = "70";
            string column8 = "80";

            // The config value "17" switches every column to its narrower width; any other value,
            // or none, keeps the defaults. The widths only change layout; the number of columns
            // stays nine either way.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                column1 = "40";
                column2 = "60";
                column3 = "80";
                column4 = "60";
                column5 = "45";
                column6 = "45";
                column7 = "60";
                column8 = "60";
            }
            // Replace acts on every occurrence, but each of these placeholders appears once in
            // WideTemplate. #{Content} is left for later, after the rows are built.
            template = template.Replace("#{TenantName}", tenantName + "(对账)")
                .Replace("#{SupplierName}", "货主:" + PrintUtils.XmlText(supplier.SupplierName) + totalAccountBalance)
                 .Replace("#{StartTime}", "开始时间:" + supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{EndTime}", "结束时间:" + supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{PrintTime}", "打印时间:" + NordeTec.common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                   .Replace("#{TableColumns}", @"                        <Table.Columns>
                            <TableColumn Width='" + column1 + @"' />
                            <TableColumn Width='" + column2 + @"' />
                            <TableColumn Width='" + column3 + @"' />
                            <TableColumn Width='" + column4 + @"' />
                            <TableColumn Width='" + column5 + @"' />
                            <TableColumn Width='" + column6 + @"' />
                            <TableColumn Width='" + column7 + @"' />
                            <TableColumn Width='" + column8 + @"' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
");
            // The heading order fixes the meaning of each column. MakeSupplyProductWide,
            // MakeJsWide and MakeTotalWide write their cells in this same order, and the nine
            // headings match the nine columns above.
            string content = @"                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>日期</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单据类型</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货款金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支出</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>代销费</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>核算货款</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>结算金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>应结变动</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // rowHeight is reused as the out target for every builder and added to the total
            // straight after each call.
            double totalRowHeight = 0;
            double rowHeight = 0;
            foreach (var supplyBalance in supplyBalanceList)
            {
                // Wide layouts, like MakeProductList, list both batch document codes, DXHS and
                // DXHSFJ. Documents of any other type are skipped without a row or any height.
                if (supplyBalance.DocumentType == "DXHS" || supplyBalance.DocumentType == "DXHSFJ")
                {
                    content += MakeSupplyProductWide(supplyBalance, Dz, out rowHeight);
                    totalRowHeight += rowHeight;
                }
                else if (supplyBalance.DocumentType == "GSJS" || supplyBalance.DocumentType == "GSXDJS"
                    || supplyBalance.DocumentType == "GSYF" || supplyBalance.DocumentType == "GSTK")
                {
                    content += MakeJsWide(supplyBalance, out rowHeight);
                    totalRowHeight += rowHeight;
                }
            }

            // LjMoney is written into the caller's dzSummaryInfo so that MakeTotalWide prints the
            // supplier's current balance (TimeAccountBalance, null as 0) in the last cell; the
            // object keeps this value after the call returns.
            dzSummaryInfo.LjMoney = supplier.TimeAccountBalance.GetValueOrDefault();
            content += MakeTotalWide(dzSummaryInfo, Dz, out rowHeight);
            totalRowHeight += rowHeight;

            template = template.Replace("#{Content}", content);
            template = PrintTemplate.MakeTenantInfoWide(template, 0);

            // Example: one batch with two products and no long names counts 3 × 24.11 + 17.1 =
            // 89.43; one settlement entry with PayModes 'XJ,YH' counts 2 × 24.11 = 48.22; the
            // totals row counts 24.11. docHeight is then 110 + 89.43 + 48.22 + 24.11 = 271.76.
            docHeight = WideBasicHeight + totalRowHeight;
            return template;
        }

        /// <summary>
        /// Wide settlement detail in seven columns (six fixed plus Auto), matching the seven cells
        /// MakeSupplyProductWide writes for an empty tag. Only batch entries are listed;
        /// settlement-type entries are skipped. The last row is a single count cell spanning all
        /// seven columns. supplyPay supplies the settlement code and supplier name, and
        /// supplyBalanceList must be non-empty for the start and end times.
        /// </summary>
        public static string MakeJshsWide(List<SupplyBalance> supplyBalanceList,
            DzSummaryInfo dzSummaryInfo, SupplyBalance supplyPay,
            out double docHeight)
        {
            string template = WideTemplate;

            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
              ? "未设置店铺名称"
               : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);

            string column1 = "60";
            string column2 = "90";
            string column3 = "160";
            string column4 = "110";
            string column5 = "110";
            string column6 = "110";
            // As in MakeDzWide, "17" selects narrower widths without changing the number of
            // columns.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                column1 = "45";
                column2 = "65";
                column3 = "90";
                column4 = "75";
                column5 = "70";
                column6 = "70";
            }


            template = template.Replace("#{TenantName}", tenantName + "(结算-批次单明细)")
                .Replace("#{SupplierName}", "结算编号:" + PrintUtils.XmlText(supplyPay.BalanceCode) + "   货主:" + PrintUtils.XmlText(supplyPay.SupplierName))
                 .Replace("#{StartTime}",
                  "开始时间:" + supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{EndTime}",
                  "结束时间:" + supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{PrintTime}", "打印时间:" + NordeTec.common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{TableColumns}", @"                        <Table.Columns>
                            <TableColumn Width='" + column1 + @"' />
                            <TableColumn Width='" + column2 + @"' />
                            <TableColumn Width='" + column3 + @"' />
                            <TableColumn Width='" + column4 + @"' />
                            <TableColumn Width='" + column5 + @"' />
                            <TableColumn Width='" + column6 + @"' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
");
            // Seven headings for seven columns. There is no 结算金额 or 应结 column here, which is why
            // the row builder is called with an empty tag.
            string content = @"                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>日期</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单据类型</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售货款</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>费用支出</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>代销费</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>核算货款</Paragraph>
                                </TableCell>
                            </TableRow>
";
            double totalRowHeight = 0;
            double rowHeight = 0;
            foreach (var supplyBalance in supplyBalanceList)
            {
                // Only batch documents (DXHS and DXHSFJ, as in the narrow layout) are listed in
                // this report.
                if (supplyBalance.DocumentType == "DXHS" || supplyBalance.DocumentType == "DXHSFJ")
                {
                    content += MakeSupplyProductWide(supplyBalance, string.Empty, out rowHeight);
                    totalRowHeight += rowHeight;
                }
            }

            // ColumnSpan 7 covers the whole grid in one cell, so the row keeps the bordered look
            // without blank cells. Like the narrow settlement printout, it shows only the count.
            content += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='7'>
                                    <Paragraph TextAlignment='Left'>  单数:" + dzSummaryInfo.Count + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // The count row is built inline rather than by MakeTotalWide, so its single
            // WideRowHeight is added here by hand.
            totalRowHeight += WideRowHeight;

            template = template.Replace("#{Content}", content);
            template = PrintTemplate.MakeTenantInfoWide(template, 0);

            docHeight = WideBasicHeight + totalRowHeight;

            return template;
        }

        /// <summary>
        /// Wide all-bills printout (全部账单): the same nine-column layout and row builders as
        /// MakeDzWide, with the Ckzd tag and no balances in the header line. Batch and settlement
        /// entries both appear, and the list must be non-empty.
        /// </summary>
        public static string MakeCkzdWide(List<SupplyBalance> supplyBalanceList,
            Supplier supplier, DzSummaryInfo dzSummaryInfo, out double docHeight)
        {

            string template = WideTemplate;

            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
                ? "未设置店铺名称"
                : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);

            string column1 = "60";
            string column2 = "80";
            string column3 = "160";
            string column4 = "80";
            string column5 = "65";
            string column6 = "65";
            string column7 = "70";
            string column8 = "80";

            if (PrintConfig.Get("print_wide_size") == "17")
            {
                column1 = "40";
                column2 = "60";
                column3 = "80";
                column4 = "60";
                column5 = "45";
                column6 = "45";
                column7 = "60";
                column8 = "60";
            }
            template = template.Replace("#{TenantName}", tenantName + "(全部账单)")
                .Replace("#{SupplierName}", "货主:" + PrintUtils.XmlText(supplier.SupplierName))
                 .Replace("#{StartTime}",
                 "开始时间:" + supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{EndTime}",
                  "结束时间:" + supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{PrintTime}", "打印时间:" + NordeTec.common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                   .Replace("#{TableColumns}", @"                        <Table.Columns>
                            <TableColumn Width='" + column1 + @"' />
                            <TableColumn Width='" + column2 + @"' />
                            <TableColumn Width='" + column3 + @"' />
                            <TableColumn Width='" + column4 + @"' />
                            <TableColumn Width='" + column5 + @"' />
                            <TableColumn Width='" + column6 + @"' />
                            <TableColumn Width='" + column7 + @"' />
                            <TableColumn Width='" + column8 + @"' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
");
            string content = @"                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>日期</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单据类型</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货款金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支出</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>代销费</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>核算货款</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>结算金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>应结变动</Paragraph>
                                </TableCell>
                            </TableRow>
";
            double totalRowHeight = 0;
            double rowHeight = 0;
            // Other document types get no row and add no height, the same rule as in MakeDzWide.
            foreach (var supplyBalance in supplyBalanceList)
            {
                if (supplyBalance.DocumentType == "DXHS" || supplyBalance.DocumentType == "DXHSFJ")
                {
                    content += MakeSupplyProductWide(supplyBalance, Ckzd, out rowHeight);
                    totalRowHeight += rowHeight;
                }
                else if (supplyBalance.DocumentType == "GSJS" || supplyBalance.DocumentType == "GSXDJS"
                    || supplyBalance.DocumentType == "GSYF" || supplyBalance.DocumentType == "GSTK")
                {
                    content += MakeJsWide(supplyBalance, out rowHeight);
                    totalRowHeight += rowHeight;
                }
            }

            // For this report the last totals cell shows the running balance left by the last list
            // entry (BalanceAfter, null as 0), not the supplier's balance. Example: a list whose
            // last entry has BalanceAfter 3200.50 prints 3200.50. The value is written into the
            // caller's dzSummaryInfo, which keeps it after the call.
            dzSummaryInfo.LjMoney = supplyBalanceList[supplyBalanceList.Count - 1].BalanceAfter.GetValueOrDefault();

            content += MakeTotalWide(dzSummaryInfo, Ckzd, out rowHeight);
            totalRowHeight += rowHeight;

            template = template.Replace("#{Content}", content);
            template = PrintTemplate.MakeTenantInfoWide(template, 0);

            docHeight = WideBasicHeight + totalRowHeight;
            return template;
        }

        /// <summary>
        /// Wide supplier bill (货主账单) in eight columns (seven fixed plus Auto), matching the eight
        /// cells MakeSupplyProductWide and MakeTotalWide write for Sqzd. Only batch entries are
        /// listed, so no MakeJsWide rows appear. Note that dzSummaryInfo comes before supplier
        /// here, unlike the other wide methods. The list must be non-empty.
        /// </summary>
        public static string MakeSqzdWide(List<SupplyBalance> supplyBalanceList,
            DzSummaryInfo dzSummaryInfo, Supplier supplier, out double docHeight)
        {
            string template = WideTemplate;

            string tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
               ? "未设置店铺名称"
                : PrintUtils.XmlText(TenantInfoCache.TenantInfo.TenantName);


            string column1 = "60";
            string column2 = "80";
            string column3 = "160";
            string column4 = "95";
            string column5 = "75";
            string column6 = "85";
            string column7 = "95";

            // "17" selects narrower widths; the column count stays eight.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                column1 = "45";
                column2 = "65";
                column3 = "90";
                column4 = "65";
                column5 = "55";
                column6 = "55";
                column7 = "65";
            }
            template = template.Replace("#{TenantName}", tenantName + "(货主账单)")
                .Replace("#{SupplierName}", "货主:" + PrintUtils.XmlText(supplier.SupplierName))
                 .Replace("#{StartTime}",
                 "开始时间:" + supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{EndTime}",
                  "结束时间:" + supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{PrintTime}", "打印时间:" + NordeTec.common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                   .Replace("#{TableColumns}", @"                        <Table.Columns>
                            <TableColumn Width='" + column1 + @"' />
                            <TableColumn Width='" + column2 + @"' />
                            <TableColumn Width='" + column3 + @"' />
                            <TableColumn Width='" + column4 + @"' />
                            <TableColumn Width='" + column5 + @"' />
                            <TableColumn Width='" + column6 + @"' />
                            <TableColumn Width='" + column7 + @"' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
");
            // The eighth heading, 应结货款, is the column that the Sqzd tag fills in each batch row
            // and in the totals row.
            string content = @"                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>日期</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单据类型</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货款金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支出</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>代销费</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>核算货款</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>应结货款</Paragraph>
                                </TableCell>
                            </TableRow>
";
            double totalRowHeight = 0;
            double rowHeight = 0;
            foreach (var supplyBalance in supplyBalanceList)
            {
                if (supplyBalance.DocumentType == "DXHS" || supplyBalance.DocumentType == "DXHSFJ")
                {
                    content += MakeSupplyProductWide(supplyBalance, Sqzd, out rowHeight);
                    totalRowHeight += rowHeight;
                }
            }

            // The totals row for Sqzd ends with dzSummaryInfo.QkMoney; LjMoney is not set or used
            // here.
            content += MakeTotalWide(dzSummaryInfo, Sqzd, out rowHeight);
            totalRowHeight += rowHeight;

            template = template.Replace("#{Content}", content);
            template = PrintTemplate.MakeTenantInfoWide(template, 0);

            docHeight = WideBasicHeight + totalRowHeight;

            return template;
        }

        /// <summary>
        /// Height constants for the docHeight results: WideBasicHeight is added once per document,
        /// WideRowHeight once per table row, and WideRowWrapHeight once per expected wrapped line.
        /// They are public mutable statics, so a change made anywhere affects every later call.
        /// </summary>
        public static double WideBasicHeight = 110;
        public static double WideRowHeight = 24.11;
        public static double WideRowWrapHeight = 17.1;

        /// <summary>
        /// Writes one batch row and one row per product for the wide table and reports their
        /// estimated height. The cell count depends on djlx: seven shared cells, plus two (结算金额
        /// from MinusMoney and BalanceAfter) for Dz or Ckzd, or one (应结货款) for Sqzd, or none for
        /// any other tag. That count must match the columns of the calling report. documentType
        /// adds 单 to the enum's Name, and CarNo must be non-null because its Length is read.
        /// </summary>
        private static string MakeSupplyProductWide(SupplyBalance supplyBalance, string djlx, out double rowHeight)
        {
            DocumentTypeEnum documentTypeEnum = DocumentTypeEnum.FromCode(supplyBalance.DocumentType);
            string documentType = documentTypeEnum.Name + "单";
            string product = string.Empty;

            // advance starts at 1, the wrap allowance always counted for the batch row itself;
            // wordCountPerLine is the name length above which one more wrapped line is expected.
            int advance = 1;
            int wordCountPerLine = 9;
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                wordCountPerLine = 6;
            }

            product += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>"
                + supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd") + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + documentType + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center' FontSize='#{FontSize}'>"
                + PrintUtils.XmlText(supplyBalance.SupplyBatchCode) + "<LineBreak/>" + PrintUtils.XmlText(supplyBalance.CarNo) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + supplyBalance.SaleMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + supplyBalance.SzMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + supplyBalance.DxMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + supplyBalance.HsMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
";
            // The amount in 结算金额 prints only when MinusMoney is nonzero; a zero leaves that cell
            // blank, while BalanceAfter always prints, with null as 0.00.
            if (djlx == Dz || djlx == Ckzd)
            {
                string rmMoney = string.Empty;
                if (supplyBalance.MinusMoney.GetValueOrDefault() != 0)
                {
                    rmMoney = supplyBalance.MinusMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2);
                }
                product += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + rmMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + supplyBalance.BalanceAfter.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
";
            }
            if (djlx == Sqzd)
            {
                // 应结货款 is QkMoney minus QkPaidMoney only when QkMoney is positive; otherwise
                // QkMoney is shown unchanged. Example: QkMoney 100 and QkPaidMoney 30 give 70.00,
                // while QkMoney -50 and QkPaidMoney 10 give -50.00.
                decimal qkMoney = supplyBalance.QkMoney.GetValueOrDefault();
                if (supplyBalance.QkMoney.GetValueOrDefault() > 0)
                {
                    qkMoney = supplyBalance.QkMoney.GetValueOrDefault() - supplyBalance.QkPaidMoney.GetValueOrDefault();
                }
                product += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + qkMoney.RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
";
            }
            product += @"                            </TableRow>
";
            // Example with size 17: a seven-character car number is over the limit of 6 and raises
            // advance to 2; with the default limit of 9 it does not.
            if (supplyBalance.CarNo.Length > wordCountPerLine)
            {
                advance++;
            }

            int num = 1;
            if (supplyBalance.ProductList != null && supplyBalance.ProductList.Count > 0)
            {
                // num counts the batch row plus one row per product; with a null or empty
                // ProductList it stays 1.
                num = supplyBalance.ProductList.Count + 1;
                foreach (var p in supplyBalance.ProductList)
                {
                    // Product rows fill only name, sale money and commission; the other cells are
                    // written empty so that every row keeps the same number of bordered cells as
                    // the batch row.
                    product += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + PrintUtils.XmlText(p.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + p.SaleMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>"
         + (supplyBalance.HsType == 1 ? string.Empty : p.DxMoney.GetValueOrDefault().RoundAsStringWithDecimalExactly(2))
         + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
                    // These blank trailing cells follow the same djlx rule as the batch row, so
                    // product rows line up with the report's columns.
                    if (djlx == Sqzd)
                    {
                        product += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
                    }
                    if (djlx == Dz || djlx == Ckzd)
                    {
                        product += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
                    }
                    product += @"                            </TableRow>
";
                    // Each product name longer than wordCountPerLine counts one more wrapped line.
                    // ProductName must be non-null, since its Length is read.
                    if (p.ProductName.Length > wordCountPerLine)
                    {
                        advance++;
                    }
                }
            }
            // Estimated height of this batch block: one full row per product plus one for the
            // batch row (num), and one wrap allowance for the row itself plus one per long car
            // number or product name. Example: 3 products, no long names gives 4 * 24.11 + 1 *
            // 17.1 = 113.54. With no products num stays 1, for the batch row alone.
            rowHeight = num * WideRowHeight + advance * WideRowWrapHeight;
            return product;
        }

        /// <summary>
        /// Splits a settlement entry into one nine-cell row per comma-separated code in PayModes
        /// and reports a height of one WideRowHeight per code. PayModes must not be null, because
        /// Split is called on it. The nine cells match the Dz and Ckzd layouts, the only callers.
        /// </summary>
        private static string MakeJsWide(SupplyBalance supplyBalance, out double height)
        {
            var createdTime = supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            DocumentTypeEnum documentTypeEnum = DocumentTypeEnum.FromCode(supplyBalance.DocumentType);
            var documentType = documentTypeEnum.Name;
            string product = string.Empty;
            string type = string.Empty;
            var items = new List<WideItem>();
            // balance starts at BalanceBefore and is reduced by each row's amount in order, so
            // each row's Lj is the running balance after that row. Example: BalanceBefore 1000,
            // PayModes 'XJ,YH', PayMoney 300 and PayDiscountMoney 5 give 现金 300.00 with 700.00,
            // then 抹零 5.00 with 695.00.
            decimal balance = supplyBalance.BalanceBefore.GetValueOrDefault();
            string[] payModes = supplyBalance.PayModes.Split(',');
            if (payModes.Length > 0)
            {
                foreach (string payMode in payModes)
                {
                    // Each code other than YH takes the full PayMoney; YH takes PayDiscountMoney
                    // instead and is labeled 抹零.
                    var jsMoney = supplyBalance.PayMoney.GetValueOrDefault();
                    if (payMode.Equals("XJ"))
                    {
                        type = "现金";
                    }
                    else if (payMode.Equals("WZF"))
                    {
                        type = "微支付";
                    }
                    else if (payMode.Equals("ZFB"))
                    {
                        type = "支付宝";
                    }
                    else if (payMode.Equals("YLK"))
                    {
                        type = "银联卡";
                    }
                    else if (payMode.Equals("YE"))
                    {
                        type = "充值卡";
                    }
                    else if (payMode.Equals("YH"))
                    {
                        type = "抹零";
                        jsMoney = supplyBalance.PayDiscountMoney.GetValueOrDefault();
                    }
                    var wi = new WideItem
                    {
                        CreatedTime = createdTime,
                        DocumentType = documentType,
                        ProductName = type,
                        JsMoney = jsMoney.RoundAsStringWithDecimalExactly(2),
                    };
                    balance -= jsMoney;
                    wi.Lj = balance.RoundAsStringWithDecimalExactly(2);
                    items.Add(wi);
                }
            }

            int num = 1;
            foreach (WideItem wi in items)
            {
                // Only the date, document type, payment label, amount and running balance are
                // filled; the four money columns of batch rows stay empty here.
                product += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.CreatedTime + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.DocumentType + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.ProductName + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.JsMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.Lj + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                num++;
            }

            // Split returns one element per code, so this count matches the number of rows
            // written. Example: 'XJ,YH' gives 2 × 24.11 = 48.22.
            height = payModes.Length * WideRowHeight;
            return product;
        }

        /// <summary>
        /// Builds the single totals row from dzSummaryInfo: an empty cell, 合计, an empty cell, then
        /// SaleMoney, SzMoney, DxMoney and HsMoney. For Sqzd it adds QkMoney, giving eight cells;
        /// for Dz or Ckzd it adds an empty cell and LjMoney, giving nine; any other tag leaves
        /// seven. djlx must be non-null, because Equals is called on it.
        /// </summary>
        private static string MakeTotalWide(DzSummaryInfo dzSummaryInfo, string djlx, out double height)
        {
            int num = 0;
            string product = @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>合计</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.SaleMoney.RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.SzMoney.RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.DxMoney.RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.HsMoney.RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
";
            if (djlx.Equals(Sqzd))
            {
                product += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.QkMoney.RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
";
            }
            if (djlx.Equals(Dz) || djlx.Equals(Ckzd))
            {
                product += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.LjMoney.RoundAsStringWithDecimalExactly(2) + @"</Paragraph>
                                </TableCell>
";
            }
            product += @"                            </TableRow>
";
            num++;

            // num is 1 whenever this line is reached, so height is one WideRowHeight, 24.11 with
            // the default value.
            height = num * WideRowHeight;
            return product;
        }
    }
}
