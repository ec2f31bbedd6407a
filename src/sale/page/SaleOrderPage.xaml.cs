/*
 * Shows one sale document in a WPF page and lets the user void it, print it, change the pre-Yh
 * amounts, or edit its product lines and settle the edit. InitSale loads a sale into
 * `_selectedObservedSale` and the read-only product list, and every later action works on that
 * shared sale. Editing goes in this order: SaleSummaryControl_OnXgClick checks the sale locally
 * and with the server, then fills the editable rows. ButtonCashier_OnClick validates those rows
 * and builds a new Sale for ModifySaleCashierWindow. UpdateSale later takes the outcome and swaps
 * in the resulting sale. ResetModify switches between the normal and edit panels, and state
 * changes are reported to the owner through `_outInterface`.
 */
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.common.interface1;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.customize;
using NordeTec.pay.model;
using NordeTec.print.utils;
using NordeTec.result;
using NordeTec.sale.control;
using NordeTec.sale.model;
using NordeTec.sale.window;
using NordeTec.tenant.model;
using NordeTec.vip.model;
using NordeTec.vip.service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace NordeTec.sale.page
{
    /// <summary>
    /// SaleOrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class SaleOrderPage : Page
    {
        /// <summary>
        /// Rows shown in the normal (read-only) panel. It is bound once as the ItemsSource, so
        /// later Clear/Add calls refresh the list without rebinding.
        /// </summary>
        private readonly ObservableCollection<SaleProduct> _observedSaleProducts = new ObservableCollection<SaleProduct>();
        /// <summary>
        /// Editable rows shown in the modify panel. The rows are built from the current sale's
        /// products when editing starts and are emptied by ResetModify.
        /// </summary>
        private readonly ObservableCollection<ModifiableSaleProduct> _observedModifiableSaleProducts = new ObservableCollection<ModifiableSaleProduct>();
        /// <summary>
        /// The sale currently shown. InitSale replaces it, and UpdateSale replaces it with the
        /// server's modified sale. It may be null after InitSale(null).
        /// </summary>
        private Sale _selectedObservedSale;
        private readonly Window _ownerWindow;

        /// <summary>
        /// Callbacks to the hosting owner. The page uses them to report a void, reload requests,
        /// entering or leaving edit mode, and an updated sale.
        /// </summary>
        private readonly IOrderPageOutInterface<Sale> _outInterface;

        //是否修改抹零弹窗是否显示中
        private bool _isYhWindowShow = false;
        //抹零客户端设置是否已经修改
        private bool _isMqSetPreYh = false;

        //作废操作开始 设置值为true 作废的async void方法结束后设值为false
        //该标识值只是优化体验 实际作废操作处于异步阻塞状态 基本不会多次触发作废操作 即使触发 销售模块服务端的并发控制会介入
        private volatile bool _onZf = false;
        /// <summary>
        /// Takes the owner window, which is used as the parent for every dialog and loading
        /// overlay, and the callback sink for document-level events.
        /// </summary>
        public SaleOrderPage(Window ownerWindow, IOrderPageOutInterface<Sale> outInterface)
        {
            // Must run before the named controls below are touched, because it creates them from
            // the XAML.
            InitializeComponent();
            this._ownerWindow = ownerWindow;
            this._outInterface = outInterface;
            // The pre-Yh button starts visible or collapsed based on the current tenant setting.
            // DealAllowPreYh later re-applies this when the setting changes.
            this.SetPreYhVisibleOrCollapsed();
            this.ProductListBox.ItemsSource = this._observedSaleProducts;
            this.ModifyProductListBox.ItemsSource = this._observedModifiableSaleProducts;
        }

        public bool OnModifyMode()
        {
            // Edit mode is not a separate flag; it is read from the modify panel's visibility.
            // IsVisible is also false whenever the page itself is not displayed.
            return this.ModifyDockPanel.IsVisible;
        }

        /// <summary>
        /// Loads a sale for display. It does not leave edit mode, so callers should not call it
        /// while OnModifyMode is true unless they intend to discard the edit rows.
        /// </summary>
        public void InitSale(Sale sale)
        {
            this._selectedObservedSale = sale;
            this.SaleSummaryControl.Sale = sale;

            // Both lists are cleared before the null check, so InitSale(null) leaves an empty page
            // with no current sale.
            this._observedSaleProducts.Clear();
            this._observedModifiableSaleProducts.Clear();
            if (sale == null) return;
            if (sale.ProductList != null && sale.ProductList.Count > 0)
            {
                foreach (SaleProduct saleProduct in sale.ProductList)
                {
                    this._observedSaleProducts.Add(saleProduct);
                }
            }
        }

        /// <summary>
        /// Void entry point. Both the sale permission and the void permission must pass, and each
        /// check gets the owner window.
        /// </summary>
        private void SaleSummaryControl_OnZfClick(object sender, RoutedEventArgs e)
        {
            if (this._selectedObservedSale == null) return;
            if (!PermissionEnum.Check(PermissionEnum.Sale, this._ownerWindow) || !PermissionEnum.Check(PermissionEnum.Zf, this._ownerWindow)) return;
            // "XS" documents get the sale-void dialog, which also returns a reuse choice. Every
            // other document type gets the return-void dialog, and reuse stays false.
            if (this._selectedObservedSale.DocumentType == "XS")
            {
                new ZfWindow("确认作废销售单据吗？", this._ownerWindow)
                {
                    ZfButtonClick = (desc, reuse) =>
                    {
                        DoZf(desc, reuse);
                    }
                }.ShowDialog();
            }
            else
            {
                new ConfirmWithDescriptionWindow("确认作废退货单据吗？", this._ownerWindow)
                {
                    SubmitButtonClick = (desc) =>
                    {
                        DoZf(desc);
                    }
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Sends the void request and reports the outcome through `_outInterface`. The result
        /// callbacks run in finally, after the loading window is hidden, so the owner is notified
        /// even when the request path throws.
        /// </summary>
        private async void DoZf(string desc, bool reuse = false)
        {
            // A second click while a void is in flight is ignored. The flag is cleared only in the
            // finally block below.
            if (this._onZf) return;
            this._onZf = true;
            bool zfSuccess = false;
            bool isReload = false;
            try
            {
                var postSale = new PostSale()
                {
                    Id = this._selectedObservedSale.Id,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this._ownerWindow);
                // The HTTP call runs on a worker thread so the loading window can render. The
                // await resumes on the UI thread before the dialogs below are shown.
                Result<Sale> result = await Task.Run(() => ByHttpClient.Delete<Sale>("/tenant/sales", postSale));
                // Hidden here so the result dialogs are not covered. The finally block hides it
                // again for the case where Delete throws.
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    new MessageWindow("作废成功！", false, false, this._ownerWindow, MessageType.Success).ShowDialog();
                    zfSuccess = true;
                }
                else
                {
                    if (result.Code == "sync.000001")
                    {
                        //单据状态已核算
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            object obj = result.Others["state"];

                            try
                            {
                                // The state value is converted through a string so a numeric or
                                // text value both parse. A non-numeric value throws, is only
                                // logged, and leaves both outcome flags false.
                                int state = Convert.ToInt32(Convert.ToString(obj));
                                if (state == 0)
                                {
                                    //订单状态已修改并且订单未核算
                                    //服务端数据为待核算 直接可以作废
                                    zfSuccess = true;
                                }
                                else if (state == 9)
                                {
                                    //订单状态已修改并且不允许作废操作
                                    //重新加载
                                    isReload = true;
                                }
                            }
                            catch (Exception e)
                            {
                                App.log.Error(e.Message);
                                App.log.Error(e.StackTrace);
                            }
                        }
                    }
                    // Runs for every code other than "1", including the case where state 0 has
                    // already marked the void as successful. So the error message is still shown
                    // before ZfSuccess is called in finally.
                    ByHttpClient.HandleErrorMessage(result, this._ownerWindow, false);
                }

            }
            finally
            {
                LoadingWindow.Current.Hide();
                // Success takes priority over reload. When neither flag is set, the owner is not
                // notified and the page keeps the current sale.
                if (zfSuccess)
                {
                    this._outInterface.ZfSuccess(reuse);
                }
                else if (isReload)
                {
                    this._outInterface.ReloadEntity();
                }
                this._onZf = false;
            }
        }

        private void SaleSummaryControl_OnPrintClick(object sender, RoutedEventArgs e)
        {
            if (this._selectedObservedSale == null) return;
            // PrintUtils decides whether printing can proceed (for example, whether a printer is
            // usable) and may show its own message with the owner window.
            if (!PrintUtils.CanPrint(this._ownerWindow)) return;
            // The VIP's account balance is looked up for the sale's VipId and passed into the
            // printout together with the sale.
            PrintUtils.PrintSale(this._selectedObservedSale, VipService.SelectAccountBalance(this._selectedObservedSale.VipId));
        }

        /// <summary>
        /// Returns false for a null list or for any line without a ProductId. An empty list passes.
        /// UpdateSale later keys products by ProductId, so the id must be present.
        /// </summary>
        private bool IsSaleProductsValidBeforeModify(List<SaleProduct> saleProducts)
        {
            if (saleProducts == null) return false;
            foreach (SaleProduct saleProduct in saleProducts)
            {
                if (string.IsNullOrWhiteSpace(saleProduct.ProductId))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Starts editing the current sale. Local checks run first, then a server check, then a
        /// settlement check and an optional pre-Yh warning. Only then are the editable rows built.
        /// Any exception along the way is caught by the outer catch and only logged.
        /// </summary>
        private async void SaleSummaryControl_OnXgClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._selectedObservedSale == null) return;
                // Editing needs valid product ids, a VipId and a CreatedTime. UpdateSale copies
                // the VIP and created time from this sale back onto the modified result.
                if (!this.IsSaleProductsValidBeforeModify(this._selectedObservedSale.ProductList) || string.IsNullOrWhiteSpace(this._selectedObservedSale.VipId) || this._selectedObservedSale.CreatedTime == null)
                {
                    new MessageWindow("数据异常！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }
                if (this._selectedObservedSale.DocumentType == "XT")
                {
                    new MessageWindow("退货单不允许修改！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }
                // Both the sale permission and the order-edit permission must pass. The third
                // argument is passed as true here but not in the void path.
                if (!PermissionEnum.Check(PermissionEnum.Sale, this._ownerWindow, true) || !PermissionEnum.Check(PermissionEnum.OrderEdit, this._ownerWindow, true)) return;

                try
                {
                    LoadingWindow.Current.Show(this._ownerWindow);
                    // The server must approve the edit before the edit panel opens. If the request
                    // throws, the edit does not open and the outer catch logs the error. The
                    // loading window is still hidden in finally.
                    Result<Dictionary<string, object>> checkResult = await Task.Run(() => ByHttpClient.Get<Dictionary<string, object>>($"/tenant/docs/{this._selectedObservedSale.DocumentType}/{this._selectedObservedSale.Id}/check/9"));
                    LoadingWindow.Current.Hide();
                    // Any code other than "1" means the server refused the edit. The handler shows
                    // the server message, and the edit panel is not opened.
                    if (checkResult.Code != "1")
                    {
                        ByHttpClient.HandleErrorMessage(checkResult, this._ownerWindow, false);
                        return;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    LoadingWindow.Current.Hide();
                }

                List<SaleProduct> saleProducts = this._selectedObservedSale.ProductList;
                // Edit is allowed only if at least one line's SupplyBatchState is not 2, where
                // null counts as not 2. Example: states [2, 2] show the "already settled" message;
                // states [2, null] continue.
                bool hasSupplyMoney = false;
                foreach (SaleProduct sp in saleProducts)
                {
                    int? state = sp.SupplyBatchState;
                    if (state != 2 || state == null)
                    {
                        hasSupplyMoney = true;
                        break;
                    }
                }

                if (!hasSupplyMoney)
                {
                    new MessageWindow("商品已核算！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }

                //点击修改时 订单已核算或订单未设置供货商抹零 则不出提示 订单未核算且订单设置供货商抹零 客户端设置不允许供货商核算前抹零 则出提示
                bool supplyPreYhEnabled = TenantConfig.AllowSupplyPreYh();
                // Starts as the tenant setting. If the setting is off, the loop below can still
                // turn this on when a line with pre-Yh money has state 2.
                bool allowSupplyPreYh = supplyPreYhEnabled;
                bool shouldShow = false;
                // Only lines with non-zero PreYhMoney are looked at. An unsettled one requests the
                // warning, and a settled one allows the Yh columns. Both can happen in one sale.
                // Example: setting off, line A PreYh 5 with state 1, line B PreYh 3 with state 2:
                // shouldShow and allowSupplyPreYh both become true.
                if (!allowSupplyPreYh)
                {
                    foreach (SaleProduct sp in this._selectedObservedSale.ProductList)
                    {
                        if (sp.PreYhMoney.GetValueOrDefault() != 0)
                        {
                            int? state = sp.SupplyBatchState;
                            if (state != 2 || state == null)
                            {
                                //订单未核算
                                shouldShow = true;
                            }
                            else
                            {
                                //订单已核算
                                allowSupplyPreYh = true;
                            }
                        }
                    }
                }


                if (shouldShow)
                {
                    bool isContinue = false;
                    // A modal choice dialog. isContinue is set only from its confirm callback, so
                    // closing the dialog any other way cancels the edit.
                    new MessageWindow("修改会放弃货主抹零，是否继续？", true, false, this._ownerWindow, MessageType.Choice)
                    {
                        ConfirmButtonClick = () =>
                        {
                            isContinue = true;
                        }
                    }.ShowDialog();

                    if (!isContinue)
                    {
                        return;
                    }
                }

                // Switches to the edit panel first, because ResetModify also clears the editable
                // rows and would wipe rows added before it.
                this.ResetModify(true);

                // Read once and passed into every editable row along with both pre-Yh flags, so
                // all rows of one edit session use the same settings.
                bool allowSaleFreePrice = TenantConfig.AllowSaleFreePrice();

                // These set the Yh column and total to visible or collapsed. ResetModifyTotalInfo,
                // called at the end, sets ModifyTotalYhLabel again from whether the Yh total is
                // above 0.
                if (!allowSupplyPreYh)
                {
                    this.ModifyTotalYhLabel.Visibility = Visibility.Collapsed;
                    this.ModifyTotalYhMoney.Visibility = Visibility.Collapsed;
                    this.ModifyYhTitle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.ModifyTotalYhLabel.Visibility = Visibility.Visible;
                    this.ModifyTotalYhMoney.Visibility = Visibility.Visible;
                    this.ModifyYhTitle.Visibility = Visibility.Visible;
                }

                // One editable row is created per original line, in the original order. Cashier
                // validation relies on this order to map row positions to ListBox items.
                foreach (SaleProduct sp in saleProducts)
                {
                    //销售单据 核算时 如果供货商不抹零 货主抹零优先
                    this._observedModifiableSaleProducts.Add(new ModifiableSaleProduct(sp, allowSaleFreePrice, supplyPreYhEnabled, allowSupplyPreYh));
                }

                this.ResetModifyTotalInfo();
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Toggles edit mode. It empties the editable rows, swaps which panel is visible, hides the
        /// summary buttons while editing, and tells the owner the new mode.
        /// </summary>
        private void ResetModify(bool isModify)
        {
            this._observedModifiableSaleProducts.Clear();
            this.NormalDockPanel.Visibility = isModify ? Visibility.Collapsed : Visibility.Visible;
            this.ModifyDockPanel.Visibility = isModify ? Visibility.Visible : Visibility.Collapsed;
            this.SaleSummaryControl.ShowHideButtons(!isModify);
            this._outInterface.IsOnModify(isModify);
        }

        /// <summary>
        /// Recomputes the edit-panel totals from all editable rows. Money, weight and Yh are
        /// rounded to 2 places after each addition, while count is summed unrounded. Example: money
        /// 1.234 then 2.111 gives round(1.234)=1.23, then round(1.23+2.111)=3.34. The cashier reads
        /// ModifyTotalMoney.Text back as the amount to charge.
        /// </summary>
        private void ResetModifyTotalInfo()
        {
            decimal totalCount = 0, totalMoney = 0, totalWeight = 0, totalYhMoney = 0;
            foreach (ModifiableSaleProduct modifiableSaleProduct in this._observedModifiableSaleProducts)
            {
                totalCount += modifiableSaleProduct.ProductCount;
                totalMoney = MathCalculateUtil.Round(totalMoney + modifiableSaleProduct.TotalMoney, 2);
                totalWeight = MathCalculateUtil.Round(totalWeight + modifiableSaleProduct.ProductWeight, 2);
                totalYhMoney = MathCalculateUtil.Round(totalYhMoney + modifiableSaleProduct.YhMoney, 2);
            }
            // Count and weight panels are collapsed when their total is 0 or less, so a sale sold
            // only by count hides the weight total.
            this.ModifyTotalCountPanel.Visibility = totalCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            this.TotalWeightSummaryPanel.Visibility = totalWeight > 0 ? Visibility.Visible : Visibility.Collapsed;
            this.ModifyTotalYhLabel.Visibility = totalYhMoney > 0 ? Visibility.Visible : Visibility.Collapsed;

            this.ModifyTotalCount.Text = MathCalculateUtil.ToString(totalCount, "0.####");
            this.ModifyTotalWeight.Text = MathCalculateUtil.ToString(totalWeight, "0.####");
            // Money and Yh always show exactly 2 decimals, while count and weight drop trailing
            // zeros with up to 4 decimals.
            this.ModifyTotalMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalMoney, 2);
            this.ModifyTotalYhMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalYhMoney, 2);
        }

        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            ByButton panel = (ByButton)sender;
            ModifiableSaleProduct deleteProduct = (ModifiableSaleProduct)panel.Tag;
            // Only rows whose NotHs is true can be deleted. For other rows the click does nothing.
            if (!deleteProduct.NotHs) return;

            // At least one row must remain. Removing the last line has to be done by voiding the
            // sale instead.
            if (this._observedModifiableSaleProducts.Count <= 1)
            {
                new MessageWindow("删除销售商品  请走作废操作", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                return;
            }

            if (this._observedModifiableSaleProducts.Contains(deleteProduct))
            {
                this._observedModifiableSaleProducts.Remove(deleteProduct);
                // Totals are recomputed right away, so the displayed total stays in step with the
                // row set that the cashier later reads.
                this.ResetModifyTotalInfo();
            }
        }

        private void ButtonQX_OnClick(object sender, RoutedEventArgs e)
        {
            // Cancel simply leaves edit mode. ResetModify discards the edited rows, and the
            // original sale was never changed.
            this.ResetModify(false);
        }

        /// <summary>
        /// Validates the edited rows and builds a new Sale from them, then opens the modify cashier
        /// window. The first invalid field gets a message and keyboard focus, and the method stops
        /// there.
        /// </summary>
        private void ButtonCashier_OnClick(object sender, RoutedEventArgs e)
        {
            if (!PermissionEnum.Check(PermissionEnum.Sale, this._ownerWindow)) return;
            if (this._observedModifiableSaleProducts.Count == 0)
            {
                new MessageWindow("无商品！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
            }
            else
            {
                // Tracks the ListBox row of the current editable item. It is incremented for every
                // row in both branches, so it always matches the row's position.
                int currentIndex = 0;
                // A changed row count means a line was deleted, so the sale already counts as
                // modified before any field is compared.
                bool modified = !(this._observedModifiableSaleProducts.Count == this._selectedObservedSale.ProductList.Count);
                foreach (ModifiableSaleProduct modifiableSaleProduct in this._observedModifiableSaleProducts)
                {
                    //已核算 忽略数据校验
                    if (!modifiableSaleProduct.NotHs)
                    {
                        currentIndex++;
                    }
                    else
                    {
                        bool weightInputBorderVisible = modifiableSaleProduct.ShowWeightInput;
                        bool freeSupplyMode = modifiableSaleProduct.SaleProduct.SupplyMode == 1;

                        //送货时不允许设置为0  出库时允许设置为0
                        if (!freeSupplyMode)
                        {
                            if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductCountAsString))
                            {
                                new MessageWindow("请填写商品件数！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                                try
                                {
                                    // Within a row the TextBoxes are found in order: 0 is count, 1
                                    // is weight and 2 is price. If the container or child is
                                    // missing, the focus attempt is only logged and the validation
                                    // message still stands.
                                    var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                                    childList[0].Focus();
                                }
                                catch (Exception ex)
                                {
                                    App.log.Error(ex.StackTrace);
                                    App.log.Error(ex.Message);
                                }
                                return;
                            }
                            else if (modifiableSaleProduct.ProductCount <= 0)
                            {
                                new MessageWindow("商品件数不能为0！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                                try
                                {
                                    var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                                    childList[0].Focus();
                                }
                                catch (Exception ex)
                                {
                                    App.log.Error(ex.StackTrace);
                                    App.log.Error(ex.Message);
                                }
                                return;
                            }
                        }

                        // Weight is required and must be above 0 only when the row shows the
                        // weight input.
                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductWeightAsString) && weightInputBorderVisible)
                        {
                            new MessageWindow("请填写过称重量！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                            try
                            {
                                var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                                childList[1].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                        else if (modifiableSaleProduct.ProductWeight <= 0 && weightInputBorderVisible)
                        {
                            new MessageWindow("商品过称重量不能为0！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                            try
                            {
                                var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                                childList[1].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductPriceAsString))
                        {
                            new MessageWindow("请填写商品价格！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                            try
                            {
                                var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                                childList[2].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                        else if (modifiableSaleProduct.ProductPrice <= 0)
                        {
                            new MessageWindow("商品价格不能为0！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                            try
                            {
                                var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                                childList[2].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }

                        // A row counts as changed if count, price, weight or Yh differs from the
                        // original line. The original's price after single discount is compared
                        // with the edited price, and null originals are treated as 0.
                        if ((modifiableSaleProduct.SaleProduct.ProductCount.GetValueOrDefault() != modifiableSaleProduct.ProductCount) || (modifiableSaleProduct.SaleProduct.PriceAfterSingleDiscount != modifiableSaleProduct.ProductPrice) || (modifiableSaleProduct.SaleProduct.ProductWeight.GetValueOrDefault() != modifiableSaleProduct.ProductWeight) || (modifiableSaleProduct.SaleProduct.PreYhMoney.GetValueOrDefault() != modifiableSaleProduct.YhMoney))
                        {
                            modified = true;
                        }

                        currentIndex++;
                    }
                }

                if (!modified)
                {
                    new MessageWindow("销售信息无修改！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }

                // The amount comes from the displayed rounded total, so ResetModifyTotalInfo must
                // have run since the last edit. It must be above 0 and at most 9999999.99.
                decimal afterDiscountTotalMoney = Convert.ToDecimal(this.ModifyTotalMoney.Text);
                if (afterDiscountTotalMoney <= 0)
                {
                    new MessageWindow("收款时商品总金额不能为0！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }
                else if (afterDiscountTotalMoney > 9999999.99M)
                {
                    new MessageWindow("金额过大  请分步操作！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }

                Vip vip = null;
                // The VIP is loaded only when the sale's VipCode is not "0000". This request runs
                // on the calling UI thread, unlike the awaited calls above.
                if (this._selectedObservedSale.VipCode != "0000")
                {
                    var vipResult = ByHttpClient.Get<Vip>("/tenant/vips/" + this._selectedObservedSale.VipId);
                    if (vipResult.Code == "1")
                    {
                        if (vipResult.Data.VipCode != "0000")
                        {
                            vip = vipResult.Data;
                            // The sale's existing YE and SZ payments are added back onto the
                            // loaded balance before it goes to the cashier window. Example:
                            // balance 50 with a YE payment of 20 gives 70.
                            foreach (var pay in this._selectedObservedSale.PayList)
                            {
                                if (pay.PayMode == PayModeEnum.YE.Code || pay.PayMode == PayModeEnum.SZ.Code)
                                {
                                    //用储值余额
                                    vip.AccountBalance = MathCalculateUtil.Round(vip.AccountBalance.GetValueOrDefault() + pay.Money.GetValueOrDefault(), 2);
                                }
                            }
                        }
                    }
                    else
                    {
                        // If the VIP request fails, the method returns silently without opening
                        // the cashier window.
                        return;
                    }
                }

                // Totals start at 0 and are built up from the rows in the loop below.
                Sale modifySale = new Sale()
                {
                    SaleMoney = 0,
                    PreYhMoney = 0,
                    ProductList = new List<SaleProduct>()
                };

                List<string> supplierList = new List<string>();
                decimal supplyMoney = 0;
                decimal modifyMoney = 0;
                foreach (ModifiableSaleProduct modifiableSaleProduct in this._observedModifiableSaleProducts)
                {
                    // NotHs rows add their full edited total to modifyMoney. Other rows add, to
                    // both supplyMoney and modifyMoney, the original SaleMoney minus RealMoney.
                    // Example: 100 and 80 add 20. Every row contributes its Yh to PreYhMoney.
                    if (modifiableSaleProduct.NotHs)
                    {
                        modifySale.PreYhMoney = modifySale.PreYhMoney + modifiableSaleProduct.YhMoney;
                        SaleProduct oldSaleProduct = modifiableSaleProduct.SaleProduct;
                        SaleProduct saleProduct = new SaleProduct
                        {
                            ProductId = oldSaleProduct.ProductId,
                            ProductCount = modifiableSaleProduct.ProductCount,
                            ProductPrice = modifiableSaleProduct.ProductPrice,
                            ProductWeight = modifiableSaleProduct.ProductWeight,
                            SaleMoney = modifiableSaleProduct.TotalMoney,
                            ProductName = oldSaleProduct.ProductName,
                            ProductCode = oldSaleProduct.ProductCode,
                            ProductSpec = oldSaleProduct.ProductSpec,
                            ProductPackageName = oldSaleProduct.ProductPackageName,
                            SupplyBatchId = oldSaleProduct.SupplyBatchId,
                            SaleMode = oldSaleProduct.SaleMode,
                            SupplierName = oldSaleProduct.SupplierName,
                            PreYhMoney = modifiableSaleProduct.YhMoney,
                        };
                        modifySale.ProductList.Add(saleProduct);
                        modifyMoney += modifiableSaleProduct.TotalMoney;
                    }
                    else
                    {
                        SaleProduct oldSaleProduct = modifiableSaleProduct.SaleProduct;
                        modifySale.PreYhMoney = modifySale.PreYhMoney + modifiableSaleProduct.YhMoney;
                        SaleProduct saleProduct = new SaleProduct
                        {
                            ProductId = oldSaleProduct.ProductId,
                            ProductCount = modifiableSaleProduct.ProductCount,
                            ProductPrice = modifiableSaleProduct.ProductPrice,
                            ProductWeight = modifiableSaleProduct.ProductWeight,
                            SaleMoney = modifiableSaleProduct.TotalMoney,
                            ProductName = oldSaleProduct.ProductName,
                            ProductCode = oldSaleProduct.ProductCode,
                            ProductSpec = oldSaleProduct.ProductSpec,
                            ProductPackageName = oldSaleProduct.ProductPackageName,
                            SupplyBatchId = oldSaleProduct.SupplyBatchId,
                            SaleMode = oldSaleProduct.SaleMode,
                            SupplierName = oldSaleProduct.SupplierName,
                            PreYhMoney = modifiableSaleProduct.YhMoney,
                        };
                        modifySale.ProductList.Add(saleProduct);
                        decimal tempSupplyMoney = oldSaleProduct.SaleMoney.GetValueOrDefault() - oldSaleProduct.RealMoney.GetValueOrDefault();
                        supplyMoney += tempSupplyMoney;
                        modifyMoney += tempSupplyMoney;
                    }

                    // Collects distinct supplier names, with null counted as a name. The
                    // sale-level SupplierName is filled only when all lines share one supplier.
                    if (!supplierList.Contains(modifiableSaleProduct.SaleProduct.SupplierName))
                    {
                        supplierList.Add(modifiableSaleProduct.SaleProduct.SupplierName);
                    }
                }

                // The sale total is the displayed rounded total, not modifyMoney. modifyMoney and
                // supplyMoney are passed to the cashier window separately.
                modifySale.SaleMoney = afterDiscountTotalMoney;
                if (supplierList.Count == 1)
                {
                    modifySale.SupplierName = supplierList.FirstOrDefault();
                }

                // Identity, code, recorded time and description are carried over from the original
                // so the cashier window works on the same document.
                modifySale.Id = this._selectedObservedSale.Id;
                modifySale.SaleCode = this._selectedObservedSale.SaleCode;
                modifySale.RecordedTime = this._selectedObservedSale.RecordedTime;
                modifySale.Description = this._selectedObservedSale.Description;

                ModifySaleCashierWindow modifySaleCashierWindow = new ModifySaleCashierWindow(this._ownerWindow,
                    this, modifySale, vip, supplyMoney, modifyMoney);
                // Shown modeless, so this method returns right away. The page stays in edit mode
                // until ResetModify(false) runs, for example from the cancel button or UpdateSale.
                modifySaleCashierWindow.Show();
            }
        }

        private void Count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit in a count, weight or price box refreshes the totals, which keeps
            // ModifyTotalMoney.Text current for the cashier.
            this.ResetModifyTotalInfo();
        }

        public void Reload()
        {
            this._outInterface.ReloadEntity();
        }

        /// <summary>
        /// Applies the outcome of a modify. The flags are checked in order: isZf, then isFresh,
        /// then isReset. Each of these leaves edit mode and returns. With no flag set and a null
        /// result, the page stays in edit mode.
        /// </summary>
        public void UpdateSale(Sale modifiedResultSale, bool isZf, bool isFresh, bool isReset)
        {
            this._ownerWindow.Activate();
            if (isZf)
            {
                this.ResetModify(false);
                this._outInterface.RemoveCurrentAndReload();
                return;
            }
            else if (isFresh)
            {
                this.ResetModify(false);
                this._outInterface.ReloadEntity();
                return;
            }
            else if (isReset)
            {
                this.ResetModify(false);
                return;
            }

            if (modifiedResultSale == null) return;

            this.ResetModify(false);

            // Original lines are indexed by ProductId, and the first line wins when ids repeat.
            // Every ProductId in the result must exist here, or the indexer below throws.
            Dictionary<string, SaleProduct> spDictionary = new Dictionary<string, SaleProduct>(this._selectedObservedSale.ProductList.Count);
            foreach (SaleProduct sp in this._selectedObservedSale.ProductList)
            {
                var product = sp;
                if (!spDictionary.ContainsKey(product.ProductId))
                {
                    spDictionary.Add(product.ProductId, product);
                }
            }

            List<string> suppliers = new List<string>();
            foreach (SaleProduct sp in modifiedResultSale.ProductList)
            {
                // The result lines get their display fields (names, codes, batch, car, supplier,
                // state, spec, package) copied from the matching original line.
                SaleProduct tempSp = spDictionary[sp.ProductId];
                sp.ProductName = tempSp.ProductName;
                sp.ProductCode = tempSp.ProductCode;
                sp.SupplyBatchCode = tempSp.SupplyBatchCode;
                sp.SupplyCarNo = tempSp.SupplyCarNo;
                sp.SupplierName = tempSp.SupplierName;
                sp.SupplyBatchState = tempSp.SupplyBatchState;
                sp.ProductSpec = tempSp.ProductSpec;
                sp.ProductPackageName = tempSp.ProductPackageName;
                if (!suppliers.Contains(tempSp.SupplierName))
                {
                    suppliers.Add(tempSp.SupplierName);
                }
            }

            // The VIP, creation time and VIP phone come from the original sale, and the employee
            // fields come from the cached current employee.
            modifiedResultSale.VipId = this._selectedObservedSale.VipId;
            modifiedResultSale.CreatedTime = this._selectedObservedSale.CreatedTime;
            modifiedResultSale.VipCode = this._selectedObservedSale.VipCode;
            modifiedResultSale.VipName = this._selectedObservedSale.VipName;
            if (suppliers.Count == 1)
            {
                // When all lines have one supplier, the name is written to both the old and the
                // new sale object.
                modifiedResultSale.SupplierName = this._selectedObservedSale.SupplierName = suppliers.FirstOrDefault();
            }
            modifiedResultSale.VipMobilePhone = this._selectedObservedSale.VipMobilePhone;
            modifiedResultSale.EmployeeCode = TenantInfoCache.Employee.EmployeeCode;
            modifiedResultSale.EmployeeName = TenantInfoCache.Employee.EmployeeName;

            this._observedSaleProducts.Clear();
            foreach (SaleProduct sp in modifiedResultSale.ProductList)
            {
                var product = sp;
                // Lines that come back without SaleMoney have it computed by the line itself
                // before display.
                if (product.SaleMoney == null)
                {
                    product.CalculateSaleMoney();
                }
                this._observedSaleProducts.Add(product);
            }
            this._selectedObservedSale = modifiedResultSale;
            // Set to null first, then to the new sale, so the summary control receives two
            // assignments and rebuilds from the updated object.
            this.SaleSummaryControl.Sale = null;
            this.SaleSummaryControl.Sale = this._selectedObservedSale;
            this._outInterface.EntityUpdated(this._selectedObservedSale);
        }

        /// <summary>
        /// Opens the pre-Yh dialog for the current sale. Every line must have an Id and RealMoney,
        /// because UpdateYh looks up the dialog's amounts by line Id.
        /// </summary>
        private void SaleSummaryControl_OnYhClick(object sender, RoutedEventArgs e)
        {
            if (this._selectedObservedSale.DocumentType == "XT")
            {
                new MessageWindow("退货单不允许货主抹零！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                return;
            }
            foreach (var product in this._selectedObservedSale.ProductList)
            {
                if (string.IsNullOrWhiteSpace(product.Id) || product.RealMoney == null)
                {
                    new MessageWindow("数据异常！", false, false, this._ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }
            }

            // Marks the modal dialog as open, so a setting change during the dialog is deferred by
            // DealAllowPreYh instead of hiding the button under it.
            _isYhWindowShow = true;

            YhWindow window = new YhWindow(this._ownerWindow, this, this._selectedObservedSale);
            window.ShowDialog();

            //处理抹零弹窗展示期间客户端设置改变的情况
            if (_isMqSetPreYh)
            {
                SetPreYhVisibleOrCollapsed();
                _isMqSetPreYh = false;
            }
            _isYhWindowShow = false;
        }

        /// <summary>
        /// Writes the per-line pre-Yh amounts from the dialog and sets the sale total to their sum.
        /// Every line Id must be in the map. A missing one throws, and the error is logged. Lines
        /// before it keep their new values, but the sale total is not updated.
        /// </summary>
        public void UpdateYh(Dictionary<string, decimal> yhMap)
        {
            try
            {
                decimal actuallyPreYhMoney = 0;
                foreach (var product in this._selectedObservedSale.ProductList)
                {
                    product.PreYhMoney = yhMap[product.Id];
                    actuallyPreYhMoney += product.PreYhMoney.GetValueOrDefault();
                }

                this._selectedObservedSale.PreYhMoney = actuallyPreYhMoney;
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        private void SetPreYhVisibleOrCollapsed()
        {
            // The button is visible only when the tenant setting ALLOW_PRE_YH equals "1". Any
            // other value, including a missing one, collapses it.
            this.SaleSummaryControl.YhButton.Visibility = TenantConfig.Get("ALLOW_PRE_YH") == "1" ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Applies a changed pre-Yh setting. While the dialog is open, it only records the change,
        /// and SaleSummaryControl_OnYhClick applies it after the dialog closes.
        /// </summary>
        public void DealAllowPreYh()
        {
            if (!_isYhWindowShow)
            {
                SetPreYhVisibleOrCollapsed();
            }
            else
            {
                _isMqSetPreYh = true;
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Marks the query handled without setting CanExecute, which stays false. So the bound
        /// command is disabled here and the query goes no further.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Keyboard handling for the edit-row TextBoxes. Space is blocked. Enter or Tab moves
        /// forward through count, weight and price, and then to the next row. Up and Down move to
        /// the same column in the previous or next row, wrapping at both ends. Errors from finding
        /// the containers are only logged.
        /// </summary>
        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }
                TextBox textBox = (TextBox)sender;
                // The key state is read from Keyboard rather than e.Key, so any key pressed while
                // Return or Tab is held also takes this branch.
                if (Keyboard.IsKeyDown(Key.Return) || Keyboard.IsKeyDown(Key.Tab))
                {
                    e.Handled = true;
                    ModifiableSaleProduct modifiableSaleProduct = textBox.Tag as ModifiableSaleProduct;
                    if (modifiableSaleProduct == null)
                    {
                        return;
                    }
                    int currentIndex = this._observedModifiableSaleProducts.IndexOf(modifiableSaleProduct);
                    var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                    // From count, focus skips to price when the row hides the weight input. From
                    // weight it goes to price, and from price it goes to the next row's count, or
                    // row 0's count after the last row.
                    if (childList[0] == textBox)
                    {
                        if (modifiableSaleProduct.ShowWeightInput)
                        {
                            childList[1].Focus();
                        }
                        else
                        {
                            childList[2].Focus();
                        }
                        return;
                    }
                    else if (childList[1] == textBox)
                    {
                        childList[2].Focus();
                        return;
                    }
                    else
                    {
                        if (currentIndex != this._observedModifiableSaleProducts.Count - 1)
                        {
                            currentIndex++;
                            var newChildList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                            newChildList[0].Focus();
                        }
                        else
                        {
                            var newChildList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[0]), "");
                            newChildList[0].Focus();
                        }
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Up))
                {
                    e.Handled = true;
                    //只有一行商品 不能跳转
                    if (this._observedModifiableSaleProducts.Count == 1) return;

                    ModifiableSaleProduct modifiableSaleProduct = textBox.Tag as ModifiableSaleProduct;
                    if (modifiableSaleProduct == null)
                    {
                        return;
                    }
                    int currentIndex = this._observedModifiableSaleProducts.IndexOf(modifiableSaleProduct);
                    var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                    // Finds the column of the focused box (0 count, 1 weight, 2 price), so the
                    // target row keeps the same column.
                    int whichOfThree = 0;
                    if (childList[2] == textBox)
                    {
                        whichOfThree = 2;
                    }
                    if (childList[1] == textBox)
                    {
                        whichOfThree = 1;
                    }

                    // Up from row 0 wraps to the last row. Example: with 3 rows, Up from row 0
                    // price moves to row 2 price.
                    if (currentIndex == 0)
                    {
                        currentIndex = this._observedModifiableSaleProducts.Count - 1;
                        var newChildList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                        // If the target row's box in that column is collapsed (its weight box),
                        // focus goes to the box on its left instead.
                        if (newChildList[whichOfThree].Visibility == Visibility.Collapsed)
                        {
                            newChildList[whichOfThree - 1].Focus();
                        }
                        else
                        {
                            newChildList[whichOfThree].Focus();
                        }
                    }
                    else
                    {
                        currentIndex--;
                        var newChildList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                        if (newChildList[whichOfThree].Visibility == Visibility.Collapsed)
                        {
                            newChildList[whichOfThree - 1].Focus();
                        }
                        else
                        {
                            newChildList[whichOfThree].Focus();
                        }
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Down))
                {
                    e.Handled = true;
                    //只有一行商品 不能跳转
                    if (this._observedModifiableSaleProducts.Count == 1) return;

                    ModifiableSaleProduct modifiableSaleProduct = textBox.Tag as ModifiableSaleProduct;
                    if (modifiableSaleProduct != null)
                    {
                        int currentIndex = this._observedModifiableSaleProducts.IndexOf(modifiableSaleProduct);
                        var childList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                        int whichOfThree = 0;
                        if (childList[2] == textBox)
                        {
                            whichOfThree = 2;
                        }
                        if (childList[1] == textBox)
                        {
                            whichOfThree = 1;
                        }

                        // Down from the last row wraps to row 0. Otherwise it moves one row down,
                        // with the same rule for collapsed boxes.
                        if (currentIndex == this._observedModifiableSaleProducts.Count - 1)
                        {
                            currentIndex = 0;
                            var newChildList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                            if (newChildList[whichOfThree].Visibility == Visibility.Collapsed)
                            {
                                newChildList[whichOfThree - 1].Focus();
                            }
                            else
                            {
                                newChildList[whichOfThree].Focus();
                            }
                        }
                        else
                        {
                            currentIndex++;
                            var newChildList = ControlHelper.GetChildObjects<TextBox>(this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[currentIndex]), "");
                            if (newChildList[whichOfThree].Visibility == Visibility.Collapsed)
                            {
                                newChildList[whichOfThree - 1].Focus();
                            }
                            else
                            {
                                newChildList[whichOfThree].Focus();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }
    }
}
