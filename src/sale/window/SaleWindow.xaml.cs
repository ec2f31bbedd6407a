/*
 * Drives the main sales screen: a product cart held in SaleWindowModel and bound to SalePanel,
 * plus buttons that open the other feature windows. The static Current points at the live instance
 * so other windows can call ClearCart, RetrievePendingOrders, Reuse and
 * UpdateAndReloadAfterSupplyBatchChanged. Product tiles and cart rows open SaleProductWindow,
 * which writes back through the model's Put. Cashier_Click turns the cart into a Sale for
 * SaleCashierWindow, which empties the cart through Current once it succeeds. Supplier, product
 * and customer lists are read from local services and reloaded after sync completes or when MQTT
 * pushes arrive; those handlers use Dispatcher.Invoke to reach the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.confirm.window;
using NordeTec.employee.service;
using NordeTec.login.window;
using NordeTec.pending.service;
using NordeTec.product.model;
using NordeTec.product.service;
using NordeTec.sale.model;
using NordeTec.supply.model;
using NordeTec.supply.service;
using NordeTec.sync.service;
using NordeTec.system.model;
using NordeTec.tenant.model;
using NordeTec.vip.model;
using NordeTec.vip.service;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 主窗口：员工登录后打开
    /// </summary>
    public partial class SaleWindow : Window
    {
        /// <summary>
        /// Set in the constructor and cleared on close only if it still refers to this instance, so
        /// an older window that closes late cannot null out a newer one.
        /// </summary>
        public static SaleWindow Current;

        public SaleWindow()
        {
            InitializeComponent();
            Current = this;
            Closed += (s, e) =>
            {
                if (Current == this) Current = null;
            };
            TenantNameTextBlock.Text = TenantInfoCache.TenantInfo?.TenantName;
            // ResetEmployeeInfo goes through Dispatcher.Invoke, so other windows can call it from
            // any thread.
            ResetEmployeeInfo();
            // The notice-order popup is created only once this window has loaded.
            Loaded += NoticeOrderWindow_OnLoaded;
        }

        /// <summary>
        /// 显示当前营业员
        /// </summary>
        public void ResetEmployeeInfo()
        {
            Dispatcher.Invoke(() =>
            {
                var employee = TenantInfoCache.Employee;
                // For example, this shows "营业员:" followed by the name and the code in parentheses,
                // or stays blank when no employee is cached.
                EmployeeTextBlock.Text = employee == null ? "" : "营业员:" + employee.EmployeeName + "(" + employee.EmployeeCode + ")";
            });
        }

        /// <summary>
        /// 账户已清空：清除缓存和本地数据，回到租户登录
        /// </summary>
        public void ClearDataAndRestart()
        {
            Dispatcher.Invoke(() =>
            {
                // The login window is shown before this one closes, and it then owns the message
                // dialog.
                ClearUtils.StopAll();
                var loginWindow = new LoginWindow();
                loginWindow.Show();
                Close();
                new MessageWindow("账户已清空  请重新登录！", false, false, loginWindow).ShowDialog(true, true);
            });
        }

        /// <summary>
        /// 退出登录并关闭 (登录窗口已由调用方打开)
        /// </summary>
        public void DoLogoutAndClose()
        {
            Dispatcher.Invoke(() =>
            {
                // Periodic sync stops and the token is dropped before the window closes.
                SyncService.CloseInterval();
                ByHttpClient.RemoveToken();
                Close();
            });
        }

        #region 收银区

        private readonly SaleWindowModel _saleWindowModel = new SaleWindowModel();

        /// <summary>
        /// 收银区加载：货主、客户、挂单数，并订阅同步和推送
        /// </summary>
        private void SalePanel_OnLoaded(object sender, RoutedEventArgs e)
        {
            // A non-null DataContext means setup already ran, so a later Loaded event does not
            // subscribe the handlers twice.
            if (SalePanel.DataContext != null) return;
            SalePanel.DataContext = _saleWindowModel;
            ReloadSuppliers();
            ReloadVips();
            RetrievePendingOrders();
            SyncService.SyncComplete += SyncCompleted;
            ByMqttClient.MessageDealer += MqttMsgReceived;
            // The sync and push handlers are removed when the window closes.
            Closed += (s, args) =>
            {
                SyncService.SyncComplete -= SyncCompleted;
                ByMqttClient.MessageDealer -= MqttMsgReceived;
            };
        }

        /// <summary>
        /// 刷新首页显示的挂单数
        /// </summary>
        public void RetrievePendingOrders()
        {
            // The count comes from the local pending-sale store.
            PendingCountTextBlock.Text = "挂单：" + PendingSaleService.SelectOutstandingPendingSalesCount() + " 笔";
        }

        /// <summary>
        /// 批次核算或下架后 (在后台线程调用)：去掉购物车中已不存在的商品，刷新该货主的商品
        /// </summary>
        public void UpdateAndReloadAfterSupplyBatchChanged(string supplierId)
        {
            Dispatcher.Invoke(() =>
            {
                // Only cart rows of this supplier are checked. For example, if the cart holds
                // products A and B and SelectByIds returns only A, then B is removed.
                var cartProducts = _saleWindowModel.CartProducts.Where(c => c.Product.SupplierId == supplierId).ToList();
                if (cartProducts.Count > 0)
                {
                    // A null result counts as empty, which removes every cart row of that
                    // supplier.
                    var existIds = (ProductService.SelectByIds(cartProducts.Select(c => c.Product.Id).ToList()) ?? new List<Product>()).Select(p => p.Id).ToList();
                    foreach (var cartProduct in cartProducts.Where(c => !existIds.Contains(c.Product.Id)))
                    {
                        _saleWindowModel.Remove(cartProduct);
                    }
                }
                // The product tiles are reloaded only when this supplier is the one on screen.
                if ((SupplierComboBox.SelectedItem as Supplier)?.Id == supplierId)
                {
                    ReloadProducts();
                }
            });
        }

        /// <summary>
        /// 购物车已收银：清空
        /// </summary>
        public void ClearCart()
        {
            _saleWindowModel.Clear();
        }

        /// <summary>
        /// 同步完成 (供门店系统更新首页数据，在后台线程调用)
        /// </summary>
        private void SyncCompleted()
        {
            // The two calls run separately on the UI thread; ReloadSuppliers also reloads the
            // products.
            Dispatcher.Invoke(ReloadSuppliers);
            Dispatcher.Invoke(ReloadVips);
        }

        /// <summary>
        /// 推送：商品、批次、商品模板变化时刷新商品块，客户变化时刷新客户，货主变化时刷新货主
        /// </summary>
        private void MqttMsgReceived(string key, object o)
        {
            if (string.IsNullOrWhiteSpace(key)) return;
            // Keys are lowercased so pushes match regardless of case.
            key = key.ToLower();
            if (key == "product" || key == "supplybatch" || key == "producttemplate")
            {
                Dispatcher.Invoke(ReloadProducts);
            }
            else if (key == "vip")
            {
                Dispatcher.Invoke(ReloadVips);
            }
            else if (key == "supplier")
            {
                Dispatcher.Invoke(ReloadSuppliers);
            }
        }

        /// <summary>
        /// 读取货主，保留当前选择
        /// </summary>
        private void ReloadSuppliers()
        {
            var selectedId = (SupplierComboBox.SelectedItem as Supplier)?.Id;
            var suppliers = SupplierService.SelectAll();
            SupplierComboBox.ItemsSource = suppliers;
            // The previous selection is kept by Id, falling back to the first supplier; with no
            // suppliers the selection is null and ReloadProducts shows an empty list.
            SupplierComboBox.SelectedItem = suppliers.FirstOrDefault(s => s.Id == selectedId) ?? suppliers.FirstOrDefault();
            ReloadProducts();
        }

        private void SupplierComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReloadProducts();
        }

        /// <summary>
        /// 当前货主在售批次的商品 (隐藏的商品不显示)
        /// </summary>
        private void ReloadProducts()
        {
            var supplier = SupplierComboBox.SelectedItem as Supplier;
            // Only products of Normal-state batches are listed. EnableFlag 0 marks hidden
            // products, the same rule HideProduct_Click uses the other way round.
            var products = supplier == null ? null : ProductService.SelectAllProducts(supplier.Id, OrderStateEnum.Normal);
            ProductItemsControl.ItemsSource = products == null ? new List<Product>() : products.Where(p => p.EnableFlag != 0).ToList();
        }

        /// <summary>
        /// 读取客户，默认散客 (0000)
        /// </summary>
        private void ReloadVips()
        {
            var selectedId = (VipComboBox.SelectedItem as Vip)?.Id;
            var vips = VipService.SelectAll();
            VipComboBox.ItemsSource = vips;
            // Fallback order: the previous customer by Id, then the walk-in code "0000", then the
            // first customer.
            VipComboBox.SelectedItem = vips.FirstOrDefault(v => v.Id == selectedId) ?? vips.FirstOrDefault(v => v.VipCode == "0000") ?? vips.FirstOrDefault();
        }

        /// <summary>
        /// 点击商品块：录入件数、重量、价格，确认后放入购物车 (已在购物车中则修改该行)
        /// </summary>
        private void ProductTile_Click(object sender, RoutedEventArgs e)
        {
            // GetCartProduct receives the product from the tile's Tag, and the dialog edits the
            // cart row it returns.
            OpenSaleProductWindow(_saleWindowModel.GetCartProduct((Product)((Button)sender).Tag));
        }

        /// <summary>
        /// 点击购物车行：修改该行
        /// </summary>
        private void CartProduct_Click(object sender, RoutedEventArgs e)
        {
            OpenSaleProductWindow((CartProduct)((Button)sender).Tag);
        }

        private void OpenSaleProductWindow(CartProduct cartProduct)
        {
            // Tenant settings are read fresh each time the dialog opens, so a changed setting
            // takes effect at the next click.
            var saleTenantConfig = new SaleTenantConfig
            {
                AllowFreePrice = TenantConfig.AllowSaleFreePrice(),
                NegativePrompt = TenantConfig.IsNegativePrompt(),
                AllowPreYh = TenantConfig.AllowSupplyPreYh()
            };
            // 购物车有商品时不能修改售价 (请先完成当前销售操作)
            var saleProductWindow = new SaleProductWindow(this, cartProduct, saleTenantConfig, _saleWindowModel.CartProducts.Count == 0,
                _saleWindowModel.Put, null);
            // The model's Put is handed to the dialog as the way a confirmed entry reaches the
            // cart.
            saleProductWindow.ShowDialog();
        }

        private void RemoveCartProduct_Click(object sender, RoutedEventArgs e)
        {
            _saleWindowModel.Remove((CartProduct)((Button)sender).Tag);
        }

        /// <summary>
        /// 切换销售、退货、补单模式 (购物车为空时)
        /// </summary>
        private void Mode_Click(object sender, RoutedEventArgs e)
        {
            // Radio buttons are compared by reference; a click that is neither return nor Bd means
            // plain sale mode.
            var isBackSaleMode = Equals(sender, BackSaleModeRadioButton);
            var isBd = Equals(sender, BdModeRadioButton);
            // Clicking the mode already active does nothing.
            if (isBackSaleMode == _saleWindowModel.IsBackSaleMode && isBd == _saleWindowModel.IsBd) return;
            // The switch is refused if the cart is not empty or if Bd lacks permission. The radios
            // are then reset from the model so the screen matches the mode actually in force, and
            // the message is shown only for the cart case.
            if (_saleWindowModel.CartProducts.Count > 0 || (isBd && !PermissionEnum.Check(PermissionEnum.Bd, this)))
            {
                if (_saleWindowModel.CartProducts.Count > 0)
                {
                    new MessageWindow("请先完成当前销售操作！", false, false, this).ShowDialog();
                }
                SaleModeRadioButton.IsChecked = !_saleWindowModel.IsBackSaleMode && !_saleWindowModel.IsBd;
                BackSaleModeRadioButton.IsChecked = _saleWindowModel.IsBackSaleMode;
                BdModeRadioButton.IsChecked = _saleWindowModel.IsBd;
                return;
            }
            _saleWindowModel.IsBackSaleMode = isBackSaleMode;
            _saleWindowModel.IsBd = isBd;
            // Bd mode starts with today's date; the other modes clear it, and Cashier_Click
            // rejects Bd without a date.
            _saleWindowModel.BdTime = isBd ? DateTime.Today : (DateTime?)null;
            if (isBackSaleMode)
            {
                new BackSaleHelpWindow(this).ShowDialog();
            }
            else if (isBd)
            {
                new BdSaleHelpWindow(this).ShowDialog();
            }
        }

        /// <summary>
        /// 挂单：购物车存为挂单单据，清空购物车
        /// </summary>
        private void Hold_Click(object sender, RoutedEventArgs e)
        {
            if (_saleWindowModel.CartProducts.Count == 0)
            {
                new MessageWindow("请先选择商品！", false, false, this).ShowDialog();
                return;
            }
            // Holding an order is allowed only in plain sale mode with a non-empty cart.
            if (_saleWindowModel.IsBackSaleMode || _saleWindowModel.IsBd)
            {
                new MessageWindow("请至销售模式操作！", false, false, this).ShowDialog();
                return;
            }
            try
            {
                // The hold is stamped with the selected customer (which may be the walk-in one),
                // the current employee's Id and the time from TimeInterval; any exception becomes
                // a failure message.
                _saleWindowModel.Hold(VipComboBox.SelectedItem as Vip, TenantInfoCache.Employee.Id, TimeInterval.GetInstance().CurrentTime());
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
                new MessageWindow("挂单失败！", false, false, this, MessageType.Error).ShowDialog();
                return;
            }
            // The pending count refreshes only after a successful hold.
            RetrievePendingOrders();
            new MessageWindow("挂单成功！", false, false, this, MessageType.Success).ShowDialog();
        }

        /// <summary>
        /// 收银：购物车生成销售单 (退货模式为退货单)，打开收银窗口
        /// </summary>
        private void Cashier_Click(object sender, RoutedEventArgs e)
        {
            if (_saleWindowModel.CartProducts.Count == 0)
            {
                new MessageWindow("请先选择商品！", false, false, this).ShowDialog();
                return;
            }
            // The Sale permission is checked only after the cart is known to be non-empty.
            if (!PermissionEnum.Check(PermissionEnum.Sale, this)) return;
            if (_saleWindowModel.IsBd && _saleWindowModel.BdTime == null)
            {
                new MessageWindow("请选择补单日期！", false, false, this).ShowDialog();
                return;
            }
            // 散客 (0000) 收银时不带客户
            var vip = VipComboBox.SelectedItem as Vip;
            // The walk-in customer "0000" becomes null, which the cashier window shows as a
            // temporary customer and uses to disable the balance and credit pay modes.
            if (vip != null && vip.VipCode == "0000")
            {
                vip = null;
            }
            // The cart is not cleared here; SaleCashierWindow clears it through Current after a
            // successful submit.
            new SaleCashierWindow(this, _saleWindowModel.MakeSale(TimeInterval.GetInstance().CurrentTime()), vip, fromPendingSale: false).ShowDialog();
        }

        #endregion 收银区

        /// <summary>
        /// 锁屏：输入当前营业员密码解锁
        /// </summary>
        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            new LockWindow(this).ShowDialog();
        }

        /// <summary>
        /// 交班：切换营业员 (可选员工同登录窗口)
        /// </summary>
        private void ResetEmployee_Click(object sender, RoutedEventArgs e)
        {
            var list = EmployeeService.SelectAllEmployee();
            // When employee login is not allowed, only employees with code "0000" are offered.
            var employees = TenantConfig.AllowEmployeeLogin() ? list : list.FindAll(employee => employee.EmployeeCode == "0000");
            new EmployeeResetWindow(this, SystemParam.Get("employee_code"), employees).ShowDialog();
        }

        /// <summary>
        /// 退出：确认密码后关闭程序
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            var passwordConfirmWindow = new PasswordConfirmWindow(this, "退出确认");
            // The application shuts down only after the password dialog raises its confirm event.
            passwordConfirmWindow.ConfirmButtonClick += () => Application.Current.Shutdown();
            passwordConfirmWindow.ShowDialog();
        }

        /// <summary>
        /// 盘点
        /// </summary>
        private void Inventory_Click(object sender, RoutedEventArgs e)
        {
            // Stock-taking needs the InventoryCheck permission.
            if (!common.byenum.PermissionEnum.Check(common.byenum.PermissionEnum.InventoryCheck, this)) return;
            new inventory.window.InventoryWindow(this).ShowDialog();
        }

        /// <summary>
        /// 货主支出
        /// </summary>
        private void SupplierSz_Click(object sender, RoutedEventArgs e)
        {
            new sz.window.SzOrderListWindow(this).ShowDialog();
        }

        /// <summary>
        /// 客户单据
        /// </summary>
        private void VipOrder_Click(object sender, RoutedEventArgs e)
        {
            new vip.window.VipOrderWindow(this).ShowDialog();
            // Customers are read again after the dialog closes, so the combo box reflects the
            // local data at that point.
            ReloadVips();
        }

        /// <summary>
        /// 网单：在线通知单列表
        /// </summary>
        private void NoticeOrder_Click(object sender, RoutedEventArgs e)
        {
            // This list opens non-modally with Show, unlike the other feature windows.
            new noticeorder.window.NoticeOrderListWindow(this).Show();
        }

        private noticeorder.window.NoticeOrderWindow _noticeOrderWindow;

        /// <summary>
        /// 通知单弹窗：有待确认的通知单时显示，推送 noticeorder 和同步完成后刷新
        /// </summary>
        private void NoticeOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The popup's count is refreshed on creation, after every sync and on each
            // "noticeorder" push; the handlers are removed when this window closes.
            _noticeOrderWindow = new noticeorder.window.NoticeOrderWindow(this);
            _noticeOrderWindow.Show();
            _noticeOrderWindow.UpdateOrderCount();
            ByMqttClient.MessageDealer += NoticeOrderMqttMsgReceived;
            SyncService.SyncComplete += _noticeOrderWindow.UpdateOrderCount;
            Closed += (s, args) =>
            {
                ByMqttClient.MessageDealer -= NoticeOrderMqttMsgReceived;
                SyncService.SyncComplete -= _noticeOrderWindow.UpdateOrderCount;
            };
        }

        private void NoticeOrderMqttMsgReceived(string key, object o)
        {
            // The key is compared exactly here, not lowercased as in MqttMsgReceived.
            if ("noticeorder" == key)
            {
                _noticeOrderWindow.UpdateOrderCount();
            }
        }

        /// <summary>
        /// 货主单据
        /// </summary>
        private void SupplierOrder_Click(object sender, RoutedEventArgs e)
        {
            new supply.window.SupplierOrderWindow(this).ShowDialog();
        }

        /// <summary>
        /// 挂单：查看、收银、作废、修改、打印挂单单据
        /// </summary>
        private void PendingSale_Click(object sender, RoutedEventArgs e)
        {
            new pending.window.PendingSaleOrderWindow(this).ShowDialog();
        }

        /// <summary>
        /// 隐藏商品：各货主在售批次中隐藏的商品，恢复显示后刷新商品块
        /// </summary>
        private void HideProduct_Click(object sender, RoutedEventArgs e)
        {
            // Hidden products (EnableFlag 0) are collected from every supplier's Normal-state
            // batches, and the tiles are reloaded after the dialog closes.
            var supplierIds = SupplierService.SelectAll().Select(s => s.Id).ToList();
            var products = ProductService.SelectAllProducts(supplierIds, OrderStateEnum.Normal) ?? new List<Product>();
            new product.window.HideProductListWindow(this, products.Where(p => p.EnableFlag == 0).ToList()).ShowDialog();
            ReloadProducts();
        }

        /// <summary>
        /// 销售单据
        /// </summary>
        private void SaleOrder_Click(object sender, RoutedEventArgs e)
        {
            new SaleOrderListWindow(this).ShowDialog();
        }

        /// <summary>
        /// 销售单作废并重开：单据的客户和商品 (仍在售的) 放回购物车
        /// </summary>
        public void Reuse(Sale sale)
        {
            // A document can only be reopened into an empty cart in plain sale mode.
            if (_saleWindowModel.CartProducts.Count > 0 || _saleWindowModel.IsBackSaleMode || _saleWindowModel.IsBd)
            {
                new MessageWindow("请先完成当前销售操作！", false, false, this).ShowDialog();
                return;
            }
            // Products are looked up across the suppliers that appear in the document; lines whose
            // product is no longer on sale are skipped.
            var products = ProductService.SelectAllProducts(sale.ProductList.Select(p => p.SupplierId).Distinct().ToList(), OrderStateEnum.Normal) ?? new List<Product>();
            foreach (var saleProduct in sale.ProductList)
            {
                var product = products.FirstOrDefault(p => p.Id == saleProduct.ProductId);
                if (product == null) continue;
                var cartProduct = _saleWindowModel.GetCartProduct(product);
                // Null count, weight, price, amount and PreYhMoney become 0 before the values are
                // copied into the cart row.
                cartProduct.InitValue(saleProduct.ProductCount.GetValueOrDefault(), saleProduct.ProductWeight.GetValueOrDefault(), saleProduct.ProductPrice.GetValueOrDefault(),
                    saleProduct.SaleMoney.GetValueOrDefault(), saleProduct.PreYhMoney.GetValueOrDefault(), null);
                _saleWindowModel.Put(cartProduct);
            }
            // The document's customer is selected if it is in the combo box; otherwise the current
            // selection stays.
            var vip = VipComboBox.Items.OfType<Vip>().FirstOrDefault(v => v.Id == sale.VipId);
            if (vip != null)
            {
                VipComboBox.SelectedItem = vip;
            }
            // The cart started empty, so fewer cart rows than document lines means some lines were
            // skipped. For example, 3 lines with 1 product off sale leave 2 rows, and the message
            // is shown.
            if (_saleWindowModel.CartProducts.Count < sale.ProductList.Count)
            {
                new MessageWindow("部分商品已下架，未放回购物车！", false, false, this).ShowDialog();
            }
        }

        /// <summary>
        /// 代销核算单列表
        /// </summary>
        private void HsOrderList_Click(object sender, RoutedEventArgs e)
        {
            new hs.window.HsOrderListWindow(this).ShowDialog();
        }

        /// <summary>
        /// 下架单列表 (核算下架的批次)
        /// </summary>
        private void XjOrderList_Click(object sender, RoutedEventArgs e)
        {
            new hs.window.XjOrderListWindow(this).ShowDialog();
        }
    }
}
