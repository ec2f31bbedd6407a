/*
 * Lists held (pending) sale orders page by page, shows the chosen order's lines and summary, and
 * lets the user cash it out, void it, print it or edit its lines. On load, the page size comes
 * from the list height and an MQTT handler is attached. RetrieveSales then fills the left list,
 * selects the first order and loads its lines through RetrieveAndSetSaleDetailsAndPays. Most
 * handlers share _selectedSale, whose cached ProductList feeds the detail list, the cashier
 * hand-off, the edit rows and the batch-state updates from MQTT. Editing is a mode:
 * ResetModify(true) swaps in the edit panel, ResetModifyTotalInfo keeps the total text boxes
 * current, and ButtonSubmitModify_OnClick validates the rows, writes to SQLite and leaves the
 * mode. While the edit panel is visible, paging, switching orders and the back button are gated;
 * DoClose detaches the MQTT handler and the bindings before closing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.customize;
using NordeTec.pending.control;
using NordeTec.pending.model;
using NordeTec.pending.service;
using NordeTec.confirm.window;
using NordeTec.print.model;
using NordeTec.print.utils;
using NordeTec.sale.model;
using NordeTec.sale.window;
using NordeTec.supply.model;
using NordeTec.tenant.model;
using NordeTec.vip.model;
using NordeTec.vip.service;
using NordeTec.app;
using NordeTec.product.model;
using NordeTec.product.service;
using System.Collections.ObjectModel;

namespace NordeTec.pending.window
{
    /// <summary>
    /// PendingSaleOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PendingSaleOrderWindow
    {
        /// <summary>
        /// Backing list for SaleOrderListBox; RetrieveSales clears it and refills it with one page
        /// of orders.
        /// </summary>
        private readonly ObservableCollection<PendingSale> _observedPendingSales = new ObservableCollection<PendingSale>();
        /// <summary>
        /// Lines of the selected order, shown read-only in ProductListBox; refilled when the
        /// selection changes or an edit is submitted.
        /// </summary>
        private readonly ObservableCollection<PendingSaleProduct> _observedPendingSaleProducts = new ObservableCollection<PendingSaleProduct>();
        /// <summary>
        /// Editable wrappers around the selected order's lines, bound to ModifyProductListBox. It
        /// holds rows only in edit mode, and on submit the rows left here become the order's new
        /// line list, in this order.
        /// </summary>
        private readonly ObservableCollection<ModifiablePendingSaleProduct> _observedModifiablePendingSaleProducts = new ObservableCollection<ModifiablePendingSaleProduct>();
        /// <summary>
        /// Paging state bound to PageGrid. PageIndex times PageSize is the row offset RetrieveSales
        /// asks for, and Count holds the total of outstanding orders.
        /// </summary>
        private readonly ByPage _byPage = new ByPage();
        /// <summary>
        /// Order currently shown on the right, set by RetrieveSales and by clicking the list. The
        /// action buttons work on this order rather than on the list's live selection.
        /// </summary>
        private PendingSale _selectedSale;

        /// <summary>
        /// ZF_Click casts Owner to SaleWindow, so the window passed here must be a SaleWindow for
        /// voiding to work; several paths also reactivate it on close.
        /// </summary>
        public PendingSaleOrderWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;

            _byPage.Show = Visibility.Hidden;

            // The bindings are attached here, and DoClose detaches them again before closing.
            this.PageGrid.DataContext = _byPage;

            SaleOrderListBox.ItemsSource = _observedPendingSales;
            ProductListBox.ItemsSource = _observedPendingSaleProducts;
            ModifyProductListBox.ItemsSource = _observedModifiablePendingSaleProducts;
        }

        /// <summary>
        /// Reloads the current page. The list is cleared first, so an empty result leaves it empty,
        /// and the early returns leave _selectedSale and the detail panel as they were. Example:
        /// PageIndex 2 with PageSize 10 asks for at most 10 rows, starting at offset 20.
        /// </summary>
        private void RetrieveSales()
        {
            _observedPendingSales.Clear();
            // The outstanding total is handed to the pager through _byPage.Count before any page
            // is fetched, so the pager is updated even when there is nothing to show.
            var count = PendingSaleService.SelectOutstandingPendingSalesCount();

            _byPage.Count = count;
            if (count == 0)
            {
                return;
            }

            var observedPendingSales = PendingSaleService.SelectPendingSales(_byPage.PageIndex * _byPage.PageSize, _byPage.PageSize);
            if (observedPendingSales == null || observedPendingSales.Count == 0)
            {
                return;
            }

            foreach (var pendingSale in observedPendingSales)
            {
                // Orders with no customer code, or with "0000" (which Cashier_Click also treats as
                // no customer), get a fixed walk-in display name instead of the stored one.
                if (string.IsNullOrWhiteSpace(pendingSale.VipCode) || "0000" == pendingSale.VipCode)
                {
                    pendingSale.VipName = "临时客户";
                }

                _observedPendingSales.Add(pendingSale);
            }

            // The first order of a non-empty page becomes the selection and its lines are loaded,
            // so after a reload the right side matches the top row.
            this.SaleOrderListBox.SelectedIndex = 0;
            _selectedSale = _observedPendingSales[0];
            this.RetrieveAndSetSaleDetailsAndPays(_selectedSale);
            this.Focus();
        }

        /// <summary>
        /// Fills the detail list for one order. Lines are fetched from the service only when the
        /// order has none cached, and the result is stored on the order's ProductList. Later
        /// selections, the cashier path and the edit path therefore reuse the same line objects,
        /// including the batch states that MqttMsgReceived updates on them.
        /// </summary>
        private void RetrieveAndSetSaleDetailsAndPays(PendingSale pendingSale)
        {
            var saleId = pendingSale.Id;
            _observedPendingSaleProducts.Clear();
            var pendingSaleProducts = pendingSale.ProductList;
            if (pendingSaleProducts == null)
            {
                // A null result leaves ProductList null and the detail list empty; the summary
                // control is still pointed at the order below.
                pendingSaleProducts = pendingSale.ProductList = PendingSaleService.SelectPendingSaleDetailsBySaleId(saleId);
            }
            if (pendingSaleProducts != null && pendingSaleProducts.Count > 0)
            {
                // 设置销售单商品详情
                foreach (var pendingSaleProduct in pendingSaleProducts)
                {
                    _observedPendingSaleProducts.Add(pendingSaleProduct);
                }
            }

            // 控制汇总区域信息的显示逻辑
            this.SaleSummaryControl.PendingSale = pendingSale;
        }


        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // While the edit panel is open, leaving first asks for confirmation. Unsaved edit rows
            // are simply dropped, since nothing is written before submit.
            if (this.ModifyDockPanel.Visibility == Visibility.Visible)
            {
                var messageWindow = new MessageWindow("是否放弃修改单据？", true, false, this, MessageType.Info);
                // This handler runs only when the user confirms; otherwise the window and the open
                // edit stay as they are.
                messageWindow.ConfirmButtonClick += () =>
                {
                    this.Owner.Activate();
                    DoClose();
                };
                messageWindow.ShowDialog();
            }
            else
            {
                this.Owner.Activate();
                DoClose();
            }
        }

        /// <summary>
        /// Shared exit path for back, Esc, void and the cashier hand-off. It unsubscribes
        /// MqttMsgReceived, which the Loaded handler attached, so batch updates stop reaching this
        /// window. The lists and bindings are emptied before Close.
        /// </summary>
        private void DoClose()
        {
            ByMqttClient.MessageDealer -= MqttMsgReceived;

            // The owner gets activation and focus back before this window goes away.
            this.Owner.Activate();
            this.Owner.Focus();

            _observedPendingSales.Clear();
            _observedPendingSaleProducts.Clear();
            this.PageGrid.DataContext = null;
            SaleOrderListBox.ItemsSource = null;
            ProductListBox.ItemsSource = null;

            this.Close();
        }

        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Paging is refused while editing, because RetrieveSales would replace the selected
            // order under the open edit rows.
            if (!this.CanDoOthers())
            {
                return;
            }
            // The page index moves by one and the whole page is reloaded, which also reselects
            // that page's first order.
            _byPage.PageIndex -= 1;
            this.RetrieveSales();
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Same guard and reload as the previous-page button, one page forward.
            if (!this.CanDoOthers())
            {
                return;
            }
            _byPage.PageIndex += 1;
            this.RetrieveSales();
        }

        /// <summary>
        /// 挂单信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaleOrderListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Switching orders during an edit is refused, and the list selection is put back on
            // _selectedSale so the list and the edit rows keep matching.
            if (this.ModifyDockPanel.Visibility == Visibility.Visible)
            {
                var messageWindow2 = new MessageWindow("请先完成当前操作！", false, false, this, MessageType.Info);
                messageWindow2.ShowDialog();
                SaleOrderListBox.SelectedItem = _selectedSale;
                return;
            }
            var pendingSale = (PendingSale)SaleOrderListBox.SelectedItem;
            // Ctrl+clicking the selected row unselects it, so no order may be selected here.
            if (pendingSale == null)
            {
                return;
            }
            var pendingSaleId = pendingSale.Id;

            // Clicking the order already shown skips the reload of its lines and summary.
            if (pendingSaleId == _selectedSale.Id)
            {
                return;
            }

            _selectedSale = pendingSale;

            this.RetrieveAndSetSaleDetailsAndPays(pendingSale);
        }

        /// <summary>
        /// 收银
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cashier_Click(object sender, RoutedEventArgs e)
        {
            // Hands the selected order to the cashier window. After the permission check, the
            // customer must still exist and every line's batch state must be 1 or 3. Only then is
            // a Sale built from the lines and passed to a cashier window owned by this window's
            // owner.
            if (!PermissionEnum.Check(PermissionEnum.Sale, this, true))
                return;

            // A missing customer blocks the hand-off. The "0000" record is looked up like any
            // other customer and only afterwards mapped to null.
            var vip = VipService.SelectVipById(_selectedSale.VipId);
            if (vip == null)
            {
                var messageWindow3 = new MessageWindow("客户已删除 不能修改！", false, false, this, MessageType.Info);
                messageWindow3.ShowDialog();
                return;
            }

            // Customer code "0000" goes to the cashier as no customer.
            if (vip.VipCode == "0000")
            {
                vip = null;
            }

            foreach (var pendingSaleProduct in _selectedSale.ProductList)
            {
                // Any line whose batch state is neither 1 nor 3 blocks cashing out the whole
                // order. The message says "calculated" when the state equals
                // OrderStateEnum.Calculated.Code and "deleted" otherwise. States come from the
                // cached lines, which MqttMsgReceived keeps current.
                if (pendingSaleProduct.SupplyBatchState != 1 &&
                    pendingSaleProduct.SupplyBatchState != 3)
                {
                    var text = "存在已删除商品  无法收银！";

                    if (pendingSaleProduct.SupplyBatchState == OrderStateEnum.Calculated.Code)
                    {
                        text = "存在已核算商品  无法收银！";
                    }

                    var messageWindow = new MessageWindow(text, false, false, this, MessageType.Info);
                    messageWindow.ShowDialog();
                    return;
                }
            }

            // The Sale keeps the pending order's Id and SaleMoney; its PreYhMoney starts at 0 and
            // is summed from the lines below.
            var sale = new Sale()
            {
                Id = _selectedSale.Id,
                PreYhMoney = 0,
                SaleMoney = _selectedSale.SaleMoney,
                ProductList = new List<SaleProduct>(_selectedSale.ProductList.Count)
            };

            foreach (var pendingSaleProduct in _selectedSale.ProductList)
            {
                var productByWeight = new SaleProduct()
                {
                    SupplierId = pendingSaleProduct.SupplierId,
                    ProductId = pendingSaleProduct.ProductId,
                    ProductCount = pendingSaleProduct.ProductCount,
                    ProductPrice = pendingSaleProduct.ProductPrice,
                    ProductName = pendingSaleProduct.ProductName,
                    ProductCode = pendingSaleProduct.ProductCode,
                    ProductSpec = pendingSaleProduct.ProductSpec,
                    ProductPackageName = pendingSaleProduct.ProductPackageName,
                    SupplyBatchId = pendingSaleProduct.SupplyBatchId,
                    SaleMode = pendingSaleProduct.SaleMode,
                    ProductWeight = pendingSaleProduct.ProductWeight,
                    SupplierName = pendingSaleProduct.SupplierName,
                    PreYhMoney = pendingSaleProduct.PreYhMoney,
                };

                // Example: lines with PreYhMoney 1.50 and 0.50 give the sale a PreYhMoney of 2.00.
                sale.PreYhMoney += pendingSaleProduct.PreYhMoney;

                sale.ProductList.Add(productByWeight);
            }

            // The cashier window belongs to this window's owner, not to this window, so it stays
            // open after this window closes.
            new SaleCashierWindow(this.Owner, sale, vip, fromPendingSale: true).Show();

            // Closing is queued on the dispatcher instead of being called directly, so it runs
            // after this click handler has returned and the cashier window is shown.
            this.Dispatcher.BeginInvoke(new Action(DoClose));
        }

        /// <summary>
        /// 作废挂单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZF_Click(object sender, RoutedEventArgs e)
        {
            // Voids the selected order after a confirmation that also collects a reason text;
            // nothing happens without a selected order.
            if (_selectedSale == null)
                return;

            var confirmWithDescriptionWindow = new ConfirmWithDescriptionWindow("确认作废挂单单据吗？", this.Owner);
            confirmWithDescriptionWindow.SubmitButtonClick += desc =>
            {
                var pendingSale = new PendingSale
                {
                    RejectedTime = TimeInterval.GetInstance().CurrentTime(),
                    RejectedUser = TenantInfoCache.Employee.Id,
                    State = 0,
                    RejectedDescription = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc),

                    Id = _selectedSale.Id,
                };

                // The order is removed by Id. The owner, which must be a SaleWindow for the cast
                // to succeed, then reloads its pending orders, and a success message is shown
                // before this window closes.
                PendingSaleService.DeleteById(_selectedSale.Id);

                ((SaleWindow)this.Owner).RetrievePendingOrders();

                var messageWindow1 = new MessageWindow("作废成功！", false, false, this,
                    MessageType.Success);
                messageWindow1.ShowDialog();

                DoClose();
            };
            confirmWithDescriptionWindow.Owner = this;
            confirmWithDescriptionWindow.ShowDialog();
        }

        /// <summary>
        /// 修改单据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnXgClick(object sender, RoutedEventArgs e)
        {
            // Enters edit mode for the selected order. Any exception during setup is logged only;
            // the user sees no message.
            try
            {
                if (_selectedSale == null)
                    return;

                // As with cashing out, a deleted customer blocks editing.
                var vip = VipService.SelectVipById(_selectedSale.VipId);
                if (vip == null)
                {
                    var messageWindow3 = new MessageWindow("客户已删除 不能修改！", false, false, this, MessageType.Info);
                    messageWindow3.ShowDialog();
                    return;
                }

                var pendingSaleProducts = _selectedSale.ProductList;
                // The product ids of all lines are gathered so current inventory can be loaded in
                // a single query.
                var productIds = new List<string>(pendingSaleProducts.Count);
                foreach (var pendingSaleProduct in pendingSaleProducts)
                {
                    productIds.Add(pendingSaleProduct.ProductId);
                }

                var products = ProductService.SelectByIds(productIds);

                // Keyed by product Id. A repeated Id in the result would make Add throw, which the
                // catch below logs before edit mode starts.
                var productsMap =
                    new Dictionary<string, Product>(pendingSaleProducts.Count);
                if (products != null && products.Count > 0)
                {
                    foreach (var product1 in products)
                    {
                        productsMap.Add(product1.Id, product1);
                    }
                }

                // An order with a pre-discount (PreYhMoney above 0) first asks the user, because
                // the prompt warns that editing gives up the owner's rounding-off. Declining
                // leaves the window unchanged.
                if (_selectedSale.PreYhMoney > 0)
                {
                    var isContinue = false;
                    var messageWindow5 = new MessageWindow("修改会放弃货主抹零，是否继续？", true, false, this, MessageType.Choice);
                    // ShowDialog blocks, so the flag is read only after the dialog closes, and
                    // only the confirm button sets it to true.
                    messageWindow5.ConfirmButtonClick += () => { isContinue = true; };
                    messageWindow5.ShowDialog();

                    if (!isContinue)
                    {
                        return;
                    }
                }

                // Clears any old edit rows and switches the panels before the new rows are added.
                ResetModify(true);

                // Both tenant flags are passed into every row wrapper. The pre-discount flag also
                // decides whether the discount total and its labels are shown.
                var allowSaleFreePrice = TenantConfig.AllowSaleFreePrice();
                var allowSupplyPreYh = TenantConfig.AllowSupplyPreYh();
                if (!allowSupplyPreYh)
                {
                    this.ModifyTotalYhLabel.Visibility = Visibility.Hidden;
                    this.ModifyTotalYhMoney.Visibility = Visibility.Hidden;
                    this.ModifyYhTitle.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.ModifyTotalYhLabel.Visibility = Visibility.Visible;
                    this.ModifyTotalYhMoney.Visibility = Visibility.Visible;
                    this.ModifyYhTitle.Visibility = Visibility.Visible;
                }

                foreach (var pendingSaleProduct in pendingSaleProducts)
                {
                    // Text for the inventory column. A product that was found shows InventoryCount
                    // when IsSupplyByPackage is true and InventoryWeight otherwise, with null
                    // counted as 0, followed by its unit; for example, count 12 with unit U gives
                    // "12U". A product that was not returned shows calculated or deleted from its
                    // batch state, or stays empty when the state is Normal.
                    var inventoryCount = string.Empty;
                    if (productsMap.ContainsKey(pendingSaleProduct.ProductId))
                    {
                        var product = productsMap[pendingSaleProduct.ProductId];
                        inventoryCount = (product.IsSupplyByPackage == true ? (product.InventoryCount ?? 0) : (product.InventoryWeight ?? 0)) + product.Unit;
                    }
                    else
                    {
                        if (pendingSaleProduct.SupplyBatchState != OrderStateEnum.Normal.Code)
                            if (pendingSaleProduct.SupplyBatchState == OrderStateEnum.Calculated.Code)
                                inventoryCount = "已核算";
                            else
                                inventoryCount = "已删除";
                    }

                    this._observedModifiablePendingSaleProducts.Add(new ModifiablePendingSaleProduct(pendingSaleProduct,
                        allowSaleFreePrice, allowSupplyPreYh)
                    { InventoryCountAsString = inventoryCount });
                }

                // Totals are computed once from the fresh rows; later edits recompute them through
                // Count_TextChanged.
                ResetModifyTotalInfo();
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        /// <summary>
        /// Layout has run by Loaded, so ActualHeight is usable here. One list row is taken as three
        /// times BasicFontSize tall; for example, a height of 600 and a font size of 20 give
        /// Floor(600 / 60) = 10 orders per page.
        /// </summary>
        private void PendingSaleOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            _byPage.PageSize = (int)Math.Floor((this.SaleOrderListBox.ActualHeight) / (basicFontSize * 3));

            // Attached on load and detached in DoClose.
            ByMqttClient.MessageDealer += MqttMsgReceived;

            // The retrieval is queued from a pool thread but runs on the UI thread through
            // Dispatcher.Invoke, because it fills collections bound to list boxes. This handler
            // returns before the data arrives.
            Task.Run(() =>
            {
                this.Dispatcher.Invoke(RetrieveSales);
            });

            InitPrint();
        }

        /// <summary>
        /// The saved setting is applied before the handlers are attached, so setting IsChecked here
        /// does not write the value straight back through PrintConfig.Set.
        /// </summary>
        private void InitPrint()
        {
            this.PrintCheckBox.IsChecked = PrintConfig.IsPrintFunc("print_gd");
            this.PrintCheckBox.Checked += PrintCheckBox_OnChecked;
            this.PrintCheckBox.Unchecked += PrintCheckBox_OnUnchecked;
        }

        private void PrintCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            // Stores "1" under "print_gd"; InitPrint reads this key to restore the box next time.
            PrintConfig.Set("print_gd", "1");
        }

        private void PrintCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            // Stores "0" under the same key when the box is cleared.
            PrintConfig.Set("print_gd", "0");
        }

        //等Mqtt通知
        private void MqttMsgReceived(string key, object o)
        {
            // Runs for each message passed to ByMqttClient.MessageDealer while subscribed. Only
            // the key "supplybatch", in any letter case, is handled. Its payload must be a
            // List<SupplyBatch>, and each line of the selected order whose SupplyBatchId matches
            // takes over that batch's State. Lines of the other orders on the page are not
            // touched.
            if (string.IsNullOrWhiteSpace(key) || o == null)
                return;

            // Lower-casing lets the comparison below match however the sender cases the key.
            key = key.ToLower();
            // The update runs through the dispatcher on the UI thread, where Cashier_Click and
            // OnXgClick read the states. Invoke blocks the calling thread until the update is
            // done.
            this.Dispatcher.Invoke(() =>
            {
                if (key == "supplybatch")
                {
                    if (_selectedSale != null && _selectedSale.ProductList != null)
                    {
                        //修改商品核算状态
                        var supplyBatchList = (List<SupplyBatch>)o;
                        // One batch can match several lines, and each of them is updated.
                        foreach (var supplyBatch in supplyBatchList)
                        {
                            foreach (var pendingSaleProduct in _selectedSale.ProductList)
                            {
                                if (pendingSaleProduct.SupplyBatchId == supplyBatch.Id)
                                {
                                    pendingSaleProduct.SupplyBatchState = supplyBatch.State;
                                }
                            }
                        }
                    }
                }
            });


        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Esc closes at once through DoClose, without the discard prompt the back button shows
            // in edit mode.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs a selected order, and PrintUtils.CanPrint can refuse it.
            if (_selectedSale == null)
                return;

            if (!PrintUtils.CanPrint(this))
            {
                return;
            }

            _selectedSale.DocumentType = "GD";

            // This print passes false; the print after a submitted edit passes true.
            PrintUtils.PrintPendingSale(_selectedSale, false);
        }

        private void ButtonQX_OnClick(object sender, RoutedEventArgs e)
        {
            // Cancel leaves edit mode. The rows are discarded, and nothing was written because
            // saving happens only on submit.
            ResetModify(false);
        }

        /// <summary>
        /// Switches between view mode and edit mode. The edit rows are cleared in both directions,
        /// so entering starts from an empty list and leaving discards unsaved rows. The print panel
        /// follows the edit panel, and the summary control's buttons are hidden while editing.
        /// </summary>
        private void ResetModify(bool isModify)
        {
            _observedModifiablePendingSaleProducts.Clear();

            NormalDockPanel.Visibility = isModify ? Visibility.Collapsed : Visibility.Visible;
            ModifyDockPanel.Visibility = PrintPanel.Visibility = isModify ? Visibility.Visible : Visibility.Collapsed;

            this.SaleSummaryControl.ShowHideButtons(!isModify);
        }

        /// <summary>
        /// Commits the edit in this order: validate every row, find removed and changed lines,
        /// check the total, write to SQLite, rebuild the order's line list from the edit rows, save
        /// the order's totals, refresh the views and leave edit mode. Printing comes last.
        /// </summary>
        private void ButtonSubmitModify_OnClick(object sender, RoutedEventArgs e)
        {
            // An edit with no rows cannot be submitted.
            if (_observedModifiablePendingSaleProducts.Count == 0)
            {
                var messageWindow = new MessageWindow("无商品！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog();
                return;
            }

            // Starts with every original line Id; the Ids of rows still present are taken out
            // below, so what is left are the lines deleted during the edit. Example: original
            // lines A, B, C and edit rows A, C leave [B].
            var removedIds = new List<string>(_selectedSale.ProductList.Count);
            foreach (var pendingSaleProduct in _selectedSale.ProductList)
            {
                removedIds.Add(pendingSaleProduct.Id);
            }

            var i = 0;
            var modifiedList = new List<PendingSaleProduct>(_observedModifiablePendingSaleProducts.Count);
            foreach (var modifiableSaleProduct in _observedModifiablePendingSaleProducts)
            {
                // The first row that fails SubmitModifyCheck stops the whole submit; i is that
                // row's index, used to focus its box.
                if (SubmitModifyCheck(modifiableSaleProduct, i)) return;

                if (removedIds.Contains(modifiableSaleProduct.PendingSaleProduct.Id))
                {
                    removedIds.Remove(modifiableSaleProduct.PendingSaleProduct.Id);
                }

                var pendingSaleProduct = modifiableSaleProduct.PendingSaleProduct;
                // The stored price is compared through PriceAfterDiscount, so a row counts as
                // changed when the entered price differs from that value. Only changed rows are
                // written, once every check below has passed.
                if (pendingSaleProduct.ProductCount.GetValueOrDefault() != modifiableSaleProduct.ProductCount ||
                    pendingSaleProduct.PriceAfterDiscount.GetValueOrDefault() != modifiableSaleProduct.ProductPrice ||
                    pendingSaleProduct.ProductWeight.GetValueOrDefault() != modifiableSaleProduct.ProductWeight ||
                    modifiableSaleProduct.PendingSaleProduct.PreYhMoney.GetValueOrDefault() != modifiableSaleProduct.YhMoney)
                {
                    modifiedList.Add(modifiableSaleProduct.PendingSaleProduct);
                }
                ++i;
            }

            // With nothing removed and nothing changed, there is nothing to save.
            if (removedIds.Count == 0 && modifiedList.Count == 0)
            {
                var messageWindow = new MessageWindow("挂单信息无修改！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog();
                return;
            }

            // The total is parsed from the text box that ResetModifyTotalInfo fills, so it
            // reflects the current rows. It must be above 0 and at most 9,999,999.99.
            var totalMoney = Convert.ToDecimal(this.ModifyTotalMoney.Text);
            if (totalMoney <= 0)
            {
                var messageWindow = new MessageWindow("商品总金额不能为0！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog();
                return;
            }

            if (totalMoney > 9999999.99m)
            {
                var messageWindow = new MessageWindow("金额过大  请分步操作！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog();
                return;
            }
            // The edited values are copied onto the original line objects, and only onto changed
            // lines. SaleMoney takes the row's TotalMoney.
            foreach (var modifiableSaleProduct in _observedModifiablePendingSaleProducts)
            {
                var pendingSaleProduct = modifiableSaleProduct.PendingSaleProduct;
                if (!modifiedList.Contains(pendingSaleProduct)) continue;
                pendingSaleProduct.ProductCount = modifiableSaleProduct.ProductCount;
                pendingSaleProduct.ProductWeight = modifiableSaleProduct.ProductWeight;
                pendingSaleProduct.SaleMoney = modifiableSaleProduct.TotalMoney;
                pendingSaleProduct.ProductPrice = modifiableSaleProduct.ProductPrice;
                pendingSaleProduct.PreYhMoney = modifiableSaleProduct.YhMoney;
            }
            if (modifiedList.Count > 0)
            {
                // Changed lines are updated and removed lines deleted; the order row itself is
                // saved further down.
                SqliteHelper.Instance.Update(modifiedList);
            }

            if (removedIds.Count > 0)
            {
                PendingSaleService.DeletePendingSaleProductByIds(removedIds);
            }

            // The order's line list and the detail list are rebuilt from the edit rows, which
            // drops the removed lines and keeps the edit order.
            _observedPendingSaleProducts.Clear();

            _selectedSale.ProductList.Clear();
            foreach (var modifiableSaleProduct in _observedModifiablePendingSaleProducts)
            {
                _selectedSale.ProductList.Add(modifiableSaleProduct.PendingSaleProduct);
                _observedPendingSaleProducts.Add(modifiableSaleProduct.PendingSaleProduct);
            }

            // The order totals are parsed from the four total text boxes, with weight and money
            // rounded to 2 decimals. The current employee is then written onto the order.
            _selectedSale.PreYhMoney = Convert.ToDecimal(this.ModifyTotalYhMoney.Text);
            _selectedSale.ProductCount = Convert.ToDecimal(ModifyTotalCount.Text);
            _selectedSale.ProductWeight = MathCalculateUtil.Round(Convert.ToDecimal(ModifyTotalWeight.Text), 2);
            _selectedSale.SaleMoney = MathCalculateUtil.Round(Convert.ToDecimal(ModifyTotalMoney.Text), 2);

            _selectedSale.EmployeeCode = TenantInfoCache.Employee.EmployeeCode;
            _selectedSale.EmployeeName = TenantInfoCache.Employee.EmployeeName;
            _selectedSale.CreatedUser = TenantInfoCache.Employee.Id;
            SqliteHelper.Instance.Update(_selectedSale);

            //刷新汇总和物品清单
            this.SaleSummaryControl.PendingSale = null;
            // Assigning null first and then the same order object gives the summary control a
            // change even though the object is unchanged.
            SaleSummaryControl.PendingSale = _selectedSale;
            // 左侧列表的金额 (SaleMoney 不通知变更) 重新显示
            SaleOrderListBox.Items.Refresh();

            // Edit mode is left before printing, so a print failure, which is only logged, cannot
            // keep the window in edit mode.
            ResetModify(false);

            try
            {
                // When the print box is ticked, the updated order is printed at once.
                if (this.PrintCheckBox.IsChecked == true)
                {
                    PrintUtils.PrintPendingSale(_selectedSale, true);
                }
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        /// <summary>
        /// Validates one edit row and returns true when it fails, after showing a message and
        /// trying to focus the offending box. The boxes of a row are indexed 0 count, 1 weight, 2
        /// price. The count is checked only when the line's SupplyMode is not 1, the weight only
        /// when ShowWeightInput is set, and the price always; blank text is reported before a value
        /// of 0 or less.
        /// </summary>
        private bool SubmitModifyCheck(ModifiablePendingSaleProduct modifiableSaleProduct,
                                       int i)
        {
            var showWeightInput = modifiableSaleProduct.ShowWeightInput;
            var supplyModeByCount = modifiableSaleProduct.PendingSaleProduct.SupplyMode == 1;
            if (!supplyModeByCount)
            {
                if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductCountAsString))
                {
                    var messageWindow2 = new MessageWindow("请填写商品件数！", false, false, this, MessageType.Info);
                    messageWindow2.ShowDialog();
                    // Focusing is best effort. The row container can be missing, for example when
                    // it was not generated, so any failure is logged and the row is still reported
                    // as invalid.
                    try
                    {
                        var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[i]);
                        var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);
                        childObjectsByWindow[0].Focus();
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.StackTrace);
                        App.log.Error(exception.Message);
                    }
                    return true;
                }

                if (modifiableSaleProduct.ProductCount <= 0)
                {
                    var messageWindow2 = new MessageWindow("商品件数不能为0！", false, false, this, MessageType.Info);
                    messageWindow2.ShowDialog();
                    try
                    {
                        var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[i]);
                        var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);
                        childObjectsByWindow[0].Focus();
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.StackTrace);
                        App.log.Error(exception.Message);
                    }
                    return true;
                }
            }

            // The weight checks use box 1, and apply only to rows that show a weight input.
            if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductWeightAsString) && showWeightInput)
            {
                var messageWindow3 = new MessageWindow("请填写过称重量！", false, false, this, MessageType.Info);
                messageWindow3.ShowDialog();
                try
                {
                    var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[i]);
                    var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);
                    childObjectsByWindow[1].Focus();
                }
                catch (Exception exception)
                {
                    App.log.Error(exception.StackTrace);
                    App.log.Error(exception.Message);
                }
                return true;
            }

            if (modifiableSaleProduct.ProductWeight <= 0 && showWeightInput)
            {
                var messageWindow2 = new MessageWindow("商品过称重量不能为0！", false, false, this, MessageType.Info);
                messageWindow2.ShowDialog();
                try
                {
                    var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[i]);
                    var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);
                    childObjectsByWindow[1].Focus();
                }
                catch (Exception exception)
                {
                    App.log.Error(exception.StackTrace);
                    App.log.Error(exception.Message);
                }
                return true;
            }

            // The price checks use box 2 and apply to every row.
            if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductPriceAsString))
            {
                var messageWindow2 = new MessageWindow("请填写商品价格！", false, false, this, MessageType.Info);
                messageWindow2.ShowDialog();
                try
                {
                    var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[i]);
                    var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);
                    childObjectsByWindow[2].Focus();
                }
                catch (Exception exception)
                {
                    App.log.Error(exception.StackTrace);
                    App.log.Error(exception.Message);
                }
                return true;
            }

            if (modifiableSaleProduct.ProductPrice <= 0)
            {
                var messageWindow2 = new MessageWindow("商品价格不能为0！", false, false, this, MessageType.Info);
                messageWindow2.ShowDialog();
                try
                {
                    var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[i]);
                    var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);
                    childObjectsByWindow[2].Focus();
                }
                catch (Exception exception)
                {
                    App.log.Error(exception.StackTrace);
                    App.log.Error(exception.Message);
                }
                return true;
            }

            return false;
        }

        private void Count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change in an edit box recomputes the totals, which keeps the total boxes
            // read on submit current.
            ResetModifyTotalInfo();
        }

        /// <summary>
        /// Sums the edit rows. Money, weight and pre-discount are rounded to 2 decimals after each
        /// addition, while the count is not rounded. Example: weights 1.25 and 2.5 give 3.75, shown
        /// as "3.75" by the "0.####" format, and counts 2 and 1 show as "3".
        /// </summary>
        private void ResetModifyTotalInfo()
        {
            decimal totalCount = 0;
            decimal totalMoney = 0;
            decimal totalWeight = 0;
            decimal totalYhMoney = 0;
            foreach (var modifiableSaleProduct in _observedModifiablePendingSaleProducts)
            {
                totalCount += modifiableSaleProduct.ProductCount;
                totalMoney = MathCalculateUtil.Round(totalMoney + modifiableSaleProduct.TotalMoney, 2);
                totalWeight = MathCalculateUtil.Round(totalWeight + modifiableSaleProduct.ProductWeight, 2);
                totalYhMoney = MathCalculateUtil.Round(totalYhMoney + modifiableSaleProduct.YhMoney, 2);
            }

            // The count or weight total is hidden when it sums to 0, such as when no row carries a
            // weight.
            ModifyTotalCountPanel.Visibility = (totalCount == 0) ? Visibility.Collapsed : Visibility.Visible;
            ModifyTotalWeightPanel.Visibility = (totalWeight == 0) ? Visibility.Collapsed : Visibility.Visible;

            ModifyTotalCount.Text = MathCalculateUtil.ToString(totalCount, "0.####");
            ModifyTotalWeight.Text = MathCalculateUtil.ToString(totalWeight, "0.####");
            // ButtonSubmitModify_OnClick parses these money strings back as the order's saved
            // totals.
            ModifyTotalMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalMoney, 2);
            ModifyTotalYhMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalYhMoney, 2);
        }

        /// <summary>
        /// Keyboard navigation across the edit rows. Each box's Tag holds its row, and
        /// ControlHelper returns a row's boxes in the order count, weight, price. Failures, such as
        /// a row without a generated container, are logged and ignored.
        /// </summary>
        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Space is swallowed so it never reaches the box.
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }

                var textBox = (TextBox)sender;
                // Enter or Tab moves forward. Count goes to weight, or to price when the row has
                // no weight input; weight goes to price; price goes to the next row's count,
                // wrapping from the last row to the first.
                if (Keyboard.IsKeyDown(Key.Return) || Keyboard.IsKeyDown(Key.Tab))
                {
                    e.Handled = true;

                    var modifiableSaleProduct = textBox.Tag as ModifiablePendingSaleProduct;
                    if (modifiableSaleProduct == null)
                    {
                        return;
                    }

                    var index1 = this._observedModifiablePendingSaleProducts.IndexOf(modifiableSaleProduct);
                    var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index1]);
                    var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);
                    if (childObjectsByWindow[0] == textBox)
                    {
                        if (modifiableSaleProduct.ShowWeightInput)
                        {
                            childObjectsByWindow[1].Focus();
                        }
                        else
                        {
                            childObjectsByWindow[2].Focus();
                        }
                    }
                    else if (childObjectsByWindow[1] == textBox)
                    {
                        childObjectsByWindow[2].Focus();
                    }
                    else
                    {
                        if (index1 != _observedModifiablePendingSaleProducts.Count - 1)
                        {
                            ++index1;
                            var listView2 = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index1]);
                            var childObjectsByWindow2 = ControlHelper.GetChildObjects<TextBox>(listView2);
                            childObjectsByWindow2[0].Focus();
                        }
                        else
                        {
                            var listView2 = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[0]);
                            var childObjectsByWindow2 = ControlHelper.GetChildObjects<TextBox>(listView2);
                            childObjectsByWindow2[0].Focus();
                        }
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Up))
                {
                    // Up moves to the same box in the row above, wrapping from the first row to
                    // the last; with a single row nothing happens.
                    e.Handled = true;

                    if (_observedModifiablePendingSaleProducts.Count == 1)
                        return;

                    var modifiableSaleProduct = textBox.Tag as ModifiablePendingSaleProduct;
                    if (modifiableSaleProduct == null)
                    {
                        return;
                    }

                    var index1 = this._observedModifiablePendingSaleProducts.IndexOf(modifiableSaleProduct);
                    var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index1]);
                    var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);

                    // Records the column that had focus (0 count, 1 weight, 2 price) so the same
                    // column is targeted in the other row.
                    var focusBeforeIndex = 0;
                    if (childObjectsByWindow[2] == textBox)
                    {
                        focusBeforeIndex = 2;
                    }

                    if (childObjectsByWindow[1] == textBox)
                    {
                        focusBeforeIndex = 1;
                    }

                    if (index1 == 0)
                    {
                        var index2 = _observedModifiablePendingSaleProducts.Count - 1;
                        var listView2 = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index2]);
                        var childObjectsByWindow2 = ControlHelper.GetChildObjects<TextBox>(listView2);

                        // If that box is collapsed in the target row, focus goes one box to the
                        // left. Example: Up from a weight box into a row without weight input
                        // focuses that row's count box.
                        if (childObjectsByWindow2[focusBeforeIndex].Visibility == Visibility.Collapsed)
                        {
                            childObjectsByWindow2[focusBeforeIndex - 1].Focus();
                        }
                        else
                        {
                            childObjectsByWindow2[focusBeforeIndex].Focus();
                        }
                    }
                    else
                    {
                        var index2 = index1 - 1;
                        var listView2 = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index2]);
                        var childObjectsByWindow2 = ControlHelper.GetChildObjects<TextBox>(listView2);

                        if (childObjectsByWindow2[focusBeforeIndex].Visibility == Visibility.Collapsed)
                        {
                            childObjectsByWindow2[focusBeforeIndex - 1].Focus();
                        }
                        else
                        {
                            childObjectsByWindow2[focusBeforeIndex].Focus();
                        }
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Down))
                {
                    // Down mirrors Up, wrapping from the last row to the first.
                    e.Handled = true;

                    if (_observedModifiablePendingSaleProducts.Count == 1)
                        return;
                    var modifiableSaleProduct = textBox.Tag as ModifiablePendingSaleProduct;
                    if (modifiableSaleProduct == null)
                    {
                        return;
                    }

                    var index1 = this._observedModifiablePendingSaleProducts.IndexOf(modifiableSaleProduct);
                    var listViewItem = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index1]);
                    var childObjectsByWindow = ControlHelper.GetChildObjects<TextBox>(listViewItem);

                    var focusBeforeIndex = 0;
                    if (childObjectsByWindow[2] == textBox)
                    {
                        focusBeforeIndex = 2;
                    }

                    if (childObjectsByWindow[1] == textBox)
                    {
                        focusBeforeIndex = 1;
                    }

                    if (index1 == _observedModifiablePendingSaleProducts.Count - 1)
                    {
                        var index2 = 0;
                        var listView2 = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index2]);
                        var childObjectsByWindow2 = ControlHelper.GetChildObjects<TextBox>(listView2);

                        if (childObjectsByWindow2[focusBeforeIndex].Visibility == Visibility.Collapsed)
                        {
                            childObjectsByWindow2[focusBeforeIndex - 1].Focus();
                        }
                        else
                        {
                            childObjectsByWindow2[focusBeforeIndex].Focus();
                        }
                    }
                    else
                    {
                        var index2 = index1 + 1;
                        var listView2 = (ListViewItem)this.ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(this.ModifyProductListBox.Items[index2]);
                        var childObjectsByWindow2 = ControlHelper.GetChildObjects<TextBox>(listView2);
                        if (childObjectsByWindow2[focusBeforeIndex].Visibility == Visibility.Collapsed)
                        {
                            childObjectsByWindow2[focusBeforeIndex - 1].Focus();
                        }
                        else
                        {
                            childObjectsByWindow2[focusBeforeIndex].Focus();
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

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handled is set while CanExecute keeps its default of false, which stops the routing
        /// here, so the command bound to these handlers is unavailable; the Executed handler above
        /// does nothing.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Removes a row from the edit list only; its database line is deleted on submit through
        /// removedIds. The last remaining row cannot be removed, and the message directs the user
        /// to void the order instead.
        /// </summary>
        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a ByButton whose Tag is the row to remove.
            var button = (ByButton)sender;
            var modifiableSaleProduct = (ModifiablePendingSaleProduct)button.Tag;
            if (this._observedModifiablePendingSaleProducts.Count <= 1)
            {
                var messageWindow = new MessageWindow("删除挂单商品  请走作废操作", false, false, this, MessageType.Info);
                messageWindow.ShowDialog();
            }
            else if (_observedModifiablePendingSaleProducts.Contains(modifiableSaleProduct))
            {
                _observedModifiablePendingSaleProducts.Remove(modifiableSaleProduct);

                this.ResetModifyTotalInfo();
            }
        }

        /// <summary>
        /// Guard for the paging buttons: while the edit panel is visible it shows a message and
        /// returns false.
        /// </summary>
        private bool CanDoOthers()
        {
            if (this.ModifyDockPanel.Visibility == Visibility.Visible)
            {
                var messageWindow = new MessageWindow("请先完成当前操作！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog();
                return false;
            }

            return true;
        }
    }
}
