/*
 * Pops up the oldest locally stored notice order that is waiting for confirmation, together with
 * its detail rows. Render counts the waiting orders and hides the window when there are none.
 * Otherwise it shows the window and loads the oldest order, unless that order is already
 * displayed, into the bound wrapper and product collection. Accepting or rejecting deletes the
 * local order, sends the new state in the background and renders again, so the next waiting order
 * appears. DoShow and DoHide do nothing until this class's Show has created the shade window.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.main.window;
using NordeTec.noticeorder.model;
using NordeTec.noticeorder.service;
using NordeTec.print.utils;

namespace NordeTec.noticeorder.window
{
    public partial class NoticeOrderWindow
    {
        /// <summary>
        /// The order currently on screen, null before the first load and after DoClose. Render
        /// compares its Id to skip reloading the same order.
        /// </summary>
        private NoticeOrder _noticeOrder;
        private readonly NoticeOrderWrapper _noticeOrderWrapper = new NoticeOrderWrapper();
        private readonly ObservableCollection<NoticeOrderDetail> _observableCollection = new ObservableCollection<NoticeOrderDetail>();
        private ShadeWindow _shadeWindow;


        public NoticeOrderWindow(Window owner)
        {
            InitializeComponent();
            this.Owner = owner;

            // The size scales with the BasicFontSize resource: with 14 the window is 364 × 518. On
            // a 1920 × 1080 screen that gives Left = (1497.6 − 364) / 2 = 566.8 and Top = 281,
            // which centres the window within the left 78% of the screen.
            double resourceValue = (double)Application.Current.Resources["BasicFontSize"];
            this.Width = resourceValue * 26;
            this.Height = resourceValue * 37;
            this.Left = (SystemParameters.PrimaryScreenWidth * 0.78 - this.Width) / 2;
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;

            this.MainPanel.DataContext = _noticeOrderWrapper;
            this.ProductListBox.ItemsSource = _observableCollection;

            // Called before Show, so the shade window does not exist yet and DoShow and DoHide
            // have no effect. Only the data is loaded at this point.
            this.Render();
        }

        private void Render()
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so Render can be
            // reached from other threads through UpdateOrderCount.
            this.Dispatcher.Invoke(() =>
            {
                _noticeOrderWrapper.OrderCount = NoticeOrderService.SelectCountByState((byte)NoticeOrderSateEnum.WAIT_COMFORM);
                if (_noticeOrderWrapper.OrderCount == 0)
                {
                    this.DoHide();
                    return;
                }
                this.DoShow();
                var noticeOrderId = NoticeOrderService.SelectFirstOrderIdByState((byte)NoticeOrderSateEnum.WAIT_COMFORM);
                // 如果显示的单据未发生变更，复用它
                if (_noticeOrder != null && noticeOrderId == _noticeOrder.Id)
                {
                    return;
                }
                // The list is cleared only when a different order is about to be loaded.
                _observableCollection.Clear();
                _noticeOrder = NoticeOrderService.SelectNoticeOrderWithDetailsById(noticeOrderId);
                // 计数之后该单已被推送删除：先隐藏，删除后的推送会再次刷新
                if (_noticeOrder == null)
                {
                    this.DoHide();
                    return;
                }
                this.SetNoticeOrderValue(_noticeOrder);
                foreach (var noticeOrderDetail in _noticeOrder.ProductList)
                {
                    _observableCollection.Add(noticeOrderDetail);
                }
            });
        }

        private void SetNoticeOrderValue(NoticeOrder noticeOrder)
        {
            // An order without a creation time shows the default DateTime, "0001-01-01 00:00:00".
            _noticeOrderWrapper.CreatedTimeAsString = noticeOrder.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            _noticeOrderWrapper.Address = noticeOrder.Address;
            // A blank VipCode, or this exact literal, gets nickname text instead of member name
            // and phone. AliasName is preferred and NickName is used when the alias is blank, with
            // an extra prefix for the WM device.
            if (string.IsNullOrWhiteSpace(noticeOrder.VipCode) || noticeOrder.VipCode == "0000")
            {
                if (noticeOrder.Device == DeviceEnum.WM.getCode())
                {
                    _noticeOrderWrapper.VipInfo = "微信下单 昵称:" + (string.IsNullOrWhiteSpace(noticeOrder.AliasName) ? noticeOrder.NickName : noticeOrder.AliasName);
                }
                else
                {
                    _noticeOrderWrapper.VipInfo = "昵称:" + (string.IsNullOrWhiteSpace(noticeOrder.AliasName) ? noticeOrder.NickName : noticeOrder.AliasName);
                }
            }
            else
            {
                _noticeOrderWrapper.VipInfo = noticeOrder.VipName + " 手机:" + noticeOrder.VipMobilePhone;
            }

            if (!string.IsNullOrWhiteSpace(noticeOrder.Description))
            {
                // Each "| |" sequence in the description becomes a single space.
                _noticeOrderWrapper.Description = noticeOrder.Description.Replace("| |", " ");
            }
            else
            {
                _noticeOrderWrapper.Description = "";
            }
            _noticeOrderWrapper.OrderCode = noticeOrder.OrderCode;
        }

        public void UpdateOrderCount()
        {
            this.Render();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Reject_Click(object sender, RoutedEventArgs e)
        {
            // The local row is deleted inside ChangeOrderStatus, so the following Render moves on
            // to the next waiting order.
            this.ChangeOrderStatus((byte)OrderStatusEnum.REJECT);
            this.Render();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeOrderStatus((byte)OrderStatusEnum.YES);
            this.Render();
        }

        private void ChangeOrderStatus(byte status)
        {
            // Needs _noticeOrder to be set, because its Id is read here. Only the id and the new
            // state are sent.
            var noticeOrder = new NoticeOrder
            {
                Id = _noticeOrder.Id,
                State = status,
            };
            NoticeOrderService.DeleteById(_noticeOrder.Id);
            // The PATCH runs on the thread pool and nothing waits for it, so the local delete
            // above stands whatever the request returns.
            Task.Run(() =>
            {
                ByHttpClient.SendWithoutResponse("/tenant/notice-orders", noticeOrder, "PATCH");
            });
        }

        public void DoClose()
        {
            // After Show, Owner is the shade window, so closing it here removes the shade as well.
            this.Visibility = Visibility.Collapsed;
            _noticeOrder = null;
            _observableCollection.Clear();
            this.Close();
            Owner.Close();
        }

        public void DoShow()
        {
            if (_shadeWindow != null)
            {
                _shadeWindow.Visibility = Visibility.Visible;
                this.Visibility = Visibility.Visible;
            }
        }

        public void DoHide()
        {
            // Both windows change together, and only after Show has created the shade.
            if (_shadeWindow != null)
            {
                _shadeWindow.Visibility = Visibility.Hidden;
                this.Visibility = Visibility.Hidden;
                if (this.IsActive)
                {
                    // After Show, Owner.Owner is the window originally passed in, so focus returns
                    // there when this popup had it.
                    Owner.Owner.Activate();
                }
            }
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a NoticeOrderWindow reference. It
        /// puts the shade between the original owner and this window: the shade is owned by the
        /// original owner, and this window is owned by the shade.
        /// </summary>
        public new void Show()
        {
            this._shadeWindow = new ShadeWindow
            {
                Owner = this.Owner
            };
            this._shadeWindow.Show();
            this.Owner = this._shadeWindow;
            base.Show();
        }


        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            // 判断是否可打印
            if (!PrintUtils.CanPrint(this))
            {
                return;
            }

            // Prints whichever order is currently on screen.
            PrintUtils.PrintOrder(_noticeOrder, true);
        }
    }
}
