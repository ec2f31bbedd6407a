/*
 * Shows one sale's header by making the Sale the data context of SummaryGrid, and re-raises its
 * four button clicks as public events for the host to handle. Assigning Sale is the single refresh
 * path: the constructor and ShowHideButtons both go through the setter, so grid visibility, the
 * document type text and the button panel are all applied in one place.
 */
using System.Windows;
using System.Windows.Controls;
using NordeTec.common.byenum;
using NordeTec.sale.model;

namespace NordeTec.sale.control
{
    /// <summary>
    /// 销售单据的表头：单号、客户、时间、金额、支付方式、备注，以及作废、打印、修改、货主抹零按钮
    /// </summary>
    public partial class SaleSummaryControl : UserControl
    {
        private Sale _sale;
        private bool _showButtons = true;

        public event RoutedEventHandler ZfClick;
        public event RoutedEventHandler PrintClick;
        public event RoutedEventHandler XgClick;
        public event RoutedEventHandler YhClick;

        public SaleSummaryControl()
        {
            InitializeComponent();
            // Runs the setter with null so the grid starts hidden before any sale is assigned.
            Sale = null;
        }

        /// <summary>
        /// 显示的单据：为空时不显示内容和按钮
        /// </summary>
        public Sale Sale
        {
            get { return _sale; }
            set
            {
                _sale = value;
                // 先清空再设置，同一单据修改后 (如货主抹零) 也重新显示
                SummaryGrid.DataContext = null;
                SummaryGrid.DataContext = value;
                // Hidden rather than Collapsed keeps the header's space in the layout when no sale
                // is shown.
                SummaryGrid.Visibility = value == null ? Visibility.Hidden : Visibility.Visible;
                if (value == null) return;
                var documentType = DocumentTypeEnum.FromCode(value.DocumentType);
                // Falls back to the raw code when FromCode finds no match.
                DocumentTypeRun.Text = documentType == null ? value.DocumentType : documentType.Name;
                ButtonsPanel.Visibility = _showButtons ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 修改单据时隐藏按钮，结束后显示
        /// </summary>
        public void ShowHideButtons(bool show)
        {
            // Reassigning the current sale re-runs the setter, which is where ButtonsPanel
            // visibility is applied; with no sale loaded the flag is only stored until the next
            // assignment.
            _showButtons = show;
            Sale = _sale;
        }

        private void ZfButton_Click(object sender, RoutedEventArgs e)
        {
            // Re-raises with the control as sender and the original event args; nothing happens
            // when no handler is attached.
            ZfClick?.Invoke(this, e);
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintClick?.Invoke(this, e);
        }

        private void XgButton_Click(object sender, RoutedEventArgs e)
        {
            XgClick?.Invoke(this, e);
        }

        private void YhButton_Click(object sender, RoutedEventArgs e)
        {
            YhClick?.Invoke(this, e);
        }
    }
}
