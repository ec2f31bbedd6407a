/*
 * Shows one pending sale through the PendingSale dependency property and turns clicks on its
 * action buttons into four routed events of its own, which bubble up to the hosting window. Each
 * private click handler raises its matching event with this control as the source and marks the
 * original click handled, so ancestors see only the control-level event. ShowHideButtons collapses
 * the whole button panel at once.
 */
using System.Windows;
using NordeTec.pending.model;

namespace NordeTec.pending.control
{
    /// <summary>
    ///     PendingSaleOrderSummaryControl.xaml 的交互逻辑：挂单汇总及操作按钮
    /// </summary>
    public partial class PendingSaleOrderSummaryControl
    {
        /// <summary>
        /// Registered with no metadata, so there is no default value and no change callback, and
        /// the display updates only through bindings. Setting the same reference again raises no
        /// change notification, which is why a refresh has to go through null first.
        /// </summary>
        public static readonly DependencyProperty PendingSaleProperty =
            DependencyProperty.Register("PendingSale", typeof (PendingSale), typeof (PendingSaleOrderSummaryControl));

        /// <summary>
        /// Because the event bubbles, any ancestor can attach a handler for it by name without
        /// holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent CashierClickEvent = EventManager.RegisterRoutedEvent(
            "CashierClick", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (PendingSaleOrderSummaryControl));

        public static readonly RoutedEvent ZfClickEvent = EventManager.RegisterRoutedEvent(
            "ZfClick", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (PendingSaleOrderSummaryControl));

        public static readonly RoutedEvent XgClickEvent = EventManager.RegisterRoutedEvent(
            "XgClick", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (PendingSaleOrderSummaryControl));

        public static readonly RoutedEvent PrintClickEvent = EventManager.RegisterRoutedEvent(
            "PrintClick", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (PendingSaleOrderSummaryControl));

        /// <summary>
        /// 收银
        /// </summary>
        public event RoutedEventHandler CashierClick
        {
            // The accessors go through AddHandler and RemoveHandler, so subscribers are kept in
            // the element's routed-event handler store rather than in a delegate field.
            add { AddHandler(CashierClickEvent, value); }
            remove { RemoveHandler(CashierClickEvent, value); }
        }

        /// <summary>
        /// 作废
        /// </summary>
        public event RoutedEventHandler ZfClick
        {
            add { AddHandler(ZfClickEvent, value); }
            remove { RemoveHandler(ZfClickEvent, value); }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public event RoutedEventHandler XgClick
        {
            add { AddHandler(XgClickEvent, value); }
            remove { RemoveHandler(XgClickEvent, value); }
        }

        /// <summary>
        /// 打印
        /// </summary>
        public event RoutedEventHandler PrintClick
        {
            add { AddHandler(PrintClickEvent, value); }
            remove { RemoveHandler(PrintClickEvent, value); }
        }

        public PendingSaleOrderSummaryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示的挂单 (先设 null 再设回同一单据即刷新显示)
        /// </summary>
        public PendingSale PendingSale
        {
            get { return (PendingSale) GetValue(PendingSaleProperty); }
            set { SetValue(PendingSaleProperty, value); }
        }

        /// <summary>
        /// 显示或隐藏操作按钮 (修改时隐藏)
        /// </summary>
        public void ShowHideButtons(bool show)
        {
            // Collapsed rather than Hidden, so the panel also gives up its layout space.
            ButtonPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Cashier_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CashierClickEvent, this));
            // Marking the inner click handled stops it from bubbling further, so ancestors receive
            // only CashierClick; the other three handlers follow the same pattern.
            e.Handled = true;
        }

        private void Zf_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ZfClickEvent, this));
            e.Handled = true;
        }

        private void Xg_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(XgClickEvent, this));
            e.Handled = true;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(PrintClickEvent, this));
            e.Handled = true;
        }
    }
}
