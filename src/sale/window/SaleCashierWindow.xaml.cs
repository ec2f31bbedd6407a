using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.customize;
using NordeTec.pending.service;
using NordeTec.print.model;
using NordeTec.print.utils;
using NordeTec.sale.model;
using NordeTec.vip.model;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 收银：应收、整单抹零、支付方式、收款找零、打印，确认后提交销售单
    /// </summary>
    public partial class SaleCashierWindow : Window
    {
        private static readonly SolidColorBrush SelectedBorderBrush = new SolidColorBrush(Color.FromRgb(253, 88, 96));
        private static readonly SolidColorBrush SelectedBackground = new SolidColorBrush(Color.FromRgb(255, 237, 238));
        private static readonly SolidColorBrush UnSelectedBorderBrush = new SolidColorBrush(Color.FromRgb(192, 192, 192));
        private static readonly SolidColorBrush UnSelectedBackground = new SolidColorBrush(Color.FromRgb(254, 254, 254));

        private readonly Sale _sale;
        private readonly Vip _vip;
        private readonly bool _fromPendingSale;
        private readonly SaleCashierModel _saleCashierModel;
        private ByButton _selectPayModeButton;

        // 操作锁，防止重复提交
        private volatile bool _isOnSubmit = false;

        /// <param name="owner">首页</param>
        /// <param name="sale">待收银的销售单 (购物车或挂单)</param>
        /// <param name="vip">客户，散客为 null</param>
        /// <param name="fromPendingSale">来自挂单：收银后删除该挂单</param>
        public SaleCashierWindow(Window owner, Sale sale, Vip vip, bool fromPendingSale)
        {
            InitializeComponent();
            Owner = owner;

            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 28;
            Height = fontSize * 36;

            _sale = sale;
            _vip = vip;
            _fromPendingSale = fromPendingSale;
            MainPanel.DataContext = _saleCashierModel = new SaleCashierModel(sale, vip);
            TitleTextBlock.Text = _saleCashierModel.IsBackSale ? "退货" : "收银";
            VipTextBlock.Text = vip == null
                ? "客户：临时客户"
                : "客户：" + vip.VipName + "    余额：" + MathCalculateUtil.RoundAsStringWithDecimalExactly(vip.AccountBalance.GetValueOrDefault(), 2);
            // 充值卡和赊账只用于客户
            PayModeYe.IsEnabled = vip != null;
            PayModeSz.IsEnabled = vip != null;
            MlModeComboBox.ItemsSource = new List<MlModeEnum> { MlModeEnum.BML, MlModeEnum.MF, MlModeEnum.MJF, MlModeEnum.MYJF };
            MlModeComboBox.SelectedIndex = 0;
            _selectPayModeButton = PayModeXj;
            _selectPayModeButton.BorderBrush = SelectedBorderBrush;
            _selectPayModeButton.Background = SelectedBackground;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            PrintCheckBox.IsChecked = PrintConfig.IsPrintFunc("print_xs");
            PrintCheckBox.Checked += PrintCheckBox_OnChecked;
            PrintCheckBox.Unchecked += PrintCheckBox_OnUnchecked;
            ReceivedMoneyTextBox.Focus();
        }

        private void PrintCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            PrintConfig.Set("print_xs", "1");
        }

        private void PrintCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            PrintConfig.Set("print_xs", "0");
        }

        /// <summary>
        /// 整单抹零 (需抹零权限)
        /// </summary>
        private void MlModeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var mlMode = (MlModeEnum)MlModeComboBox.SelectedItem;
            if (mlMode != MlModeEnum.BML && !PermissionEnum.Check(PermissionEnum.SaleMl, this))
            {
                MlModeComboBox.SelectedIndex = 0;
                return;
            }
            _saleCashierModel.MlMode = mlMode.Name;
        }

        /// <summary>
        /// 支付方式切换：只有现金填写收款
        /// </summary>
        private void PayMode_Button_Click(object sender, RoutedEventArgs e)
        {
            var radio = (ByButton)sender;
            if (_selectPayModeButton == radio)
            {
                return;
            }

            radio.BorderBrush = SelectedBorderBrush;
            radio.Background = SelectedBackground;
            _selectPayModeButton.BorderBrush = UnSelectedBorderBrush;
            _selectPayModeButton.Background = UnSelectedBackground;
            _selectPayModeButton = radio;
            _saleCashierModel.PayMode = radio.Uid;
            ReceivedMoneyTextBox.IsEnabled = radio.Uid == PayModeEnum.XJ.Code;
            _saleCashierModel.ReceivedMoneyAsString = "";
        }

        /// <summary>
        /// 确定：提交销售单，打印，清空购物车或删除挂单
        /// </summary>
        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            if (_isOnSubmit) return;
            if (_saleCashierModel.ReceivedMoney < _saleCashierModel.RealMoney)
            {
                new MessageWindow("收款金额不足！", false, false, this, MessageType.Info).ShowDialog(false, true);
                ReceivedMoneyTextBox.Focus();
                return;
            }

            _isOnSubmit = true;
            try
            {
                var postSale = _saleCashierModel.MakePostSale();
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Post<Sale>("/tenant/sales", postSale));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }

                // 充值卡、赊账改变了客户余额
                var accountBalance = new decimal(0);
                if (_vip != null && result.Others != null && result.Others.ContainsKey("accountBalance"))
                {
                    accountBalance = Convert.ToDecimal(result.Others["accountBalance"]);
                    _vip.AccountBalance = accountBalance;
                    try
                    {
                        SqliteHelper.Instance.Update(new Vip { Id = _vip.Id, AccountBalance = accountBalance });
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }
                }

                if (_fromPendingSale)
                {
                    PendingSaleService.DeleteById(_sale.Id);
                    SaleWindow.Current?.RetrievePendingOrders();
                }
                else
                {
                    SaleWindow.Current?.ClearCart();
                }

                if (PrintCheckBox.IsChecked == true && PrintUtils.CanPrint(this))
                {
                    PrintUtils.PrintSale(result.Data, accountBalance);
                }

                new MessageWindow(_saleCashierModel.IsBackSale ? "退货成功！" : "收银成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                Close();
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 拖动窗体
        /// </summary>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                Confirm_Click(null, null);
            }
            else if (Keyboard.IsKeyDown(Key.Escape))
            {
                Close();
            }
        }
    }
}
