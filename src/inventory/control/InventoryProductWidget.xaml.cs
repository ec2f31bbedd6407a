/*
 * A control that carries an InventoryProduct through a dependency property. It turns its inner
 * button's click into its own bubbling Click routed event, so parents can subscribe per widget.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NordeTec.common.utils;
using NordeTec.inventory.model;

namespace NordeTec.inventory.control
{
    /// <summary>
    ///     InventoryProductWidget.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryProductWidget
    {
        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof (InventoryProduct), typeof (InventoryProductWidget),
                new PropertyMetadata(null, OnProductChanged));

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (InventoryProductWidget));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        private readonly SolidColorBrush _gray = new SolidColorBrush(Color.FromRgb(241, 241, 241)); //f1f1f1

        public InventoryProductWidget()
        {
            InitializeComponent();
        }

        public InventoryProduct Product
        {
            get { return (InventoryProduct) GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        private static void OnProductChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
        }

        private void Button_OnClick(object sender, RoutedEventArgs e)
        {
            // Re-raises the click with this widget as source, then marks the button's event
            // handled so only the widget-level Click bubbles further.
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            e.Handled = true;
        }
    }
}
