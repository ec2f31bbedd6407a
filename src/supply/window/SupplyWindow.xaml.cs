/*
 * Edits the line items of one supplier's supply document, either a new one or an existing one.
 * _supply is null in new mode throughout. A product picker reports each selection change to
 * ProductSelected, which adds or removes a row. UpdateTotalMoney recomputes row and grand totals
 * after each row change or cell edit. Submit validates the quantities, numbers the rows, and POSTs
 * a new document or PUTs an existing one. On success it reloads an owning SupplierOrderWindow and
 * closes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using NordeTec.common;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.product.model;
using NordeTec.result;
using NordeTec.supply.model;

namespace NordeTec.supply.window
{
    /// <summary>
    /// 上架单：选择货主的商品资料，逐行填件数或重量和售价，提交为上架单 (新上架，或修改已有的上架单)
    /// </summary>
    public partial class SupplyWindow : Window
    {
        /// <summary>
        /// Its Id goes to the picker and the request body; its name appears in the title.
        /// </summary>
        private readonly Supplier _supplier;
        /// <summary>
        /// 修改的上架单 (新上架为 null)
        /// </summary>
        private readonly Supply _supply;
        /// <summary>
        /// Rows bound to ItemListView. In edit mode these start as the loaded supply's own
        /// ProductList items.
        /// </summary>
        private readonly ObservableCollection<SupplyItem> _observedItems = new ObservableCollection<SupplyItem>();
        /// <summary>
        /// Set while a submit request is in flight; a repeated click returns.
        /// </summary>
        private volatile bool _isOnSubmit;
        /// <summary>
        /// Used only in new mode: created once, hidden rather than closed, and closed together with
        /// this window.
        /// </summary>
        private SupplyProductWindow _supplyProductWindow;

        /// <summary>
        /// 新上架
        /// </summary>
        public SupplyWindow(Window owner, Supplier supplier) : this(owner, supplier, null)
        {
        }

        /// <summary>
        /// 修改上架单 (从服务端读取的上架单)
        /// </summary>
        public SupplyWindow(Window owner, Supplier supplier, Supply supply)
        {
            InitializeComponent();
            Owner = owner;
            _supplier = supplier;
            _supply = supply;
            // Example title: "上架  货主:" followed by the supplier name for new, or the batch code
            // first for edit.
            TitleTextBlock.Text = (supply == null ? "上架" : "修改上架单  批次:" + supply.SupplyBatchCode) + "  货主:" + supplier.SupplierName;
            if (supply != null && supply.ProductList != null)
            {
                foreach (var supplyItem in supply.ProductList)
                {
                    _observedItems.Add(supplyItem);
                }
            }
            ItemListView.ItemsSource = _observedItems;
            // Computes totals for the rows loaded in edit mode; a new supply shows 0 items.
            UpdateTotalMoney();
        }

        /// <summary>
        /// 选择商品：新上架用 SupplyProductWindow；修改用 XGSupplyProductWindow，已有的商品预先选中，已产生数据的不能取消
        /// </summary>
        private void SelectProduct_Click(object sender, RoutedEventArgs e)
        {
            if (_supply == null)
            {
                // 同一个选择窗口：关闭时隐藏，再次选择时重新显示 (保留已选中的商品)
                if (_supplyProductWindow != null)
                {
                    _supplyProductWindow.DoShow();
                    return;
                }
                // The close callback hides the picker, so the next click re-shows it with its
                // selections kept.
                _supplyProductWindow = new SupplyProductWindow(this, _supplier.Id, ProductSelected, w => w.DoHide());
                _supplyProductWindow.ShowDialog();
                return;
            }
            // Rebuilt from the current rows on every click, so it reflects rows added or removed
            // since the last picker, keyed by template Id.
            var initMap = new Dictionary<string, WrapperProductTemplate>();
            foreach (var supplyItem in _observedItems)
            {
                var productTemplate = new ProductTemplate
                {
                    Id = supplyItem.ProductTemplateId,
                    ProductCode = supplyItem.ProductCode,
                    ProductName = supplyItem.ProductName,
                    ProductPackageName = supplyItem.ProductPackageName,
                    ProduceAddress = supplyItem.ProductProduceAddress,
                    ProductSpec = supplyItem.ProductSpec,
                    SupplyMode = supplyItem.SupplyMode
                };
                initMap[supplyItem.ProductTemplateId] = new WrapperProductTemplate(productTemplate)
                {
                    Selected = true,
                    DidData = supplyItem.ProductDidData == 1
                };
            }
            // Edit mode creates a fresh picker each time and closes it rather than hiding it.
            new XGSupplyProductWindow(this, _supplier.Id, initMap, ProductSelected, w => w.DoClose()).ShowDialog();
        }

        /// <summary>
        /// 选中的商品加一行，取消选中的去掉其行
        /// </summary>
        private void ProductSelected(WrapperProductTemplate wrapperProductTemplate)
        {
            var productTemplate = wrapperProductTemplate.ProductTemplate;
            // At most one row per template, found by template Id.
            var supplyItem = _observedItems.FirstOrDefault(i => i.ProductTemplateId == productTemplate.Id);
            // A selected product that already has a row, or a deselected one without a row,
            // changes nothing except the recomputed totals.
            if (wrapperProductTemplate.Selected && supplyItem == null)
            {
                _observedItems.Add(new SupplyItem
                {
                    ProductTemplateId = productTemplate.Id,
                    ProductCode = productTemplate.ProductCode,
                    ProductName = productTemplate.ProductName,
                    ProductPackageName = productTemplate.ProductPackageName,
                    ProductProduceAddress = productTemplate.ProduceAddress,
                    ProductSpec = productTemplate.ProductSpec,
                    SupplyMode = productTemplate.SupplyMode
                });
            }
            else if (!wrapperProductTemplate.Selected && supplyItem != null)
            {
                _observedItems.Remove(supplyItem);
            }
            UpdateTotalMoney();
        }

        private void ItemListView_OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Runs when an edited cell writes back to its row, so amounts follow the input.
            UpdateTotalMoney();
        }

        /// <summary>
        /// 每行金额 (按件：件数×件价，称重：重量×重量单价) 和合计
        /// </summary>
        private void UpdateTotalMoney()
        {
            decimal totalMoney = 0;
            foreach (var supplyItem in _observedItems)
            {
                // A null IsSupplyByPackage counts as by weight, and empty quantities or prices
                // count as 0. Example: 3 packages at 12.50 gives 37.50; 2.345 kg at 4.2 gives
                // 9.849, rounded to 9.85.
                supplyItem.TotalMoney = supplyItem.IsSupplyByPackage == true
                    ? MathCalculateUtil.Round(supplyItem.PackageCount.GetValueOrDefault() * supplyItem.PackagePrice.GetValueOrDefault(), 2)
                    : MathCalculateUtil.Round(supplyItem.SupplyWeight.GetValueOrDefault() * supplyItem.WeightPrice.GetValueOrDefault(), 2);
                // TotalMoney was set just above, so Value is present.
                totalMoney += supplyItem.TotalMoney.Value;
            }
            TotalMoneyTextBlock.Text = "共 " + _observedItems.Count + " 个商品    合计:" + totalMoney.RoundAsStringWithDecimalExactly(2);
        }

        /// <summary>
        /// 提交：新上架 POST，修改 PUT
        /// </summary>
        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (_isOnSubmit) return;
            if (_observedItems.Count == 0)
            {
                new MessageWindow("请先选择商品！", false, false, this).ShowDialog(false, true, 0);
                return;
            }
            // Validation runs before the flag is set. The first row with an empty, zero or
            // negative quantity shows a message and stops the submit.
            foreach (var supplyItem in _observedItems)
            {
                // 按件上架要填件数，称重上架要填重量
                var isByPackage = supplyItem.IsSupplyByPackage == true;
                if ((isByPackage ? supplyItem.PackageCount : supplyItem.SupplyWeight).GetValueOrDefault() <= 0)
                {
                    new MessageWindow("请填写商品[" + supplyItem.ProductName + "]的" + (isByPackage ? "件数" : "重量") + "！", false, false, this).ShowDialog(false, true, 0);
                    return;
                }
            }
            _isOnSubmit = true;
            try
            {
                // Px numbers rows 1, 2, 3 in their list order before sending.
                var px = 1;
                foreach (var supplyItem in _observedItems)
                {
                    supplyItem.Px = px++;
                }
                // Id stays null for a new supply.
                var supply = new Supply { Id = _supply?.Id, SupplierId = _supplier.Id, ProductList = _observedItems.ToList() };
                LoadingWindow.Current.Show(this);
                Result<Supply> result = await Task.Run(() => _supply == null
                    ? ByHttpClient.Post<Supply>("/tenant/supplies", supply)
                    : ByHttpClient.Put<Supply>("/tenant/supplies/" + _supply.Id, supply));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    new MessageWindow(_supply == null ? "上架成功！" : "修改成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                    // Only a SupplierOrderWindow owner is refreshed; other owners are just
                    // activated on close.
                    if (Owner is SupplierOrderWindow) ((SupplierOrderWindow)Owner).Reload();
                    DoClose();
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                // Hides again in case the request threw before the earlier Hide.
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new SupplyHelpWindow(this).ShowDialog();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void DoClose()
        {
            // Closes the hidden new-mode picker, if any, together with this window.
            _supplyProductWindow?.DoClose();
            ItemListView.ItemsSource = null;
            _observedItems.Clear();
            Owner.Activate();
            Close();
        }
    }
}
