/*
 * Holds XAML FlowDocument templates as strings with #{Name} markers, plus static helpers that fill
 * those markers with plain String.Replace to produce narrow thermal receipts and wide page forms.
 * The wide templates are assembled once, when the type is initialized, by joining the signature
 * and tenant-footer fragments into each document. Content builders such as
 * MakeSaleProductListWide, MakeSzOrderContentWide or MakeInventoryContentWide turn order models
 * into table-row markup, and then hand the template to MakeBzWide to fill the remark row. The
 * tenant-info builders and WrapperByLargeFontSizeRun insert fragments that carry their own markers
 * (#{FontSize}, #{WmCodeWidth}, #{LargeFontSize}, #{HeaderFontSize}, #{BottomColumn1Width}), so
 * MakeFlowDocument or MakeFlowDocumentWide has to run after them to resolve sizes and widths.
 * Which tenant details and code images appear is decided on each call from PrintConfig flags, and
 * the values themselves come from TenantInfoCache and PrintSettingsModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using NordeTec.print.model;

namespace NordeTec.print.utils
{
    /// <summary>
    /// Static class with no instance state. .NET strings are immutable and Replace returns a new
    /// string, so every method returns a filled copy and the template fields themselves stay
    /// unchanged between prints.
    /// </summary>
    public static class PrintTemplate
    {
        /// <summary>
        /// Height added for each printed contact line in MakeTenantInfoForSupplyBalance, which
        /// subtracts 2 from it, so each of mobile, telephone and address adds 24.11 - 2 = 22.11 to
        /// docHeight.
        /// </summary>
        public const double TableRowHeight = 24.11;
        public const double SupplyBalanceBaseHeight = 372.407;
        public const double SaleBaseHeight = 224.42333333;
        public const double InventoryBaseHeight = 200.31333333;

        /// <summary>
        /// Opening tag used by WrapperByLargeFontSizeRun. Its #{LargeFontSize} marker stays literal
        /// until MakeFlowDocument replaces it: with 25, 23 or 21 when a large font is requested, or
        /// otherwise with the normal body size for the chosen setting.
        /// </summary>
        public const string LargeFontSizeRun = "<Run FontSize='#{LargeFontSize}'>";

        /// <summary>
        /// Converts any value to text and escapes it for XML. Convert.ToString turns a null object
        /// into an empty string, so a null model field prints as nothing instead of throwing.
        /// SecurityElement.Escape then rewrites &amp;, &lt;, &gt;, " and ' as entities, so a name
        /// such as A&amp;B cannot end a tag or break the XAML parse.
        /// </summary>
        private static string XmlText(object value)
        {
            return SecurityElement.Escape(Convert.ToString(value));
        }

        /// <summary>
        /// Wraps non-blank text in a Run whose size is resolved later; for example "12件" becomes
        /// &lt;Run FontSize='#{LargeFontSize}'&gt;12件&lt;/Run&gt;. The text is placed inside the
        /// tag as given, so it must already be valid XAML content, and MakeFlowDocument must run
        /// afterwards or the FontSize attribute stays an unparsable marker.
        /// </summary>
        public static string WrapperByLargeFontSizeRun(string p)
        {
            // Null, empty or whitespace-only input is returned unchanged. No empty Run is emitted,
            // and a null input stays null rather than becoming a string.
            if (string.IsNullOrWhiteSpace(p))
                return p;
            return LargeFontSizeRun + p + "</Run>";
        }

        /// <summary>
        /// 签名区域模板
        /// </summary>
        private static String SigninAreaWide = @"
                    <Table Margin='0'>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>负责人:</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>客户签字:</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
";
        /// <summary>
        /// One-cell signature block, unlike the two-cell SigninAreaWide above it;
        /// InventoryTemplateWide is the only template here that concatenates it. C# runs static
        /// field initializers in textual order, so these fragments must stay above the templates
        /// that join them. If moved below, they would still be null at that moment, and string
        /// concatenation would silently drop them instead of failing.
        /// </summary>
        private static String PdSigninAreaWide = @"
                    <Table Margin='0'>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>负责人:</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
";

        /// <summary>
        /// Footer table appended to every wide template except SupplyBalanceTemplateWide, which
        /// uses #{TenantInfoRow} instead. MakeTenantInfoWide searches for the whole texts
        /// '地址:#{TenantAddress}' and '电话:#{TenantPhone}', labels included, so editing those labels
        /// here would stop the replacement from matching. The column widths come from
        /// MakeFlowDocumentWide: 400 + 340 = 740 of the 743 width, or 286 + 220 = 506 of 509.
        /// </summary>
        public static string TenantInfoBottomWide = @"    <Table FontSize='#{HeaderFontSize}' Margin='0' Padding='0'>
        <Table.Columns>
            <TableColumn Width='#{BottomColumn1Width}' />
            <TableColumn Width='#{BottomColumn2Width}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell>
                    <Paragraph>地址:#{TenantAddress}</Paragraph>
                </TableCell>
                <TableCell>
                    <Paragraph TextAlignment='Right'>电话:#{TenantPhone}</Paragraph>
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
";

        /// <summary>
        /// Wide balance sheet. It ends with #{TenantInfoRow}, which
        /// MakeTenantInfoForSupplyBalanceWide replaces with its own footer table, and it has no
        /// signature block. Labels such as 货主: and 单号: are written in the markup here, so whatever
        /// fills these markers supplies bare values. BorderedTable1 has zero thickness in this
        /// template, so no outer frame is drawn. The inner grid puts table borders on the left and
        /// top ('1 1 0 0') and cell borders on the right and bottom ('0 0 1 1'), so each grid line
        /// is drawn exactly once.
        /// </summary>
        public static readonly String SupplyBalanceTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='0'/>
            <Setter Property='BorderBrush' Value='#666'/>
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1 1 0 0'/>
            <Setter Property='BorderBrush' Value='#000'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BottomBorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 0 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'/>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}'/>
                            <TableColumn Width='#{HeaderColumn2Width}'/>
                            <TableColumn Width='Auto'/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>货主:#{SupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>单号:#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>录入:#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>职员:#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>批次:#{SupplyBatchCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>打印:#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>上架数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销差</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货款金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>均价</Paragraph>
                                </TableCell>
                            </TableRow>
                            #{Product1}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>货款金额:#{SaleMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    #{Zc}
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    #{DxFee}
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>核算货款:#{HsMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Left'>#{Description}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// 通知单打印宽幅模板
        /// </summary>
        public static readonly string NoticeOrderTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
            <Setter Property='Padding' Value='3 6 3 6' />
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipName}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{SupplierCount}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{VipMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货主</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品批次</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单价</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>件数</Paragraph>
                                </TableCell>
                            </TableRow>
                             #{ProductListRow}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='5'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='5'>
                                    <Paragraph>#{ShippingAddressRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide + @"
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide + @"
</FlowDocument>
";

        /// <summary>
        /// 宽幅收支单模板
        /// </summary>
        public static readonly String SzTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
            <Setter Property='Padding' Value='3 6 3 6' />
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{SupplierNameWithCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{SupplyBatchCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{bodyColumn1Width}' />
                            <TableColumn Width='#{bodyColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                             #{SzRow}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='3'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide + @"
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide + @"
</FlowDocument>
";

        /// <summary>
        /// 宽幅结算单和充值单模板
        /// </summary>
        public static readonly String JsTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
            <Setter Property='Padding' Value='3 6 3 6' />
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{VipOrSupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipOrSupplierMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{bodyColumn1Width}' />
                            <TableColumn Width='#{bodyColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                             #{JsRow}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='3'>
                                    <Paragraph TextAlignment='Left'>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide + @"
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide + @"
</FlowDocument>
";

        /// <summary>
        /// Wide supply form with a six-column grid: code, name, count, weight, unit price and
        /// amount. MakeSupplyProductListWide fills #{ProductListRow} in this same column order, and
        /// MakeBzWide fills the remark row. The header cells hold only markers with no labels, so
        /// the text that replaces #{SupplierInfo}, #{BatchNo} and the rest must carry its own
        /// labels. #{ProductNameColumnWidth} resolves to Auto on the full wide size and to 90 when
        /// print_wide_size is 17.
        /// </summary>
        public static readonly String SupplyTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1'/>
            <Setter Property='BorderBrush' Value='#666'/>
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1 1 0 0'/>
            <Setter Property='BorderBrush' Value='#000'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'/>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}'/>
                            <TableColumn Width='#{HeaderColumn2Width}'/>
                            <TableColumn Width='Auto'/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{SupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{BatchNo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn/>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品编号</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>件数</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>重量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单价</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                            </TableRow>
                             #{ProductListRow}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide + @"
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide + @"
</FlowDocument>
";

        /// <summary>
        /// Wide sale form with the same six columns as SupplyTemplateWide, plus a right-aligned
        /// #{ProductListSummary} row; MakeSaleProductListWide fills both the rows and the summary.
        /// The remark paragraph uses xml:space='preserve', so the space that MakeBzWide puts before
        /// the void note prints exactly as built.
        /// </summary>
        public static readonly String SaleTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1'/>
            <Setter Property='BorderBrush' Value='#666'/>
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1 1 0 0'/>
            <Setter Property='BorderBrush' Value='#000'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'/>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}'/>
                            <TableColumn Width='#{HeaderColumn2Width}'/>
                            <TableColumn Width='Auto'/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{SupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn/>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品编号</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>件数</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>重量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单价</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                            </TableRow>
                            #{ProductListRow}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>#{ProductListSummary}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph xml:space='preserve'>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide + @"
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide + @"
</FlowDocument>";

        /// <summary>
        /// Wide stock-count form. MakeInventoryTitle fills its header markers with labelled values,
        /// and MakeInventoryContentWide fills #{ProductListRow}, #{InventorySummary} and
        /// #{DescriptionRow}. It closes with the one-cell PdSigninAreaWide block instead of
        /// SigninAreaWide, followed by the shared tenant footer.
        /// </summary>
        public static readonly String InventoryTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{SupplierNameWithCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{SupplierMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn/>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>批次</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>盘点前</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>盘点后</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>盘点正负差</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>正负金额</Paragraph>
                                </TableCell>
                            </TableRow>
                             #{ProductListRow}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>#{InventorySummary}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + PdSigninAreaWide + @"
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide + @"
</FlowDocument>
";

        /// <summary>
        /// Wide balance variant with separate 销售金额 and 货款金额 columns, matching the two amount lines
        /// that MakeXjProduct prints on thermal paper. Its grid rows have seven cells, and the
        /// closing description row spans all seven. Unlike SupplyBalanceTemplateWide, it uses the
        /// shared TenantInfoBottomWide footer and SigninAreaWide rather than #{TenantInfoRow}.
        /// </summary>
        public static readonly String SupplyXjTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1'/>
            <Setter Property='BorderBrush' Value='#666'/>
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1 1 0 0'/>
            <Setter Property='BorderBrush' Value='#000'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BottomBorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 0 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'/>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}'/>
                            <TableColumn Width='#{HeaderColumn2Width}'/>
                            <TableColumn Width='Auto'/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>货主:#{SupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>单号:#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>录入:#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>职员:#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>批次:#{SupplyBatchCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>打印:#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>上架数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销差</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货款金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>均价</Paragraph>
                                </TableCell>
                            </TableRow>
                            #{Product1}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='7'>
                                    <Paragraph TextAlignment='Left'>#{Description}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide + @"
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide + @"
</FlowDocument>";

        /// <summary>
        ///热敏小票打印模板
        /// </summary>
        public static String OrderTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{Description}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Narrow thermal template: a single-column table whose one cell stacks whole sections
        /// supplied through the markers. The resource styles zero the margins and padding of every
        /// Table, TableCell and Paragraph, so content uses the full #{ColumnWidth} (176, 240 or 272
        /// from MakeFlowDocument). Each section marker must be replaced with ready XAML before
        /// parsing, or it shows as literal text; #{TenantInfoRow} is the one that MakeTenantInfo
        /// fills.
        /// </summary>
        public static String SaleTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{Summary}
                    #{VipInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Same narrow shell as SaleTemplate, without the #{VipInfo} section between summary and
        /// description.
        /// </summary>
        public static String SupplyTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{Summary}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Narrow balance receipt. It uses #{Title2}, #{Header2}, #{HsProduct}, #{Sz}, #{DxFee},
        /// #{Hs} and #{DescriptionRow} instead of the #{TenantName} and #{Header} pair of the other
        /// narrow templates. MakeTenantInfoForSupplyBalance replaces its #{TenantInfoRow} and
        /// reports the height of that footer through docHeight.
        /// </summary>
        public static String SupplyBalanceTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Title2}
                    #{Header2}
                    #{HsProduct}
                    #{Sz}
                    #{DxFee}
                    #{Hs}
                    #{DescriptionRow}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Narrow balance variant containing only the title, header, product and remark sections
        /// and the tenant row; there are no #{Sz}, #{DxFee} or #{Hs} markers.
        /// </summary>
        public static String SupplyXjTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Title2}
                    #{Header2}
                    #{HsProduct}
                    #{DescriptionRow}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Narrow stock-count receipt. Its marker list is identical to SupplyTemplate's, so a
        /// filler written for one matches the other.
        /// </summary>
        public static String InventoryTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{Summary}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Same section list as InventoryTemplate. PagePadding is quoted with doubled quotes, which
        /// a verbatim string turns into ordinary double quotes; XAML accepts either quote style, so
        /// it parses like the others. The trailing newline after the closing tag does not affect
        /// parsing.
        /// </summary>
        public static String PendingSaleTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              FontFamily='宋体' FontSize='#{FontSize}' ColumnWidth='#{ColumnWidth}'
              PagePadding=""0 0 0 0"">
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
                    #{Product}
                    #{Summary}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>
";

        /// <summary>
        /// Narrow settlement receipt, with #{JsInfo} and #{BalanceInfo} sections in place of the
        /// product and summary sections.
        /// </summary>
        public static String JsTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{JsInfo}
                    #{BalanceInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Narrow receipt with a single #{ZcInfo} section between the header and the description.
        /// </summary>
        public static String SzTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{ZcInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Fills the footer that TenantInfoBottomWide adds to a wide template. Each item follows
        /// its own PrintConfig flag. With only the telephone flag on, the right cell reads '电话:'
        /// plus the number; with no phone flag on it is empty; with the address flag off, the left
        /// cell is empty, label included.
        /// </summary>
        public static String MakeTenantInfoWide(String template, double width)
        {
            // The tenant record comes from TenantInfoCache, and its fields are read only for the
            // items whose print flag is set.
            tenant.model.TenantInfo tenantInfo = common.cache.TenantInfoCache.TenantInfo;
            //按打印设置打印地址、手机号、电话
            String phones = String.Join("  ", new[] { PrintConfig.IsPrintItem("print_tenant_mobile_phone") ? "手机:" + XmlText(tenantInfo.MobilePhone) : null, PrintConfig.IsPrintItem("print_tenant_telephone") ? "电话:" + XmlText(tenantInfo.TelPhone) : null }.Where(p => p != null));
            // Disabled phone items yield null, and these are filtered out before joining with two
            // spaces, so no stray separator remains: both enabled gives '手机:a  电话:b'. The
            // replacement keys contain the label text itself, which is why switching an item off
            // removes its label along with the value.
            return template.Replace("地址:#{TenantAddress}", PrintConfig.IsPrintItem("print_tenant_address") ? "地址:" + XmlText(tenantInfo.Address) : "").Replace("电话:#{TenantPhone}", phones);
        }

        /// <summary>
        /// 宽幅构件商品列表进货单未结算、已结算和客户商品报价单
        /// </summary>
        public static String MakeSupplyProductListWide(String template, ProductInfo productInfo, double width)
        {
            // Builds one six-cell row per PrintProduct, in the column order of SupplyTemplateWide
            // and SaleTemplateWide: code, name, count, weight, unit price, total. An empty list
            // produces an empty string, leaving only the header row above the remark row.
            String productListRow = "";
            // The iteration order of PrintProductList is the printed row order; nothing is sorted
            // here.
            foreach (PrintProduct printProduct in productInfo.PrintProductList)
            {
                // Code and name are centred and the numeric cells right-aligned. Adding or
                // removing a cell here needs a matching TableColumn and header cell in the
                // templates, or the grid columns shift.
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + printProduct.ProductCode + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + printProduct.ProductName + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.ProductWeight + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

            }
            // String.Replace changes every occurrence. A template with no #{ProductListRow} marker
            // is returned unchanged at this step, so the rows are simply lost.
            template = template.Replace("#{ProductListRow}", productListRow);

            // The remark row is built last from ZfBzInfo. Bz is passed as the remark, and ZfBz,
            // when it is not blank, is appended as the void note by MakeBzWide.
            return MakeBzWide(template, productInfo.ZfBzInfo.Bz, productInfo.ZfBzInfo.ZfBz);
        }

        /// <summary>
        /// 宽幅构件商品列表销售单未结算、已结算和客户商品报价单
        /// </summary>
        public static String MakeSaleProductListWide(String template, ProductInfo productInfo, double width)
        {
            // Same row builder as MakeSupplyProductListWide. The only difference is the extra
            // #{ProductListSummary} replacement below, whose marker exists in SaleTemplateWide.
            String productListRow = "";
            // Rows appear in list order, one per PrintProduct, with the same six cells as the
            // header of SaleTemplateWide.
            foreach (PrintProduct printProduct in productInfo.PrintProductList)
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + printProduct.ProductCode + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + printProduct.ProductName + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.ProductWeight + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + printProduct.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

            }
            template = template.Replace("#{ProductListRow}", productListRow);
            // When newValue is null, String.Replace removes the marker rather than throwing. A
            // null Summary therefore leaves an empty right-aligned row.
            template = template.Replace("#{ProductListSummary}", productInfo.ZfBzInfo.Summary);

            // Remark and void note come from the same ZfBzInfo that supplied the summary.
            return MakeBzWide(template, productInfo.ZfBzInfo.Bz, productInfo.ZfBzInfo.ZfBz);
        }

        /// <summary>
        /// 宽幅构建备注作废描述
        /// </summary>
        /// <param name="template"></param>
        /// <param name="bz"></param>
        /// <param name="zfbz"></param>
        /// <returns></returns>
        private static String MakeBzWide(String template, String bz, String zfbz)
        {
            // A void note is added only when zfbz has visible characters. For example, bz 'abc'
            // and zfbz 'x' give '备注:abc 作废:x', while bz null and zfbz null give just '备注:'.
            if (!String.IsNullOrWhiteSpace(zfbz))
            {
                // String concatenation treats a null bz as empty, so a void note with no remark
                // still produces ' 作废:' plus the note after the label.
                bz += " 作废:" + zfbz;
            }
            // Neither argument is escaped here; MakeSzOrderContentWide and
            // MakeInventoryContentWide run their text through XmlText before calling. Every
            // #{DescriptionRow} in the template receives the same text.
            template = template.Replace("#{DescriptionRow}", "备注:" + bz);
            return template;
        }

        /// <summary>
        /// 宽幅构件结算单内容模板，现金进款单内容模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="zfBzInfo"></param>
        /// <param name="width"></param>
        /// <param name="isVipJs"></param>
        /// <returns></returns>
        public static String MakeJsOrderContentWide(String template, ZfBzInfo zfBzInfo, double width, bool isVipJs)
        {
            // Builds three rows for the three-column body of JsTemplateWide. The first shows Je
            // after a ￥ sign, beside the text Dx.MoneyToUpper returns for Je. The second does the
            // same for Yh. The third shows ZfTitle beside Zffs, spanning two columns. isVipJs only
            // switches the second row's label between 优惠金额 and 抹零金额.
            string jsRow = @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>结算金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>￥" + zfBzInfo.Je + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + common.Dx.MoneyToUpper(zfBzInfo.Je) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + (isVipJs ? "优惠金额" : "抹零金额") + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>￥" + zfBzInfo.Yh + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + common.Dx.MoneyToUpper(zfBzInfo.Yh) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.ZfTitle + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.Zffs + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

            // #{JsRow} exists only in JsTemplateWide among the templates here. With any other
            // template this replacement does nothing.
            template = template.Replace("#{JsRow}", jsRow);

            // The remark and void note come from the same ZfBzInfo as the amounts.
            return MakeBzWide(template, zfBzInfo.Bz, zfBzInfo.ZfBz);
        }

        /// <summary>
        ///宽幅构建零钱充值单内容模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="zfBzInfo"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static string MakeCzOrderContentWide(String template, ZfBzInfo zfBzInfo, double width)
        {
            // Fills the same #{JsRow} marker as MakeJsOrderContentWide, so both work with
            // JsTemplateWide, but each value spans two columns. The rows are Je as a figure, then
            // Dx.MoneyToUpper of Je, then ZfTitle beside Zffs; there is no Yh row.
            string jsRow = @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额小写</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>￥" + zfBzInfo.Je + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额大写</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + common.Dx.MoneyToUpper(zfBzInfo.Je) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.ZfTitle + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.Zffs + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // The rows replace #{JsRow} as a block; the three-column table definition stays the
            // one in the template.
            template = template.Replace("#{JsRow}", jsRow);

            // Bz and ZfBz of the same ZfBzInfo build the remark row.
            return MakeBzWide(template, zfBzInfo.Bz, zfBzInfo.ZfBz);
        }

        /// <summary>
        /// 构建收支单打印标题
        /// </summary>
        /// <param name="template"></param>
        /// <param name="szOrder"></param>
        /// <param name="isDirectly"></param>
        /// <returns></returns>
        public static String MakeSzTitle(String template, sz.model.SupplierSz szOrder, bool isDirectly)
        {
            // Fills the header of SzTemplateWide, adding the labels here because that template's
            // header cells hold only markers. A null RecordedTime becomes DateTime.MinValue
            // through GetValueOrDefault, and prints in the yyyy-MM-dd HH:mm:ss form. Batch and car
            // number share one cell, separated by two spaces, which survive because that paragraph
            // uses xml:space='preserve'. MakePrintTime receives isDirectly, the recorded time,
            // whether PrintUtils.IsZf accepts the document type, and RejectedTime.
            template = template.Replace("#{EmployeeInfo}", "职员:" + XmlText(szOrder.EmployeeName)).Replace("#{SupplyBatchCode}", "批次:" + XmlText(szOrder.SupplyBatchCode) + "  车号:" + XmlText(szOrder.CarNo)).Replace("#{SupplierNameWithCode}", "货主:" + XmlText(szOrder.SupplierName)).Replace("#{CreatedTime}", "录入:" + szOrder.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")).Replace("#{OrderCode}", "单号:" + XmlText(szOrder.SzCode)).Replace("#{PrintTime}", "打印:" + PrintUtils.MakePrintTime(isDirectly, szOrder.RecordedTime.GetValueOrDefault(), PrintUtils.IsZf(szOrder.DocumentType), szOrder.RejectedTime.GetValueOrDefault()));
            // Only header markers are filled here; the body is filled separately by
            // MakeSzOrderContentWide, and the two calls can run in either order.
            return template;
        }

        /// <summary>
        /// 宽幅构建收支单内容模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="szOrder"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static String MakeSzOrderContentWide(String template, sz.model.SupplierSz szOrder, double width)
        {
            // Builds three rows for the SzTemplateWide body: type name, amount, and payment
            // method. The string is assembled in pieces so that the amount is formatted once and
            // the same string is reused for both amount cells.
            string szRow = @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支出名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + XmlText(szOrder.SzTypeName) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>￥";
            // The absolute value is used, so a PayMoney of -35.5 prints like 35.5, and a null
            // PayMoney counts as 0. It is formatted with two decimals through
            // RoundAsStringWithDecimalExactly.
            String rPayMoney = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(szOrder.PayMoney.GetValueOrDefault()), 2);
            // The formatted figure goes into the middle cell, after the ￥ sign closes the
            // preceding literal.
            szRow += rPayMoney;
            // Dx.MoneyToUpper receives the already formatted string rather than the raw decimal,
            // so the third cell is based on the same rounded amount as the second.
            szRow += @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + common.Dx.MoneyToUpper(rPayMoney) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支付方式</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + XmlText(szOrder.ZFFS) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // Only SzTemplateWide contains #{SzRow}.
            template = template.Replace("#{SzRow}", szRow);

            // The description is escaped here because MakeBzWide inserts its text as given.
            String rDescription = XmlText(szOrder.Description);
            // When IsBd is set, the remark is prefixed with CreatedTime in MM-dd form inside
            // '(补:…)'. A null CreatedTime falls back to the month and day of DateTime.MinValue.
            if (szOrder.IsBd)
            {
                rDescription = "(补:" + szOrder.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" + XmlText(szOrder.Description);
            }
            // A void note is built only for document types that PrintUtils.IsZf accepts, from the
            // rejecting employee, RejectedTime and RejectedDescription. Otherwise null is passed,
            // and MakeBzWide adds no ' 作废:' suffix.
            return MakeBzWide(template, rDescription, PrintUtils.IsZf(szOrder.DocumentType) ? PrintUtils.MakeZfBz(szOrder.RejectedEmployeeName, szOrder.RejectedTime.GetValueOrDefault(), szOrder.RejectedDescription) : null);
        }

        /// <summary>
        /// 宽幅构建通知单热敏打印小票标题
        /// </summary>
        /// <param name="template"></param>
        /// <param name="noticeOrder"></param>
        /// <param name="isDirectly"></param>
        /// <returns></returns>
        public static String MakeNoticeOrderTitle(String template, noticeorder.model.NoticeOrder noticeOrder, bool isDirectly)
        {
            // Chooses the customer line. A blank VipCode or the exact code "0000" takes the 微信
            // branch; any other code prints VipName under the 客户 label.
            String vipNameOrNickName;
            if (String.IsNullOrWhiteSpace(noticeOrder.VipCode) || noticeOrder.VipCode == "0000")
            {
                // AliasName is used when it has visible characters, otherwise NickName. If
                // NickName is null, XmlText prints an empty value after the label.
                vipNameOrNickName = "微信:" + XmlText(String.IsNullOrWhiteSpace(noticeOrder.AliasName)
                    ? noticeOrder.NickName
                    : noticeOrder.AliasName);
            }
            else
            {
                vipNameOrNickName = "客户:" + XmlText(noticeOrder.VipName);
            }

            //货主个数
            List<String> supplierCodes = new List<string>();
            // supplierCodes collects distinct SupplierName values across the order lines, so lines
            // from A, B and A give a count of 2. List.Contains uses string equality, and a null
            // name counts as one more distinct entry.
            foreach (noticeorder.model.NoticeOrderDetail noticeOrderDetail in noticeOrder.ProductList)
            {
                // The linear Contains check keeps the first occurrence only; the order of names
                // does not affect the count.
                if (!supplierCodes.Contains(noticeOrderDetail.SupplierName))
                {
                    supplierCodes.Add(noticeOrderDetail.SupplierName);
                }
            }
            // Fills all header markers in one chain, adding labels because
            // NoticeOrderTemplateWide's header cells hold only markers. The supplier count is
            // printed as an integer. For the print time, CreatedTime is passed both as the
            // reference time and as the rejection time, with the void flag fixed to false.
            template = template.Replace("#{VipName}", vipNameOrNickName).Replace("#{SupplierCount}", "货主:" + Convert.ToString(supplierCodes.Count)).Replace("#{VipMobilePhone}", "手机:" + XmlText(noticeOrder.VipMobilePhone)).Replace("#{OrderCode}", "单号:" + XmlText(noticeOrder.OrderCode)).Replace("#{CreatedTime}", "接收:" + noticeOrder.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")).Replace("#{PrintTime}", "打印:" + PrintUtils.MakePrintTime(isDirectly, noticeOrder.CreatedTime.GetValueOrDefault(), false, noticeOrder.CreatedTime.GetValueOrDefault()));
            // The product grid and remark rows are left for MakeNoticeOrderContentWide.
            return template;
        }

        /// <summary>
        /// 宽幅构建通知单热敏打印小票内容
        /// </summary>
        /// <param name="template"></param>
        /// <param name="noticeOrder"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static String MakeNoticeOrderContentWide(String template, noticeorder.model.NoticeOrder noticeOrder, double width)
        {
            // Builds one five-cell row per detail, in the template's column order: supplier,
            // batch, product, price, count. Every value passes through XmlText. The price uses the
            // preformatted ProductPriceAsString rather than a number formatted here.
            String productListRow = String.Empty;
            foreach (noticeorder.model.NoticeOrderDetail noticeOrderDetail in noticeOrder.ProductList)
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + XmlText(noticeOrderDetail.SupplierName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + XmlText(noticeOrderDetail.SupplyBatchCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + XmlText(noticeOrderDetail.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + XmlText(noticeOrderDetail.ProductPriceAsString) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + XmlText(noticeOrderDetail.ProductCount) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }
            // An empty ProductList leaves only the bold header row above the remark rows.
            template = template.Replace("#{ProductListRow}", productListRow);
            // Both rows always print their labels. A null description or address therefore shows a
            // bare '下单备注:' or '收货地址:', since XmlText turns null into an empty string.
            template = template.Replace("#{DescriptionRow}", "下单备注:" + XmlText(noticeOrder.Description)).Replace("#{ShippingAddressRow}", "收货地址:" + XmlText(noticeOrder.Address));

            return template;
        }

        /// <summary>
        /// 构建盘点单标题
        /// </summary>
        /// <param name="template"></param>
        /// <param name="inventory"></param>
        /// <param name="isDirectly"></param>
        /// <returns></returns>
        public static String MakeInventoryTitle(String template, inventory.model.Inventory inventory, bool isDirectly)
        {
            // Fills InventoryTemplateWide's header with labelled values. For the print time,
            // isDirectly selects the document's CreatedTime; otherwise
            // TimeInterval.GetInstance().CurrentTime() is used. Both are printed as yyyy-MM-dd
            // HH:mm:ss, and a null CreatedTime prints DateTime.MinValue.
            template = template.Replace("#{EmployeeInfo}", "职员:" + XmlText(inventory.EmployeeName)).Replace("#{CreatedTime}", "录入:" + inventory.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")).Replace("#{OrderCode}", "单号:" + XmlText(inventory.InventoryCode)).Replace("#{SupplierNameWithCode}", "货主:" + XmlText(inventory.SupplierName)).Replace("#{SupplierMobilePhone}", "手机:" + XmlText(inventory.SupplierMobilePhone)).Replace("#{PrintTime}", "打印:" + (isDirectly ? inventory.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") : common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss")));

            // The body is filled separately by MakeInventoryContentWide.
            return template;
        }

        /// <summary>
        /// 宽幅构建库存盘点单内容模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="inventory"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static String MakeInventoryContentWide(String template, inventory.model.Inventory inventory, double width)
        {
            // Sum of InventoryMoney over lines whose change is not positive. Per its inline note
            // this total is negative, which is why the summary prints it negated.
            decimal inventoryFallMoney = 0;//盘亏总金额(负数)
            // Sum of InventoryMoney over lines with a positive change.
            decimal inventoryProfitMoney = 0;//盘盈总金额

            // Accumulates every row's markup, including the padding rows, before a single
            // replacement into the template.
            String productListRow = "";//商品列表

            // The piece and weight totals are nullable on purpose. Null means no line of that kind
            // was seen, and that decides below whether the 盘盈 and 盘亏 parts are printed at all. The
            // money totals, by contrast, start at 0.
            decimal? inventoryProfitPackage = null;//盘盈件数
            decimal? inventoryFallPackage = null;//盘亏件数
            decimal? inventoryProfitWeight = null;//盘盈重量
            decimal? inventoryFallWeight = null;//盘亏重量

            // Each line is classified by the sign of ChangedCount and then by SupplyMode. Mode 2
            // is summed as pieces and mode 1 as weight; other modes add to neither total but still
            // print their row.
            foreach (NordeTec.inventory.model.InventoryItem inventoryProduct in inventory.ProductList)
            {
                // Only positive changes get an explicit '+'. Negative ones carry their own minus
                // sign from Convert.ToString.
                String plusOrMinus = "";//是否有+-号
                // A null ChangedCount makes the lifted '> 0' comparison false, so such a line goes
                // to the else branch, as does a change of zero.
                if (inventoryProduct.ChangedCount > 0)
                { //盘盈
                    // Mode 2 counts the change in pieces.
                    if (inventoryProduct.SupplyMode == 2)
                    {
                        // GetValueOrDefault turns the first addition into 0 + change, so the total
                        // becomes non-null as soon as one positive mode-2 line appears; for
                        // example +2 and +3 give 5.
                        inventoryProfitPackage = inventoryProfitPackage.GetValueOrDefault() + inventoryProduct.ChangedCount;
                    }
                    else if (inventoryProduct.SupplyMode == 1)
                    {
                        // Mode 1 counts the change as weight, using the same accumulation pattern
                        // as the piece total.
                        inventoryProfitWeight = inventoryProfitWeight.GetValueOrDefault() + inventoryProduct.ChangedCount;
                    }
                    // The sign is set after the totals are updated; it affects only the change
                    // cell of this row.
                    plusOrMinus = "+";
                }
                else
                {
                    // 盘亏
                    if (inventoryProduct.SupplyMode == 2)
                    {
                        // Changes of zero land here too, so a line with no change still makes the
                        // loss totals non-null, and the 盘亏 part then appears in the summary.
                        inventoryFallPackage = inventoryFallPackage.GetValueOrDefault() + inventoryProduct.ChangedCount;
                    }
                    else if (inventoryProduct.SupplyMode == 1)
                    {
                        // Weight losses accumulate as negative numbers, for example -1.5 and -0.5
                        // give -2.
                        inventoryFallWeight = inventoryFallWeight.GetValueOrDefault() + inventoryProduct.ChangedCount;
                    }
                }

                // Money is split by the same sign test as the counts, so a line's InventoryMoney
                // goes to the profit total only when its change is positive; a null InventoryMoney
                // adds 0.
                if (inventoryProduct.ChangedCount > 0 && inventoryProduct.ChangedCount != null)
                    inventoryProfitMoney += inventoryProduct.InventoryMoney.GetValueOrDefault();
                else
                {
                    // Every remaining line, including null or zero changes, adds its
                    // InventoryMoney to the loss total.
                    inventoryFallMoney += inventoryProduct.InventoryMoney.GetValueOrDefault();
                }

                // Each row holds the batch, the name, the before and after stock with Unit
                // appended, the signed change with Unit, and InventoryMoney formatted to two
                // decimals. The cells are in the same order as the template's header.
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + XmlText(inventoryProduct.SupplyBatchCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + XmlText(inventoryProduct.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + Convert.ToString(inventoryProduct.InventoryBefore) + inventoryProduct.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + Convert.ToString(inventoryProduct.InventoryAfter) + inventoryProduct.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + plusOrMinus + Convert.ToString(inventoryProduct.ChangedCount) + inventoryProduct.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(inventoryProduct.InventoryMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // Pads the grid to at least four rows. One product line gives 4 - 1 = 3 empty rows;
            // four or more lines give zero or a negative number, so no padding is added.
            int surplusCount = 4 - inventory.ProductList.Count;
            // The guard skips the loop for zero or negative counts; the for condition alone would
            // also stop at once.
            if (surplusCount > 0)
            {
                // Each pass appends one empty six-cell row.
                for (int i = 0; i < surplusCount; i++)
                {
                    // Empty rows still use BorderedCell, so the grid lines continue through the
                    // padding.
                    productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                            </TableRow>
";
                }
            }
            // The rows, including the padding, replace the marker in one step.
            template = template.Replace("#{ProductListRow}", productListRow);

            //盘盈的string
            String productProfitString = "";
            // The profit text appears only if at least one positive mode-1 or mode-2 line was
            // seen. Pieces come first, and weight is appended after '/' when both kinds exist. For
            // example, 3 pieces and 1.5 of weight give '盘盈:3件/' followed by the rounded weight and
            // the tenant's weight unit.
            if (inventoryProfitPackage != null || inventoryProfitWeight != null)
            {
                // The label opens the profit part; the text is empty when no profit line was
                // counted.
                productProfitString = "盘盈:";
                // 有盘盈件数则打印件数
                if (inventoryProfitPackage != null)
                {
                    // Math.Abs keeps the summary unsigned. The profit totals are already positive
                    // here, but the same pattern is reused for the negative loss totals below.
                    productProfitString += Math.Abs((decimal)inventoryProfitPackage) + "件";
                    // 有盘盈重量则追加重量
                    if (inventoryProfitWeight != null)
                    {
                        // Weight is rounded to two places through MathCalculateUtil.Round, and the
                        // unit comes from TenantConfig.GetProductWeightUnit.
                        productProfitString += "/" + common.utils.MathCalculateUtil.Round(Math.Abs((decimal)inventoryProfitWeight), 2) + tenant.model.TenantConfig.GetProductWeightUnit();
                    }
                }
                else
                {
                    // Only weight was counted in this case, so the part has no '件' segment.
                    productProfitString += common.utils.MathCalculateUtil.Round(Math.Abs((decimal)inventoryProfitWeight), 2) + tenant.model.TenantConfig.GetProductWeightUnit();
                }

                // The profit money is formatted to two decimals after the quantities.
                productProfitString += " 金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(inventoryProfitMoney, 2);
            }

            //盘亏的string
            String productFallString = "";
            // Same layout as the profit part, built from the loss totals.
            if (inventoryFallPackage != null || inventoryFallWeight != null)
            { // 存在盘亏
                // A single space separates the loss part from a preceding profit part. With no
                // profit part, the summary starts directly at '盘亏:'.
                if (productProfitString != "")
                {
                    productFallString += " ";
                }
                // The loss label follows the optional separator.
                productFallString += "盘亏:";
                // Pieces first; weight is appended after '/' only when both kinds of loss exist.
                if (inventoryFallPackage != null)
                {
                    // Math.Abs strips the negative sign, so a piece total of -4 prints as 4件.
                    productFallString += Math.Abs((decimal)inventoryFallPackage) + "件";

                    // Weight follows pieces only when mode-1 losses were also seen.
                    if (inventoryFallWeight != null)
                    {
                        // Rounded absolute weight with the tenant's unit, as on the profit side.
                        productFallString += "/" + common.utils.MathCalculateUtil.Round(Math.Abs((decimal)inventoryFallWeight), 2) + tenant.model.TenantConfig.GetProductWeightUnit();
                    }
                }
                else
                {
                    // Only weight losses were counted in this case.
                    productFallString += common.utils.MathCalculateUtil.Round(Math.Abs((decimal)inventoryFallWeight), 2) + tenant.model.TenantConfig.GetProductWeightUnit();
                }
                // The loss money is negated for display, so a total of -12 prints as 12 with two
                // decimals; the label already says it is a loss.
                productFallString += " 金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(-inventoryFallMoney, 2);
            }

            // The summary always ends with the document's own InventoryMoney, not with a figure
            // computed from the profit and loss totals here. With no counted lines, it is just '
            // 盈亏金额:' and that value.
            template = template.Replace("#{InventorySummary}", productProfitString + productFallString + " 盈亏金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(inventory.InventoryMoney.GetValueOrDefault(), 2));

            //备注及作废描述
            return MakeBzWide(template, XmlText(inventory.Description), null);
        }

        /// <summary>
        /// 构建描述文本，并且根据单据类型获取作废备注或者备注
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="desc"></param>
        /// <param name="rejectedDesc"></param>
        /// <returns></returns>
        public static String MakeDescription(String documentType, String desc, String rejectedDesc)
        {
            // For a void document type, only rejectedDesc is considered; for any other type, only
            // desc. A blank value returns null without falling back to the other text, so a void
            // document with an empty rejectedDesc returns null even when desc is set.
            if (PrintUtils.IsZf(documentType))
            {
                // Whitespace-only text counts as blank.
                if (!String.IsNullOrWhiteSpace(rejectedDesc))
                {
                    // Returned as given, without escaping.
                    return rejectedDesc;
                }
            }
            else
            {
                // Non-void documents use the ordinary description.
                if (!String.IsNullOrWhiteSpace(desc))
                {
                    // Returned as given, without escaping.
                    return desc;
                }
            }
            // Null tells the caller there is nothing to print.
            return null;
        }

        /// <summary>
        /// 打印模板小程序码要打印的图片
        /// </summary>
        /// <returns></returns>
        public static String WmImageSource()
        {
            // Returns the stored image source only when the print_tenant_wm_code flag is set and
            // PrintSettingsModel reports the image as present. Every other case returns null,
            // which MakeTenantInfo and MakeTenantInfoForTest read as leaving this code out.
            bool wmCodeItem = PrintConfig.IsPrintItem("print_tenant_wm_code");
            // The flag is checked first, so the image settings are read only when the item is
            // enabled.
            if (wmCodeItem)
            {
                //是否包含小程序码图片
                if (settings.model.PrintSettingsModel.IsWmCodeExist)
                {
                    // Returned as stored; it is placed directly into an Image Source attribute
                    // later.
                    return settings.model.PrintSettingsModel.WmImageSource;
                }
            }
            // Null covers both a disabled flag and a missing image.
            return null;
        }

        /// <summary>
        /// 打印模板收款码要打印的图片
        /// </summary>
        /// <returns></returns>
        public static String SkImageSource()
        {
            // Same two-step check as WmImageSource, using the print_tenant_sk_code flag and the
            // SkImageSource fields.
            bool skCodeItem = PrintConfig.IsPrintItem("print_tenant_sk_code");
            //收款码是否打印
            if (skCodeItem)
            {
                //是否包含收款码图片
                if (settings.model.PrintSettingsModel.IsSkCodeExist)
                {
                    // Returned as stored, for the Image Source attribute.
                    return settings.model.PrintSettingsModel.SkImageSource;
                }
            }
            // Null means the code is not printed.
            return null;
        }

        /// <summary>
        /// 构建打印测试信息单的商户地址、电话、二维码
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public static String MakeTenantInfoForTest(String template)
        {
            //是否打印地址
            bool addressItem = PrintConfig.IsPrintItem("print_tenant_address");
            //是否打印手机号
            bool mobilePhoneItem = PrintConfig.IsPrintItem("print_tenant_mobile_phone");
            //是否需要打印电话
            bool telPhoneItem = PrintConfig.IsPrintItem("print_tenant_telephone");
            //收款码是否打印
            String skImage = SkImageSource();
            //小程序码是否打印
            String wmImage = WmImageSource();
            // Uses the same flags and layout as MakeTenantInfo, but prints fixed sample text
            // instead of cached tenant data, and always considers both code images. When nothing
            // is enabled, the marker is removed so no empty bordered paragraph is drawn.
            if (!addressItem && !mobilePhoneItem && !telPhoneItem && skImage == null && wmImage == null)
            {
                // Removing the marker entirely leaves no divider line at the bottom.
                return template.Replace("#{TenantInfoRow}", "");
            }
            else
            {

                // The top border, margin and padding separate the tenant block from the content
                // above it.
                String tenantInfoRow = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0'>";
                // Each phone line ends with a LineBreak, so a following line starts on its own
                // row.
                if (mobilePhoneItem)
                {
                    // Fixed sample text, shown only when the mobile flag is on.
                    tenantInfoRow += "手机:158*****666<LineBreak/>";
                }

                // Sample telephone line, shown only when its flag is on.
                if (telPhoneItem)
                {
                    // Fixed sample text with its own trailing LineBreak.
                    tenantInfoRow += "电话:010-*****999<LineBreak/>";
                }

                // The address is written last and has no break after it.
                if (addressItem)
                {
                    // Fixed sample address.
                    tenantInfoRow += "地址:示例市示例区示例批发市场";
                }
                // The text paragraph is closed before any image paragraphs are appended.
                tenantInfoRow += "</Paragraph>";

                //小程序码
                if (wmImage != null)
                {
                    // The image fragment carries #{FontSize} and #{WmCodeWidth}, which are
                    // resolved only if MakeFlowDocument runs after this method.
                    tenantInfoRow += "<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺小程序</Paragraph><Paragraph Padding='0 5 0 0' TextAlignment='Center'><Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + wmImage + @"'/></Paragraph>";
                }

                //收款码
                if (skImage != null)
                {
                    // The payment code follows the mini-program code, each with its own caption
                    // paragraph.
                    tenantInfoRow += "<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺收款码</Paragraph><Paragraph Padding='0 5 0 0' TextAlignment='Center'><Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + skImage + @"'/></Paragraph>";

                }

                // All enabled parts replace the single marker.
                return template.Replace("#{TenantInfoRow}", tenantInfoRow);
            }

        }

        /// <summary>
        /// 构建商户地址、电话、二维码
        /// </summary>
        /// <param name="template"></param>
        /// <param name="printQrCode"></param>
        /// <returns></returns>
        public static String MakeTenantInfo(String template, bool printQrCode)
        {
            //是否打印地址
            bool addressItem = PrintConfig.IsPrintItem("print_tenant_address");
            //是否打印手机号
            bool mobilePhoneItem = PrintConfig.IsPrintItem("print_tenant_mobile_phone");
            //是否需要打印电话
            bool telPhoneItem = PrintConfig.IsPrintItem("print_tenant_telephone");
            // When printQrCode is false, both code images are suppressed regardless of their
            // settings; the text lines still follow their own flags.
            String skImage = printQrCode ? SkImageSource() : null;
            // Same rule for the mini-program code.
            String wmImage = printQrCode ? WmImageSource() : null;
            // With no text item and no image, the footer is not built at all.
            if (!addressItem && !mobilePhoneItem && !telPhoneItem && skImage == null && wmImage == null)
            {
                // The marker is removed so no empty bordered paragraph or divider line is drawn.
                return template.Replace("#{TenantInfoRow}", "");
            }
            else
            {
                // The cache is read only when at least one item will print.
                tenant.model.TenantInfo tenantInfo = common.cache.TenantInfoCache.TenantInfo;
                // The top border and spacing separate this block from the receipt body, and the
                // text is left-aligned.
                String tenantInfoRow = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                // Mobile and telephone each end with a LineBreak; the address does not, so it is
                // the last text line when present.
                if (mobilePhoneItem)
                {
                    // The tenant value is escaped with XmlText before insertion.
                    tenantInfoRow += "手机:" + XmlText(tenantInfo.MobilePhone) + "<LineBreak/>";
                }

                // Telephone goes on its own line after mobile.
                if (telPhoneItem)
                {
                    // Escaped like the mobile number.
                    tenantInfoRow += "电话:" + XmlText(tenantInfo.TelPhone) + "<LineBreak/>";
                }

                // The address is written last within the paragraph.
                if (addressItem)
                {
                    // Escaped; a null address prints as a bare label.
                    tenantInfoRow += "地址:" + XmlText(tenantInfo.Address);
                }
                // The text paragraph is closed before the image paragraphs.
                tenantInfoRow += "</Paragraph>";

                //小程序码
                if (wmImage != null)
                {
                    // Each enabled code adds a caption paragraph and a centred square image sized
                    // #{WmCodeWidth}, which is 150 after MakeFlowDocument. The mini-program code
                    // comes before the payment code.
                    tenantInfoRow += "<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺小程序</Paragraph><Paragraph Padding='0 5 0 0' TextAlignment='Center'><Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + wmImage + @"'/></Paragraph>";
                }

                //收款码
                if (skImage != null)
                {
                    // Same structure as the mini-program block, using the payment-code image
                    // source.
                    tenantInfoRow += "<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺收款码</Paragraph><Paragraph Padding='0 5 0 0' TextAlignment='Center'><Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + skImage + @"'/></Paragraph>";
                }

                // Every enabled part replaces the one marker in the template.
                return template.Replace("#{TenantInfoRow}", tenantInfoRow);
            }
        }

        /// <summary>
        /// 构建宽幅对账单商户地址、电话
        /// </summary>
        /// <param name="template"></param>
        /// <param name="docHeight"></param>
        /// <returns></returns>
        public static String MakeTenantInfoForSupplyBalanceWide(String template, out double docHeight)
        {
            // docHeight stays 0 in this wide variant, whatever is printed.
            docHeight = 0d;
            // Two-column footer table. Its #{HeaderFontSize} and #{BottomColumn1Width} markers are
            // filled by MakeFlowDocumentWide, so that method must run after this one. The second
            // column is Auto, unlike the fixed #{BottomColumn2Width} of TenantInfoBottomWide.
            String tenantInfoRow = @"    <Table FontSize='#{HeaderFontSize}' Margin='0 0 0 0' Padding='0 2 0 0'>
        <Table.Columns>
            <TableColumn Width='#{BottomColumn1Width}' />
            <TableColumn Width='Auto' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell>
                    <Paragraph>地址:#{TenantAddress}</Paragraph>
                </TableCell>
                <TableCell>
                    <Paragraph TextAlignment='Right'>电话:#{TenantPhone}</Paragraph>
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
";
            // The table is inserted first so that MakeTenantInfoWide finds its
            // '地址:#{TenantAddress}' and '电话:#{TenantPhone}' keys in the template. The address and
            // phone settings therefore act as in the other wide footers.
            return MakeTenantInfoWide(template.Replace("#{TenantInfoRow}", tenantInfoRow), 0);
        }

        /// <summary>
        /// 构建对账单商户地址、电话
        /// </summary>
        /// <param name="template"></param>
        /// <param name="docHeight"></param>
        /// <returns></returns>
        public static String MakeTenantInfoForSupplyBalance(String template, out double docHeight)
        {
            // Reports through docHeight the height the footer adds: 0 when nothing prints,
            // otherwise 3 plus 22.11 per printed item. For example, mobile and address give 3 +
            // 22.11 + 22.11 = 47.22.
            docHeight = 0d;
            //是否打印地址
            bool addressItem = PrintConfig.IsPrintItem("print_tenant_address");
            //是否打印手机号
            bool mobilePhoneItem = PrintConfig.IsPrintItem("print_tenant_mobile_phone");
            //是否需要打印电话
            bool telPhoneItem = PrintConfig.IsPrintItem("print_tenant_telephone");
            // No code images are considered here; only the three text items decide whether a
            // footer exists.
            if (!addressItem && !mobilePhoneItem && !telPhoneItem)
            {
                // Nothing prints, so the marker is removed and docHeight stays 0.
                return template.Replace("#{TenantInfoRow}", "");
            }
            else
            {
                // The cached tenant record is read only when at least one item is enabled.
                tenant.model.TenantInfo tenantInfo = common.cache.TenantInfoCache.TenantInfo;
                // Separators are placed between items rather than after each, so no trailing
                // LineBreak is left. Mobile alone gives just the 手机 line; telephone and address
                // give the 电话 line, a LineBreak, then the 地址 line.
                StringBuilder tenantInfoRow = new StringBuilder("<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 4 0 0' Padding='0 2 0 0'>");
                // mobilePhone and telPhone record what has already been written, to decide where
                // breaks go.
                bool mobilePhone = false;
                bool telPhone = false;
                // A fixed 3 is added once for the bordered paragraph whenever any item prints.
                docHeight = docHeight + 3;
                // Mobile is always the first line when it is enabled, so it needs no leading
                // break.
                if (mobilePhoneItem)
                {
                    // Marks that a line is present, so the next item adds a break.
                    mobilePhone = true;
                    // The value is escaped with XmlText.
                    tenantInfoRow.Append("手机:").Append(XmlText(tenantInfo.MobilePhone));
                    // Each printed line adds TableRowHeight - 2 = 22.11.
                    docHeight = docHeight + (TableRowHeight - 2);
                }

                // Telephone is the second possible line.
                if (telPhoneItem)
                {
                    // A LineBreak goes before telephone only if mobile was written.
                    if (mobilePhone)
                    {
                        tenantInfoRow.Append("<LineBreak/>");
                    }
                    // Marks that a telephone line is present, for the address check below.
                    telPhone = true;
                    // Escaped like the mobile number.
                    tenantInfoRow.Append("电话:").Append(XmlText(tenantInfo.TelPhone));
                    // Same 22.11 increment as the mobile line.
                    docHeight = docHeight + (TableRowHeight - 2);
                }

                // The address is always the last line.
                if (addressItem)
                {
                    // The address needs a break if either phone line was written.
                    if (mobilePhone || telPhone)
                    {
                        tenantInfoRow.Append("<LineBreak/>");
                    }
                    // Escaped; a null address prints as a bare label.
                    tenantInfoRow.Append("地址:").Append(XmlText(tenantInfo.Address));
                    // The final increment; three lines give 3 + 3 × 22.11 = 69.33.
                    docHeight = docHeight + (TableRowHeight - 2);
                }

                // Closes the single paragraph that holds all lines.
                tenantInfoRow.Append("</Paragraph>");

                // The built paragraph replaces the marker.
                return template.Replace("#{TenantInfoRow}", tenantInfoRow.ToString());
            }

        }

        /// <summary>
        /// 构建打印模板对应文本大小
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="template"></param>
        /// <param name="isLargeFontSize"></param>
        /// <returns></returns>
        public static String MakeFlowDocument(String documentType, String template, bool isLargeFontSize)
        {
            // Resolves the size markers of the narrow templates from two settings. print_font_size
            // chooses the body, title and large sizes; print_size chooses the column width, the
            // half width, the image size and the per-document-type column widths #{Cw1} to #{Cw6}.
            string printSize = PrintConfig.Get("print_size");
            // Font sizes are replaced before the widths; the two groups use disjoint markers, so
            // their order does not change the result.
            string printFontSize = PrintConfig.Get("print_font_size");
            // The setting '13.5' maps to 13 and '12' to 11. The title is always body + 4 (19, 17,
            // 15) and the large size body + 10 (25, 23, 21). An unknown or missing value falls to
            // the default case, which equals the '15' case.
            switch (printFontSize)
            {
                // Fifteen keeps the configured body size unchanged.
                case "15":
                    template = template.Replace("#{FontSize}", "15");
                    template = template.Replace("#{FontSizeTitle}", "19");
                    // With isLargeFontSize false, #{LargeFontSize} takes the body size, so text
                    // wrapped by WrapperByLargeFontSizeRun prints at normal size.
                    if (isLargeFontSize)
                    {
                        // LargeFontSize大字体
                        template = template.Replace("#{LargeFontSize}", "25");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "15");
                    }
                    break;
                // The text of the setting is matched exactly; '13.50' would fall to the default.
                case "13.5":
                    template = template.Replace("#{FontSize}", "13");
                    template = template.Replace("#{FontSizeTitle}", "17");
                    if (isLargeFontSize)
                    {
                        // LargeFontSize大字体
                        template = template.Replace("#{LargeFontSize}", "23");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "13");
                    }
                    break;
                // Twelve prints an 11 body, a 15 title and a large size of 21.
                case "12":
                    template = template.Replace("#{FontSize}", "11");
                    template = template.Replace("#{FontSizeTitle}", "15");
                    if (isLargeFontSize)
                    {
                        // LargeFontSize大字体
                        template = template.Replace("#{LargeFontSize}", "21");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "11");
                    }
                    break;
                // The fallback uses the same sizes as the '15' case.
                default:
                    template = template.Replace("#{FontSize}", "15");
                    template = template.Replace("#{FontSizeTitle}", "19");
                    if (isLargeFontSize)
                    {
                        // LargeFontSize大字体
                        template = template.Replace("#{LargeFontSize}", "25");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "15");
                    }
                    break;
            }
            // print_size '1' gives width 176 and '2' gives 240; any other value, including a
            // missing one, gives 272. The half width and the right margin in #{HalfMargin} are
            // half of that: 88, 120 or 136.
            if (printSize == "1")
            {
                // #{HalfColumnWidth} is exactly half of #{ColumnWidth}.
                template = template.Replace("#{ColumnWidth}", "176").Replace("#{HalfColumnWidth}", "88");
                // Code images are 150 at every paper size, so on the 176 width they take most of
                // the line.
                template = template.Replace("#{WmCodeWidth}", "150").Replace("#{HalfMargin}", "0 0 88 0");
                // Column widths apply only to the listed groups of document types. For any other
                // type, #{Cw1} to #{Cw6} are left in the string, so a template using them must
                // belong to one of these groups.
                if (documentType == "XS" || documentType == "XT" || documentType == "XSFJ" || documentType == "XTFJ" || documentType == "GD" || documentType == "GDFJ")
                {
                    // This group fills six columns; the two four-column groups below fill only
                    // #{Cw1} to #{Cw4}.
                    template = template.Replace("#{Cw1}", "45").Replace("#{Cw2}", "48").Replace("#{Cw3}", "37").Replace("#{Cw4}", "44").Replace("#{Cw5}", "24").Replace("#{Cw6}", "69");
                }
                else if (documentType == "PD")
                {
                    // The PD set adds to just under the width: 48 + 42 + 43 + 42 = 175 of 176.
                    template = template.Replace("#{Cw1}", "48").Replace("#{Cw2}", "42").Replace("#{Cw3}", "43").Replace("#{Cw4}", "42");
                }
                else if (documentType == "JH" || documentType == "JT" || documentType == "JHFJ" || documentType == "JTFJ")
                {
                    // The JH group adds to 45 + 48 + 37 + 44 = 174 of 176.
                    template = template.Replace("#{Cw1}", "45").Replace("#{Cw2}", "48").Replace("#{Cw3}", "37").Replace("#{Cw4}", "44");
                }
            }
            else if (printSize == "2")
            {
                // Middle size: width 240 with a half of 120.
                template = template.Replace("#{ColumnWidth}", "240").Replace("#{HalfColumnWidth}", "120");
                template = template.Replace("#{WmCodeWidth}", "150").Replace("#{HalfMargin}", "0 0 120 0");
                if (documentType == "XS" || documentType == "XT" || documentType == "XSFJ" || documentType == "XTFJ" || documentType == "GD" || documentType == "GDFJ")
                {
                    // Six widths for the XS, XT, GD groups at this size.
                    template = template.Replace("#{Cw1}", "55").Replace("#{Cw2}", "70").Replace("#{Cw3}", "52").Replace("#{Cw4}", "63").Replace("#{Cw5}", "40").Replace("#{Cw6}", "80");
                }
                else if (documentType == "PD")
                {
                    // PD adds to 59 + 60 + 60 + 60 = 239 of 240.
                    template = template.Replace("#{Cw1}", "59").Replace("#{Cw2}", "60").Replace("#{Cw3}", "60").Replace("#{Cw4}", "60");
                }
                else if (documentType == "JH" || documentType == "JT" || documentType == "JHFJ" || documentType == "JTFJ")
                {
                    // JH adds to 62 + 40 + 59 + 79 = 240, exactly the column width.
                    template = template.Replace("#{Cw1}", "62").Replace("#{Cw2}", "40").Replace("#{Cw3}", "59").Replace("#{Cw4}", "79");
                }
            }
            else
            {
                // Default size: width 272 with a half of 136.
                template = template.Replace("#{ColumnWidth}", "272").Replace("#{HalfColumnWidth}", "136");
                template = template.Replace("#{WmCodeWidth}", "150").Replace("#{HalfMargin}", "0 0 136 0");
                if (documentType == "XS" || documentType == "XT" || documentType == "XSFJ" || documentType == "XTFJ" || documentType == "GD" || documentType == "GDFJ")
                {
                    // Six widths for the XS, XT, GD groups at the default size.
                    template = template.Replace("#{Cw1}", "64").Replace("#{Cw2}", "77").Replace("#{Cw3}", "58").Replace("#{Cw4}", "73").Replace("#{Cw5}", "45").Replace("#{Cw6}", "90");
                }
                else if (documentType == "PD")
                {
                    // PD adds to 70 + 70 + 70 + 62 = 272.
                    template = template.Replace("#{Cw1}", "70").Replace("#{Cw2}", "70").Replace("#{Cw3}", "70").Replace("#{Cw4}", "62");
                }
                else if (documentType == "JH" || documentType == "JT" || documentType == "JHFJ" || documentType == "JTFJ")
                {
                    // JH adds to 70 + 45 + 67 + 90 = 272.
                    template = template.Replace("#{Cw1}", "70").Replace("#{Cw2}", "45").Replace("#{Cw3}", "67").Replace("#{Cw4}", "90");
                }
            }


            // Any marker not named above is returned untouched.
            return template;
        }

        /// <summary>
        /// 构建宽幅打印模板对应宽度和文本大小
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public static String MakeFlowDocumentWide(String documentType, String template)
        {
            // The defaults describe the full wide layout with a 743 width; print_wide_size '17'
            // switches every measure to the narrower 509 layout. The values are strings because
            // they go straight into XAML attributes, and the padding '25 5 25 5' reads left, top,
            // right, bottom.
            string colWidth = "743";
            string fontSize = "15";
            string padding = "25 5 25 5";
            string titleFontSize = "20";
            string headerFontSize = "12";
            // Header columns 232 + 200 leave the rest of the width to the third, Auto column that
            // holds the times.
            string headerColumn1Width = "232";
            string headerColumn2Width = "200";
            // Footer columns of 400 + 340 = 740 inside the 743 width.
            string bottomColumn1Width = "400";
            string bottomColumn2Width = "340";
            // Body column widths for the Sz and Js bodies, whose third column is Auto.
            string bodyColumn1Width = "150";
            string bodyColumn2Width = "260";
            // Auto lets the product name column size to its content on the full width.
            string productNameColumnWidth = "Auto";
            // ZC documents get 11 more in the second body column at both sizes: 260 becomes 271
            // and 150 becomes 161. The check is repeated inside the size branch because that
            // branch overwrites the default.
            if (documentType == "ZC")
            {
                bodyColumn2Width = "271";
            }
            // Only the exact value '17' selects the narrow layout; any other value keeps the
            // defaults.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                // The narrow layout shrinks every measure, including the outer padding from 25 to
                // 15.
                colWidth = "509";
                fontSize = "13";
                padding = "15 5 15 5";
                titleFontSize = "17";
                headerFontSize = "11";
                headerColumn1Width = "160";
                headerColumn2Width = "160";
                // Footer columns of 286 + 220 = 506 inside the 509 width.
                bottomColumn1Width = "286";
                bottomColumn2Width = "220";
                bodyColumn1Width = "80";
                bodyColumn2Width = "150";
                if (documentType == "ZC")
                {
                    bodyColumn2Width = "161";
                }
                // The product name column becomes a fixed 90 instead of Auto on the narrower size.
                productNameColumnWidth = "90";

            }

            // Marker names are case-sensitive. The body columns use lower-case
            // '#{bodyColumn1Width}', as the templates do, so a template written with
            // '#{BodyColumn1Width}' would not match. This must run after
            // MakeTenantInfoForSupplyBalanceWide, because the footer it inserts carries
            // #{HeaderFontSize} and #{BottomColumn1Width}.
            template = template.Replace("#{ColumnWidth}", colWidth).Replace("#{FontSize}", fontSize).Replace("#{Padding}", padding)
                .Replace("#{TitleFontSize}", titleFontSize).Replace("#{HeaderFontSize}", headerFontSize)
                .Replace("#{HeaderColumn1Width}", headerColumn1Width).Replace("#{HeaderColumn2Width}", headerColumn2Width)
                .Replace("#{BottomColumn1Width}", bottomColumn1Width).Replace("#{BottomColumn2Width}", bottomColumn2Width)
                .Replace("#{bodyColumn1Width}", bodyColumn1Width).Replace("#{bodyColumn2Width}", bodyColumn2Width)
                .Replace("#{ProductNameColumnWidth}", productNameColumnWidth);

            // Markers outside this list, such as #{LargeFontSize}, are left untouched.
            return template;
        }

        /// <summary>
        /// 构建宽幅打印模板对应宽度和文本大小,代嘱商品打印
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public static String MakeFlowDocumentWideWithDz(String documentType, String template)
        {
            // Same values as MakeFlowDocumentWide, except that the 17 size uses a body font of 11
            // instead of 13. Keeping the two layouts in step means editing both methods.
            string colWidth = "743";
            string fontSize = "15";
            string padding = "25 5 25 5";
            string titleFontSize = "20";
            string headerFontSize = "12";
            string headerColumn1Width = "232";
            string headerColumn2Width = "200";
            string bottomColumn1Width = "400";
            string bottomColumn2Width = "340";
            string bodyColumn1Width = "150";
            string bodyColumn2Width = "260";
            string productNameColumnWidth = "Auto";
            // ZC gets the same 11 extra width as in MakeFlowDocumentWide.
            if (documentType == "ZC")
            {
                bodyColumn2Width = "271";
            }
            // Only the exact value '17' selects the narrow layout.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                colWidth = "509";
                // The one value that differs from MakeFlowDocumentWide.
                fontSize = "11";
                padding = "15 5 15 5";
                titleFontSize = "17";
                headerFontSize = "11";
                headerColumn1Width = "160";
                headerColumn2Width = "160";
                bottomColumn1Width = "286";
                bottomColumn2Width = "220";
                bodyColumn1Width = "80";
                bodyColumn2Width = "150";
                // The ZC adjustment is repeated for the same reason as in MakeFlowDocumentWide.
                if (documentType == "ZC")
                {
                    bodyColumn2Width = "161";
                }
                // Fixed 90 for the product name column on the narrow size.
                productNameColumnWidth = "90";

            }

            // Same replacement chain and the same case-sensitive marker names as
            // MakeFlowDocumentWide.
            template = template.Replace("#{ColumnWidth}", colWidth).Replace("#{FontSize}", fontSize).Replace("#{Padding}", padding)
                .Replace("#{TitleFontSize}", titleFontSize).Replace("#{HeaderFontSize}", headerFontSize)
                .Replace("#{HeaderColumn1Width}", headerColumn1Width).Replace("#{HeaderColumn2Width}", headerColumn2Width)
                .Replace("#{BottomColumn1Width}", bottomColumn1Width).Replace("#{BottomColumn2Width}", bottomColumn2Width)
                .Replace("#{bodyColumn1Width}", bodyColumn1Width).Replace("#{bodyColumn2Width}", bodyColumn2Width)
                .Replace("#{ProductNameColumnWidth}", productNameColumnWidth);

            // The template is returned with all wide size markers resolved.
            return template;
        }

        /// <summary>
        /// 构建盘货对账单打印核算过的商品信息
        /// </summary>
        /// <param name="supplyBalanceProduct"></param>
        /// <returns></returns>
        public static String MakeHsProduct(supply.model.SupplyBalanceProduct supplyBalanceProduct)
        {
            // Builds multi-line text for one balance product, separated by LineBreak and with no
            // enclosing Paragraph: the name, the shelf quantity and the gap with the product's
            // unit, then sale figures by supply mode. Every average is guarded by a zero test,
            // since decimal division by zero throws DivideByZeroException. The C# literal "\\" is
            // one backslash, printed where no value exists.
            String productStr = "商品:" +
            XmlText(supplyBalanceProduct.ProductName) + "<LineBreak/>上架:" +
            supplyBalanceProduct.SupplyCountOrWeight +
            supplyBalanceProduct.Unit + " 销差:" +
            supplyBalanceProduct.Gap + supplyBalanceProduct.Unit;
            // Products supplied by package take this branch. IsSupplyByWeight is checked only when
            // the package flag is false or null, and a product with neither flag gets only the
            // first two lines.
            if (supplyBalanceProduct.IsSupplyByPackage.GetValueOrDefault())
            {
                // With no sale orders at all, fixed placeholders and an amount of 0.00 are printed
                // without reading any other sale field.
                if (supplyBalanceProduct.SaleOrderCount.GetValueOrDefault() == 0)
                {
                    productStr += "<LineBreak/>销售:\\" +
                   "<LineBreak/>金额:0.00<LineBreak/>均价:\\";
                }
                else
                {
                    // The package sales part is printed when at least one sale order was by
                    // package. For example, PackageSaleCount 5 and PackageSaleMoney 100 give
                    // '销售:5件', 金额 100 with two decimals, and 均价 100 / 5 = 20 per piece.
                    if (supplyBalanceProduct.PackageSaleOrderCount.GetValueOrDefault() != 0)
                    {
                        // A null package count is treated as 0.
                        decimal packageSaleCount = supplyBalanceProduct.PackageSaleCount.GetValueOrDefault();
                        // A zero count prints the backslash placeholder instead of '0件'.
                        if ((decimal)packageSaleCount == 0)
                        {
                            productStr += "<LineBreak/>销售:\\";
                        }
                        else
                        {
                            // Trailing zeros are dropped by the '0.####' format, so 5.5000 prints
                            // as 5.5.
                            productStr += "<LineBreak/>销售:" + common.utils.MathCalculateUtil.ToString((decimal)packageSaleCount, "0.####") + "件";
                        }
                        // The package money always prints, with two decimals, even when the count
                        // is zero.
                        productStr += "<LineBreak/>金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault(), 2);
                        // The average needs both count and money to be non-zero; zero money would
                        // print 0, and a zero count would throw.
                        if ((decimal)packageSaleCount == 0 || supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault() == 0)
                        {
                            productStr += "<LineBreak/>均价:\\";
                        }
                        else
                        {
                            // A per-piece average with two decimals, followed by '/件'.
                            productStr += "<LineBreak/>均价:" +
                            common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly((supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault() / (decimal)packageSaleCount), 2) + "/件";
                        }

                    }

                    // The remaining part is present when not every sale order was by package. Its
                    // count and money are the totals minus the package part; for example,
                    // SaleCount 10 and PackageSaleCount 6 leave 4 pieces.
                    if (supplyBalanceProduct.PackageSaleOrderCount.GetValueOrDefault() != supplyBalanceProduct.SaleOrderCount.GetValueOrDefault())
                    {
                        // Computed even when there were no package orders, in which case it equals
                        // SaleCount.
                        decimal otherPacakgeSaleCount = supplyBalanceProduct.SaleCount.GetValueOrDefault() - supplyBalanceProduct.PackageSaleCount.GetValueOrDefault();
                        // The backslash placeholder prints only when both the remaining count and
                        // SaleWeight are zero; otherwise pieces and weight are printed side by
                        // side, each only if non-zero.
                        if ((decimal)otherPacakgeSaleCount == 0 && supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0)
                        {
                            productStr += "<LineBreak/>销售:\\";
                        }
                        else
                        {
                            // The label is written once, and the piece and weight figures follow
                            // it with no separator.
                            productStr += "<LineBreak/>销售:";
                            // Pieces appear only for a non-zero remaining count.
                            if ((decimal)otherPacakgeSaleCount != 0)
                            {
                                // Formatted with '0.####' and the 件 unit.
                                productStr += common.utils.MathCalculateUtil.ToString((decimal)otherPacakgeSaleCount, "0.####") + "件";
                            }

                            // Weight appears only when SaleWeight is non-zero.
                            if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() != 0)
                            {
                                // Formatted with '0.####' and the tenant's weight unit.
                                productStr += common.utils.MathCalculateUtil.ToString(supplyBalanceProduct.SaleWeight.GetValueOrDefault(), "0.####") + tenant.model.TenantConfig.GetProductWeightUnit();
                            }
                        }



                        // Remaining money is SaleMoney - PackageSaleMoney; for example 300 - 100 =
                        // 200.
                        decimal otherPacakgeSaleMoney = supplyBalanceProduct.SaleMoney.GetValueOrDefault() - supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault();
                        // The remaining money always prints with two decimals.
                        productStr += "<LineBreak/>金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(otherPacakgeSaleMoney, 2);
                        // This average divides the remaining money by SaleWeight and is shown per
                        // weight unit, so it is skipped when either value is zero.
                        if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0 || otherPacakgeSaleMoney == 0)
                        {
                            productStr += "<LineBreak/>均价:\\";
                        }
                        else
                        {
                            // For example, 200 / 8 = 25 per weight unit.
                            productStr += "<LineBreak/>均价:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(otherPacakgeSaleMoney / supplyBalanceProduct.SaleWeight.GetValueOrDefault(), 2) + "/" + tenant.model.TenantConfig.GetProductWeightUnit();
                        }
                        // A second 均价 line follows with an overall per-piece figure, SaleMoney /
                        // SaleCount across all orders; for example 300 / 10 = 30 per piece.
                        if (supplyBalanceProduct.SaleCount.GetValueOrDefault() == 0 || supplyBalanceProduct.SaleMoney.GetValueOrDefault() == 0)
                        {
                            productStr += "<LineBreak/>均价:\\";
                        }
                        else
                        {
                            // The division runs only when both SaleCount and SaleMoney are
                            // non-zero.
                            productStr += "<LineBreak/>均价:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleMoney.GetValueOrDefault() / supplyBalanceProduct.SaleCount.GetValueOrDefault(), 2) + "/件";
                        }
                    }
                }
            }
            else if (supplyBalanceProduct.IsSupplyByWeight.GetValueOrDefault())
            {
                // For weight-supplied products the totals are used directly: the pieces and weight
                // sold, SaleMoney, and SaleMoney / SaleWeight per weight unit.
                if (supplyBalanceProduct.SaleCount.GetValueOrDefault() == 0 && supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0)
                {
                    // Both quantities are zero, so the backslash placeholder is printed.
                    productStr += "<LineBreak/>销售:\\";
                }
                else
                {
                    // Pieces and weight follow the label, each only if non-zero.
                    productStr += "<LineBreak/>销售:";
                    // A count of zero is left out rather than printed as '0件'.
                    if (supplyBalanceProduct.SaleCount.GetValueOrDefault() != 0)
                    {
                        // Formatted with '0.####'.
                        productStr += common.utils.MathCalculateUtil.ToString(supplyBalanceProduct.SaleCount.GetValueOrDefault(), "0.####") + "件";
                    }
                    // A weight of zero is left out.
                    if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() != 0)
                    {
                        // Formatted with '0.####' and the tenant's weight unit.
                        productStr += common.utils.MathCalculateUtil.ToString(supplyBalanceProduct.SaleWeight.GetValueOrDefault(), "0.####") + tenant.model.TenantConfig.GetProductWeightUnit();
                    }

                }
                // The sale money always prints with two decimals, even when it is zero.
                productStr += "<LineBreak/>金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleMoney.GetValueOrDefault(), 2) + "\r\n";
                // The average is skipped when either the weight or the money is zero.
                if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0 || supplyBalanceProduct.SaleMoney.GetValueOrDefault() == 0)
                {
                    // Backslash placeholder for the average.
                    productStr += "<LineBreak/>均价:\\";
                }
                else
                {
                    // For example, 180 / 12 = 15 per weight unit.
                    productStr += "<LineBreak/>均价:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleMoney.GetValueOrDefault() / supplyBalanceProduct.SaleWeight.GetValueOrDefault(), 2) + "/" + tenant.model.TenantConfig.GetProductWeightUnit();
                }
            }
            // A product flagged neither by package nor by weight returns only the name, shelf and
            // gap lines.
            return productStr;
        }

        /// <summary>
        /// 打印小熔断小票模板的构建盘货对账单打印核算过的商品信息
        /// </summary>
        /// <param name="supplyBalanceProduct"></param>
        /// <returns></returns>
        public static String MakeXjProduct(supply.model.SupplyBalanceProduct supplyBalanceProduct)
        {
            // Same structure and zero guards as MakeHsProduct, but each amount is split into two
            // lines: 销售金额 from PrimeMoney (or PackagePrimeMoney) and 货款金额 from SaleMoney (or
            // PackageSaleMoney). The averages still divide the SaleMoney figures, not PrimeMoney.
            String productStr = "商品:" +
            XmlText(supplyBalanceProduct.ProductName) + "<LineBreak/>上架:" +
            supplyBalanceProduct.SupplyCountOrWeight +
            supplyBalanceProduct.Unit + " 销差:" +
            supplyBalanceProduct.Gap + supplyBalanceProduct.Unit;
            // Package-supplied products; weight is checked only when this flag is false or null.
            if (supplyBalanceProduct.IsSupplyByPackage.GetValueOrDefault())
            {
                // With no sale orders, both amount lines print 0.00 and both placeholders show the
                // backslash.
                if (supplyBalanceProduct.SaleOrderCount.GetValueOrDefault() == 0)
                {
                    productStr += "<LineBreak/>销售:\\" +
                   "<LineBreak/>销售金额:0.00<LineBreak/>货款金额:0.00<LineBreak/>均价:\\";
                }
                else
                {
                    // The package part is printed when at least one sale order was by package.
                    if (supplyBalanceProduct.PackageSaleOrderCount.GetValueOrDefault() != 0)
                    {
                        // A null package count is treated as 0.
                        decimal packageSaleCount = supplyBalanceProduct.PackageSaleCount.GetValueOrDefault();
                        // A zero count prints the backslash placeholder.
                        if ((decimal)packageSaleCount == 0)
                        {
                            productStr += "<LineBreak/>销售:\\";
                        }
                        else
                        {
                            // Formatted with '0.####' and the 件 unit.
                            productStr += "<LineBreak/>销售:" + common.utils.MathCalculateUtil.ToString((decimal)packageSaleCount, "0.####") + "件";
                        }
                        // The package part uses PackagePrimeMoney for the 销售金额 line, and
                        // PackageSaleMoney for the 货款金额 line and the average.
                        productStr += "<LineBreak/>销售金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.PackagePrimeMoney.GetValueOrDefault(), 2);
                        // PackageSaleMoney with two decimals.
                        productStr += "<LineBreak/>货款金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault(), 2);
                        // The same zero guard as MakeHsProduct: a per-piece average of
                        // PackageSaleMoney only.
                        if ((decimal)packageSaleCount == 0 || supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault() == 0)
                        {
                            productStr += "<LineBreak/>均价:\\";
                        }
                        else
                        {
                            // For example, 100 / 5 = 20 per piece.
                            productStr += "<LineBreak/>均价:" +
                            common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly((supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault() / (decimal)packageSaleCount), 2) + "/件";
                        }

                    }

                    // The remaining part applies when some sale orders were not by package.
                    if (supplyBalanceProduct.PackageSaleOrderCount.GetValueOrDefault() != supplyBalanceProduct.SaleOrderCount.GetValueOrDefault())
                    {
                        // Remaining pieces are SaleCount - PackageSaleCount.
                        decimal otherPacakgeSaleCount = supplyBalanceProduct.SaleCount.GetValueOrDefault() - supplyBalanceProduct.PackageSaleCount.GetValueOrDefault();
                        // The placeholder prints only when both the remaining count and the weight
                        // are zero.
                        if ((decimal)otherPacakgeSaleCount == 0 && supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0)
                        {
                            productStr += "<LineBreak/>销售:\\";
                        }
                        else
                        {
                            // The label is followed by pieces and then weight, each only if
                            // non-zero.
                            productStr += "<LineBreak/>销售:";
                            // Pieces appear only for a non-zero remaining count.
                            if ((decimal)otherPacakgeSaleCount != 0)
                            {
                                // Formatted with '0.####' and the 件 unit.
                                productStr += common.utils.MathCalculateUtil.ToString((decimal)otherPacakgeSaleCount, "0.####") + "件";
                            }

                            // Weight appears only when it is non-zero.
                            if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() != 0)
                            {
                                // Formatted with '0.####' and the tenant's weight unit.
                                productStr += common.utils.MathCalculateUtil.ToString(supplyBalanceProduct.SaleWeight.GetValueOrDefault(), "0.####") + tenant.model.TenantConfig.GetProductWeightUnit();
                            }
                        }

                        // Remaining prime money is PrimeMoney - PackagePrimeMoney; for example 500
                        // - 200 = 300.
                        decimal otherPrimeMoney = supplyBalanceProduct.PrimeMoney.GetValueOrDefault() - supplyBalanceProduct.PackagePrimeMoney.GetValueOrDefault();
                        // Printed with two decimals, even when zero.
                        productStr += "<LineBreak/>销售金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(otherPrimeMoney, 2);

                        // Remaining money is SaleMoney - PackageSaleMoney, as in MakeHsProduct.
                        decimal otherPacakgeSaleMoney = supplyBalanceProduct.SaleMoney.GetValueOrDefault() - supplyBalanceProduct.PackageSaleMoney.GetValueOrDefault();
                        // The payment amount for the non-package part, with two decimals.
                        productStr += "<LineBreak/>货款金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(otherPacakgeSaleMoney, 2);

                        // A per-weight average of the remaining SaleMoney difference, guarded
                        // against a zero weight or zero money.
                        if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0 || otherPacakgeSaleMoney == 0)
                        {
                            productStr += "<LineBreak/>均价:\\";
                        }
                        else
                        {
                            // For example, 200 / 8 = 25 per weight unit.
                            productStr += "<LineBreak/>均价:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(otherPacakgeSaleMoney / supplyBalanceProduct.SaleWeight.GetValueOrDefault(), 2) + "/" + tenant.model.TenantConfig.GetProductWeightUnit();
                        }
                        // An overall per-piece average over all sales, the same as in
                        // MakeHsProduct.
                        if (supplyBalanceProduct.SaleCount.GetValueOrDefault() == 0 || supplyBalanceProduct.SaleMoney.GetValueOrDefault() == 0)
                        {
                            productStr += "<LineBreak/>均价:\\";
                        }
                        else
                        {
                            // SaleMoney / SaleCount with two decimals.
                            productStr += "<LineBreak/>均价:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleMoney.GetValueOrDefault() / supplyBalanceProduct.SaleCount.GetValueOrDefault(), 2) + "/件";
                        }
                    }
                }
            }
            else if (supplyBalanceProduct.IsSupplyByWeight.GetValueOrDefault())
            {
                // For weight-supplied products the totals are used directly.
                if (supplyBalanceProduct.SaleCount.GetValueOrDefault() == 0 && supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0)
                {
                    // Both quantities are zero, so the backslash placeholder is printed.
                    productStr += "<LineBreak/>销售:\\";
                }
                else
                {
                    // Pieces and weight follow the label, each only if non-zero.
                    productStr += "<LineBreak/>销售:";
                    // A count of zero is left out.
                    if (supplyBalanceProduct.SaleCount.GetValueOrDefault() != 0)
                    {
                        // Formatted with '0.####'.
                        productStr += common.utils.MathCalculateUtil.ToString(supplyBalanceProduct.SaleCount.GetValueOrDefault(), "0.####") + "件";
                    }
                    // A weight of zero is left out.
                    if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() != 0)
                    {
                        // Formatted with '0.####' and the tenant's weight unit.
                        productStr += common.utils.MathCalculateUtil.ToString(supplyBalanceProduct.SaleWeight.GetValueOrDefault(), "0.####") + tenant.model.TenantConfig.GetProductWeightUnit();
                    }

                }
                // Weight-supplied products print the PrimeMoney total as 销售金额, with two decimals.
                productStr += "<LineBreak/>销售金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.PrimeMoney.GetValueOrDefault(), 2) + "\r\n";
                // SaleMoney is printed as 货款金额 and is also the basis of the average below.
                productStr += "<LineBreak/>货款金额:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleMoney.GetValueOrDefault(), 2) + "\r\n";
                // The average is skipped when either the weight or SaleMoney is zero.
                if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0 || supplyBalanceProduct.SaleMoney.GetValueOrDefault() == 0)
                {
                    // Backslash placeholder for the average.
                    productStr += "<LineBreak/>均价:\\";
                }
                else
                {
                    // For example, 180 / 12 = 15 per weight unit.
                    productStr += "<LineBreak/>均价:" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleMoney.GetValueOrDefault() / supplyBalanceProduct.SaleWeight.GetValueOrDefault(), 2) + "/" + tenant.model.TenantConfig.GetProductWeightUnit();
                }
            }
            // A product with neither supply flag returns only the name, shelf and gap lines.
            return productStr;
        }
    }
}
