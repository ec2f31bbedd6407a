/*
 * Runs the consignment settlement for one supply batch. The constructor copies the batch's counter
 * fees and products into one shared summary model, and the Loaded handler binds the lists to that
 * model, so the totals and lists always show the same data. Confirming checks the fee input, warns
 * on a negative balance, and asks for a description before DoHs posts the settlement. On success
 * DoHs may print the receipt, clears the batch's local data on a background task and closes.
 * ShowDialog places a shade window between the owner and this window, and DoClose relies on that
 * chain, so the order of calls matters.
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
using NordeTec.confirm.window;
using NordeTec.hs.model;
using NordeTec.main.window;
using NordeTec.pending.service;
using NordeTec.print.model;
using NordeTec.print.utils;
using NordeTec.product.model;
using NordeTec.product.service;
using NordeTec.result;
using NordeTec.sale.window;
using NordeTec.sz.model;
using NordeTec.supply.model;
using NordeTec.supply.service;
using NordeTec.system.model;
using NordeTec.app;

namespace NordeTec.hs.window
{
    /// <summary>
    /// DoHsXjOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DoHsXjOrderWindow : Window
    {
        /// <summary>
        /// 进货单列表窗口
        /// </summary>
        private readonly Window _owner;

        /// <summary>
        /// 供应商
        /// </summary>
        private readonly Supplier _supplier;

        /// <summary>
        /// 当前进货批次Id
        /// </summary>
        private string _selectedSupplyBatchId;

        /// <summary>
        /// 遮罩窗口
        /// </summary>
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// 代销核算摘要
        /// </summary>
        private readonly HsSummaryModel _hsSummaryModel = new HsSummaryModel();

        /// <summary>
        /// owner must be the order list window: the finally block in DoHs casts it to
        /// XjOrderListWindow to reload it, and DoClose activates it when closing.
        /// </summary>
        public DoHsXjOrderWindow(Window owner, SupplyBatch supplyBatch, Supplier supplier)
        {
            InitializeComponent();
            // _owner keeps the list window because ShowDialog later replaces Owner with the shade
            // window, and DoHs still needs the original owner for its reload.
            Owner = _owner = owner;
            _supplier = supplier;
            // Runs before Loaded, so the summary model and its collections are filled before the
            // Loaded handler binds controls to them.
            RenderHsData(supplyBatch);

            // BasicWidth is a spacing unit from the app resources. The window takes 65% of the
            // screen width and is centred horizontally. Its height leaves 5 units above and 5
            // below. For example, on a 1920×1080 screen with a unit of 10, the window is 1248×980
            // at Left 336 and Top 50.
            var width = (double) Application.Current.Resources["BasicWidth"];
            Width = SystemParameters.PrimaryScreenWidth * 0.65;
            Height = SystemParameters.PrimaryScreenHeight - width * 10;
            Top = width * 5;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
        }

        /// <summary>
        /// 窗口加载完成后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SupplyProductWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            HsSummaryDockPanel.DataContext = _hsSummaryModel;
            // Only two settlement modes are offered in the combo box, although DoHs also handles a
            // HsTypeCode that is neither 1 nor 2.
            HsTypeModeComboBox.ItemsSource = new List<HsTypeEnum>() {HsTypeEnum.ProductUnit, HsTypeEnum.Batch};
            // Both product views share one observable collection, so a fee typed in the fill-in
            // list shows up at once in the other list.
            ProductListBox.ItemsSource = _hsSummaryModel.ObservedHsProducts;
            ProductFillInListView.ItemsSource = _hsSummaryModel.ObservedHsProducts;
            SupplierZcListView.ItemsSource = _hsSummaryModel.ObservedSupplierSzs;

            InitPrint();
        }

        /// <summary>
        /// 初始化打印
        /// </summary>
        private void InitPrint()
        {
            // The box is set from the stored "print_hs" flag before the handlers are attached.
            // Without that order, the first assignment would raise Checked and write the setting
            // back.
            PrintCheckBox.IsChecked = PrintConfig.IsPrintFunc("print_hs");
            PrintCheckBox.Checked += PrintCheckBox_OnChecked;
            PrintCheckBox.Unchecked += PrintCheckBox_OnUnchecked;
        }

        /// <summary>
        /// 打印方式被选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            // The print choice is saved as "1" or "0" under "print_hs", so the next window opens
            // with the same choice.
            PrintConfig.Set("print_hs", "1");
        }

        /// <summary>
        /// 打印方式取消选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            PrintConfig.Set("print_hs", "0");
        }

        /// <summary>
        /// 窗口上的按键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            //ESC关闭窗口
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                // Keyboard.IsKeyDown checks the live key state rather than e.Key, so Escape closes
                // the window while it is held, even if another key raised the event.
                DoClose();
            }
        }

        /// <summary>
        /// 窗口头部鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// 打开窗口
        /// </summary>
        public new void ShowDialog()
        {
            // The shade window takes the caller's owner, and this window then becomes a child of
            // the shade. DoClose depends on exactly this Owner.Owner chain.
            _shadeWindow = new ShadeWindow {Owner = Owner};

            _shadeWindow.Show();

            Owner = _shadeWindow;
            // Blocks until the dialog closes. Because ShowDialog is declared with new, callers
            // must use a DoHsXjOrderWindow reference, or the shade window is never created.
            base.ShowDialog();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void DoClose()
        {
            // Owner is the shade window here, so Owner.Owner is the list window. It is activated
            // first so that focus goes back to it after this window and the shade close.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        /// <summary>
        /// 代销费改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DxFee_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The total is rebuilt from every product's TotalDxFee on each keystroke, not adjusted
            // by a difference, so it cannot drift from the rows. For example, rows of 12.5 and 7.5
            // give 20.
            decimal totalDxMoney = 0;
            foreach (var hsProduct in _hsSummaryModel.ObservedHsProducts)
            {
                totalDxMoney += hsProduct.TotalDxFee;
            }

            _hsSummaryModel.TotalDxMoney = totalDxMoney;
        }

        /// <summary>
        /// Empty on purpose in effect: any command routed here does nothing when it runs.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marks the query handled without setting CanExecute, which stays false. Any command
            // bound to this handler is therefore shown as disabled, and the query stops routing
            // here.
            e.Handled = true;
        }

        /// <summary>
        /// 添加供应商专柜
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddSz_OnClick(object sender, RoutedEventArgs e)
        {
            // The quick-edit window gets the batch id and the same observable counter collection
            // that the list view shows, so any change it makes to that collection appears here at
            // once.
            new HsSzQuickOptWindow(this, _selectedSupplyBatchId, _hsSummaryModel.ObservedSupplierSzs).ShowDialog();
        }

        /// <summary>
        /// 添加专柜后的处理
        /// </summary>
        /// <param name="hsSz">专柜</param>
        public void AddSz(HsSz hsSz)
        {
            // Changes only the running total, rounded to two decimals, and not the collection. For
            // example, 120.50 + 30.25 gives 150.75.
            _hsSummaryModel.TotalZcMoney = MathCalculateUtil.Round(_hsSummaryModel.TotalZcMoney + hsSz.Money, 2);
        }

        /// <summary>
        /// 删除专柜后的处理
        /// </summary>
        /// <param name="hsSz">专柜</param>
        public void RemoveSz(HsSz hsSz)
        {
            // The reverse of AddSz: the fee is subtracted and the result rounded to two decimals.
            // Calling it for a counter that was never added would push the total off.
            _hsSummaryModel.TotalZcMoney = MathCalculateUtil.Round(_hsSummaryModel.TotalZcMoney - hsSz.Money, 2);
        }

        /// <summary>
        /// 渲染核算数据
        /// </summary>
        /// <param name="supplyBatch">进货批次</param>
        private void RenderHsData(SupplyBatch supplyBatch)
        {
            // A batch with no counter list is given an empty one, so the loop below and later
            // readers of SzList need no null check.
            if (supplyBatch.SzList == null)
                supplyBatch.SzList = new List<SupplierSz>(0);
            decimal totalZcMoney = 0;
            foreach (var supplierSz in supplyBatch.SzList)
            {
                // Each counter fee becomes an HsSz whose label is "name:money" with exactly two
                // decimals. A missing PayMoney counts as 0, both in the label and in the total.
                _hsSummaryModel.ObservedSupplierSzs.Add(new HsSz
                {
                    SzTypeId = supplierSz.SzTypeId,
                    SzTypeName = supplierSz.SzTypeName,
                    SzNameWithMoney = supplierSz.SzTypeName + ":" +
                                      MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                          supplierSz.PayMoney.GetValueOrDefault(), 2),
                    SzId = supplierSz.Id,
                    PayModes = supplierSz.PayModes,
                    Money = supplierSz.PayMoney.GetValueOrDefault()
                });
                totalZcMoney += supplierSz.PayMoney.GetValueOrDefault();
            }

            _hsSummaryModel.TotalZcMoney = totalZcMoney;
            _selectedSupplyBatchId = supplyBatch.Id;
            decimal totalSaleMoney = 0;
            string hsTypeLastMode = SystemParam.Get("hs_type");
            // The last mode chosen is read from the system parameter "hs_type". A blank value
            // gives mode 1, and a value that is not numeric makes Convert.ToInt32 throw.
            _hsSummaryModel.HsTypeCode = string.IsNullOrWhiteSpace(hsTypeLastMode) ? 1 : Convert.ToInt32(hsTypeLastMode);
            // Despite its name, the flag becomes true when any product has sold nothing in its
            // supply unit. That means a package product with SaleCount 0, or a non-package weight
            // product with SaleWeight 0.
            var whetherSupplyByPackage = false;
            foreach (var product in supplyBatch.ProductList)
            {
                // Each product row starts with the mode read above, before any forcing to mode 1
                // further down.
                _hsSummaryModel.ObservedHsProducts.Add(new HsProduct(product) {HsTypeCode = _hsSummaryModel.HsTypeCode});
                totalSaleMoney += product.SaleMoney.GetValueOrDefault();
                // Once one product has set the flag, the checks are skipped for the rest. The sale
                // money total is still summed for every product.
                if (!whetherSupplyByPackage)
                {
                    if (product.IsSupplyByPackage.GetValueOrDefault())
                    {
                        if (product.SaleCount.GetValueOrDefault() == 0)
                        {
                            whetherSupplyByPackage = true;
                        }
                    }
                    else if (product.IsSupplyByWeight.GetValueOrDefault())
                    {
                        if (product.SaleWeight.GetValueOrDefault() == 0)
                        {
                            whetherSupplyByPackage = true;
                        }
                    }
                }
            }

            // If any product has zero sales, mode 1 (one fee for the whole batch) is forced and
            // the selector is locked. For example, a package product with SaleCount 0 leads to
            // HsTypeCode 1 and HsTypeEnabled false.
            if (whetherSupplyByPackage)
            {
                _hsSummaryModel.HsTypeEnabled = false;
                if (_hsSummaryModel.HsTypeCode != 1)
                {
                    _hsSummaryModel.HsTypeCode = 1;
                }
            }
            else
            {
                _hsSummaryModel.HsTypeEnabled = true;
            }

            _hsSummaryModel.SupplierName = _supplier.SupplierName;
            _hsSummaryModel.SupplyBatchCode = supplyBatch.BatchCode;
            _hsSummaryModel.CarNo = supplyBatch.CarNo;
            _hsSummaryModel.TotalSaleMoney = totalSaleMoney;
        }

        /// <summary>
        /// 确认按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // In per-product fee mode, the first product with a blank fee stops the submit.
            // productIndex follows the position in ObservedHsProducts, which is also the
            // ItemsSource of the list view, so it matches Items[productIndex].
            if (_hsSummaryModel.ShowProductForFillDx)
            {
                var productIndex = 0;
                foreach (var hsProduct in _hsSummaryModel.ObservedHsProducts)
                {
                    if (string.IsNullOrWhiteSpace(hsProduct.DxFee))
                    {
                        #region 提示

                        new MessageWindow("请填写代销费！", false, false, this, MessageType.Info)
                            .ShowDialog();

                        #endregion

                        // The row container for that product is searched for its TextBoxes, and
                        // the first one is focused so the user can type the missing fee straight
                        // away.
                        var boxes = ControlHelper.GetChildObjects<TextBox>(
                            ProductFillInListView.ItemContainerGenerator.ContainerFromItem(
                                ProductFillInListView.Items[productIndex]), "");
                        boxes[0].Focus();
                        return;
                    }

                    productIndex++;
                }
            }
            else
            {
                // In whole-batch mode, only the total fee text has to be filled in.
                if (string.IsNullOrWhiteSpace(_hsSummaryModel.TotalDxMoneyAsString))
                {
                    #region 提示

                    new MessageWindow("请填写代销费！", false, false, this, MessageType.Info)
                        .ShowDialog();

                    #endregion

                    DxMoneyTextBox.Focus();
                    return;
                }
            }

            // A negative balance does not block the submit on its own. The user must press the
            // dialog's confirm button, which is the only thing that sets isContinue.
            if (_hsSummaryModel.BalanceMoney < 0)
            {
                var isContinue = false;

                var warningDialog = new MessageWindow("核算货款为负，是否继续核算？", true, false, this, MessageType.Info)
                {
                    ConfirmButtonText = "继续核算"
                };
                warningDialog.ConfirmButtonClick += () => { isContinue = true; };
                warningDialog.ShowDialog();

                if (!isContinue) return;
            }

            ConfirmWithDescriptionWindow confirmWindow =
                new ConfirmWithDescriptionWindow("确认代销核算", this);
            // The settlement runs only when the description window is submitted. Cancelling it
            // leaves everything as it was.
            confirmWindow.SubmitButtonClick += desc => { DoHs(desc); };
            confirmWindow.ShowDialog();
        }

        /// <summary>
        /// 开始核算
        /// </summary>
        /// <param name="desc">描述</param>
        private async void DoHs(string desc)
        {
            PostSupplyBalance postSupplyBalance;

            // _isOnHs is checked and set before the first await, so a second submit while a post
            // is running returns at once. It is cleared in the finally block, which this early
            // return never reaches.
            if (_isOnHs) return;
            _isOnHs = true;

            try
            {
                // Mode 1 sends only the batch totals, DxMoney and HsMoney, each rounded to two
                // decimals, with no product list.
                if (_hsSummaryModel.HsTypeCode == 1)
                {
                    postSupplyBalance = new PostSupplyBalance
                    {
                        SupplyBatchId = _selectedSupplyBatchId,
                        HsType = 1,
                        DxMoney = MathCalculateUtil.Round(_hsSummaryModel.TotalDxMoney, 2),
                        HsMoney = MathCalculateUtil.Round(_hsSummaryModel.BalanceMoney, 2)
                    };
                }
                else
                {
                    #region 

                    // Any other mode sends one entry per product and no batch DxMoney. Only mode 2
                    // sends the typed per-unit fee; other modes send 0.
                    postSupplyBalance = new PostSupplyBalance
                    {
                        SupplyBatchId = _selectedSupplyBatchId,
                        ProductList = new List<PostSupplyBalanceProduct>(_hsSummaryModel.ObservedHsProducts.Count),
                        HsType = _hsSummaryModel.HsTypeCode,
                        HsMoney = MathCalculateUtil.Round(_hsSummaryModel.BalanceMoney, 2)
                    };
                    foreach (HsProduct hsProduct in _hsSummaryModel.ObservedHsProducts)
                    {
                        postSupplyBalance.ProductList.Add(new PostSupplyBalanceProduct
                        {
                            ProductId = hsProduct.Product.Id,
                            UnitDxFee = _hsSummaryModel.HsTypeCode == 2 ? Convert.ToDecimal(hsProduct.DxFee) : 0
                        });
                    }

                    #endregion
                }

                postSupplyBalance.DocumentType = DocumentTypeEnum.DXHS.Code;
                postSupplyBalance.Description = desc;
                // The HTTP post runs on the thread pool so the UI stays responsive while the
                // loading window shows. The loading window is hidden again in the finally block in
                // case the post throws.
                LoadingWindow.Current.Show(this);
                Result<SupplyBalance> result = await Task.Run(() =>
                    ByHttpClient.Post<SupplyBalance>("/tenant/supply-balances", postSupplyBalance, null, true));
                LoadingWindow.Current.Hide();

                // Code "1" means the server accepted the settlement.
                if (result.Code == "1")
                {
                    SupplyBalance supplyBalance = result.Data;

                    // Printing sits in its own try block, so a print failure, such as a missing
                    // "accountBalance" entry, is only logged. The local cleanup, the success
                    // message and the closing still run.
                    try
                    {
                        if (PrintCheckBox.IsChecked.GetValueOrDefault())
                        {
                            if (supplyBalance != null)
                            {
                                // The printed receipt mixes the server's record with local values:
                                // totals, mode, product rows, counter fees, supplier and employee
                                // details, and the description entered.
                                supplyBalance.DocumentType = "DXHS";
                                supplyBalance.SaleMoney = _hsSummaryModel.TotalSaleMoney;
                                supplyBalance.DxMoney = _hsSummaryModel.TotalDxMoney;
                                supplyBalance.SzMoney = _hsSummaryModel.TotalZcMoney;
                                supplyBalance.HsMoney = _hsSummaryModel.BalanceMoney;
                                supplyBalance.HsType = _hsSummaryModel.HsTypeCode;
                                supplyBalance.ProductList =
                                    new List<SupplyBalanceProduct>(_hsSummaryModel.ObservedHsProducts.Count);
                                foreach (HsProduct hsProduct in _hsSummaryModel.ObservedHsProducts)
                                {
                                    supplyBalance.ProductList.Add(new SupplyBalanceProduct
                                    {
                                        ProductName = hsProduct.Product.ProductName,
                                        SaleCount = hsProduct.Product.SaleCount,
                                        SaleMoney = hsProduct.Product.SaleMoney,
                                        SaleWeight = hsProduct.Product.SaleWeight,
                                        SupplyCount = hsProduct.Product.SupplyPackageCount,
                                        SupplyWeight = hsProduct.Product.SupplyWeight,
                                        SupplyMode = hsProduct.Product.SupplyMode,
                                        UnitDxFee = _hsSummaryModel.HsTypeCode == 2 ? Convert.ToDecimal(hsProduct.DxFee) : 0,
                                        SaleOrderCount = hsProduct.Product.SaleOrderCount,
                                        PackageSaleOrderCount = hsProduct.Product.PackageSaleOrderCount,
                                        PackageSaleCount = hsProduct.Product.PackageSaleCount,
                                        PackageSaleMoney = hsProduct.Product.PackageSaleMoney
                                    });
                                }

                                // SzList is filled only when counters exist, so a batch without
                                // counter fees prints without that list.
                                if (_hsSummaryModel.ObservedSupplierSzs.Count > 0)
                                {
                                    supplyBalance.SzList =
                                        new List<SupplyBalanceSz>(_hsSummaryModel.ObservedSupplierSzs.Count);
                                    foreach (var hsSz in _hsSummaryModel.ObservedSupplierSzs)
                                    {
                                        supplyBalance.SzList.Add(new SupplyBalanceSz
                                        {
                                            SzTypeName = hsSz.SzTypeName,
                                            PayMoney = hsSz.Money
                                        });
                                    }
                                }

                                supplyBalance.SupplyBatchCode = _hsSummaryModel.SupplyBatchCode;
                                supplyBalance.SupplierName = _supplier.SupplierName;
                                supplyBalance.SupplierCode = _supplier.SupplierCode;
                                supplyBalance.EmployeeName = TenantInfoCache.Employee.EmployeeName;
                                supplyBalance.EmployeeCode = TenantInfoCache.Employee.EmployeeCode;
                                supplyBalance.CarNo = _hsSummaryModel.CarNo;
                                supplyBalance.Description = desc;
                                PrintUtils.PrintSupplyBalance(supplyBalance,
                                    Convert.ToDecimal(result.Others["accountBalance"]), true);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }

                    // Removes the settled batch and its products from local storage, reloads the
                    // sale window for this supplier, and marks the batch's pending sale products
                    // with state 2.
                    void TmpFunc()
                    {
                        SupplyBatchService.DeleteById(postSupplyBalance.SupplyBatchId);
                        ProductService.DeleteBySupplyBatchId(postSupplyBalance.SupplyBatchId);
                        SaleWindow.Current.UpdateAndReloadAfterSupplyBatchChanged(_supplier.Id);
                        PendingSaleService.UpdatePendingSaleProductBatchStateByBatchId(postSupplyBalance.SupplyBatchId, 2);
                    }

                    // The cleanup is started without waiting, so the success message shows at
                    // once. Any exception inside it is not seen here.
                    Task.Run(TmpFunc);

                    #region 提示

                    new MessageWindow("核算成功！", false, false, this, MessageType.Success)
                        .ShowDialog();

                    #endregion

                    // Closes this dialog and its shade window through DoClose.
                    Close_Click(null, null);
                }
                else if (result.Code == "sync_batch.000001")
                {
                    #region 当核算单对应的订货单状态取消，同步该订单状态
                    
                    // This code means the order behind the batch has changed state on the server.
                    // The new state comes in Others["state"].
                    if (result.Others != null && result.Others.ContainsKey("state"))
                    {
                        var stateTmp = result.Others["state"];
                        try
                        {
                            var state = Convert.ToInt32(Convert.ToString(stateTmp));
                            // When the state is anything but 1, the local batch is dropped in the
                            // same way as on success, but the pending products get the server's
                            // state instead of 2.
                            if (1 != state)
                            {
                                void TmpFunc()
                                {
                                    SupplyBatchService.DeleteById(postSupplyBalance.SupplyBatchId);
                                    ProductService.DeleteBySupplyBatchId(postSupplyBalance.SupplyBatchId);
                                    SaleWindow.Current.UpdateAndReloadAfterSupplyBatchChanged(_supplier.Id);
                                    PendingSaleService.UpdatePendingSaleProductBatchStateByBatchId(postSupplyBalance.SupplyBatchId, state);
                                }

                                Task.Run(TmpFunc);
                            }
                        }
                        catch (Exception exception)
                        {
                            App.log.Error(exception.Message);
                            App.log.Error(exception.StackTrace);
                        }
                    }

                    #endregion
                    ByHttpClient.HandleErrorMessage(result, this, false);
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this, false);
                }
            }
            finally
            {
                // Runs on every path after the guard, including failures and after the window has
                // already closed. It hides the loader, reloads the list window through the cast
                // _owner, and clears _isOnHs so a new submit can start.
                LoadingWindow.Current.Hide();
                ((XjOrderListWindow) _owner).Reload();
                _isOnHs = false;
            }
        }

        /// <summary>
        /// 是否正在提交数据
        /// </summary>
        private volatile bool _isOnHs = false;
    }
}
