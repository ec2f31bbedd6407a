/*
 * Runs a stock count for one supplier. Choosing a supplier loads its Normal-state products as
 * tiles, clicking a tile opens a popup to enter a count, and submitting posts only products whose
 * AfterCount is set. The print checkbox is restored from the print_pd setting and saved back to
 * it. A successful submit can print the returned Inventory, shows a success message and closes the
 * window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.inventory.control;
using NordeTec.inventory.model;
using NordeTec.print.model;
using NordeTec.print.utils;
using NordeTec.product.service;
using NordeTec.supply.model;
using NordeTec.supply.service;

namespace NordeTec.inventory.window
{
    /// <summary>
    /// 盘点窗口：选择货主，逐个商品录入盘点数量后提交
    /// </summary>
    public partial class InventoryWindow : Window
    {
        /// <summary>
        /// 当前货主的盘点商品
        /// </summary>
        private List<InventoryProduct> _inventoryProducts = new List<InventoryProduct>();
        private volatile bool _isOnSubmit;

        public InventoryWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            SupplierComboBox.ItemsSource = SupplierService.SelectAll();
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Setting index 0 fires SelectionChanged, which loads the first supplier's products.
            if (SupplierComboBox.Items.Count > 0) SupplierComboBox.SelectedIndex = 0;
            PrintCheckBox.IsChecked = PrintConfig.IsPrintFunc("print_pd");
            // Handlers are attached after IsChecked is restored, so restoring the saved value does
            // not write it back.
            PrintCheckBox.Checked += PrintCheckBox_OnChecked;
            PrintCheckBox.Unchecked += PrintCheckBox_OnUnchecked;
        }

        private void PrintCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            PrintConfig.Set("print_pd", "1");
        }

        private void PrintCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            PrintConfig.Set("print_pd", "0");
        }

        /// <summary>
        /// 切换货主：读取该货主在售批次的商品，未提交的盘点数量不保留
        /// </summary>
        private void SupplierComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var supplier = SupplierComboBox.SelectedItem as Supplier;
            // With no selected supplier the tiles are cleared instead of querying.
            _inventoryProducts = supplier == null
                ? new List<InventoryProduct>()
                : ProductService.SelectAllInventoryProducts(supplier.Id, OrderStateEnum.Normal);
            // A List does not notify changes, so each new list is assigned to ItemsSource again.
            ProductItemsControl.ItemsSource = _inventoryProducts;
        }

        /// <summary>
        /// 点击商品块：录入盘点数量，确认后商品块显示并标记盘点数量
        /// </summary>
        private void InventoryProductWidget_OnClick(object sender, RoutedEventArgs e)
        {
            // Cast directly: the click must come from an InventoryProductWidget, or the cast
            // throws.
            var widget = (InventoryProductWidget)e.OriginalSource;
            new InventoryProductPopupWindow(widget.Product, this, null, null).ShowDialog();
        }

        /// <summary>
        /// 提交盘点
        /// </summary>
        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            // A product left uncounted has a null AfterCount and is skipped. A count of 0 is still
            // sent. Example: three tiles with two counted produce two PostInventoryItem entries.
            var countedProducts = _inventoryProducts.Where(p => p.AfterCount != null).ToList();
            if (countedProducts.Count == 0)
            {
                new MessageWindow("请先盘点商品！", false, false, this, MessageType.Info).ShowDialog(false, true);
                return;
            }

            // Checked after the empty check, so the "count first" message shows even while a
            // submit is running.
            if (_isOnSubmit) return;
            _isOnSubmit = true;
            var isSuccess = false;
            try
            {
                var postInventory = new PostInventory
                {
                    ProductList = countedProducts.Select(p => new PostInventoryItem
                    {
                        ProductId = p.Id,
                        InventoryAfter = p.AfterCount
                    }).ToList(),
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(DescriptionTextBox.Text)
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Post<Inventory>("/tenant/inventories", postInventory));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    isSuccess = true;
                    if (PrintCheckBox.IsChecked == true && PrintUtils.CanPrint(this))
                    {
                        // Printing needs both the checkbox and PrintUtils.CanPrint; it prints the
                        // Inventory returned by the server, not the local list.
                        PrintUtils.PrintInventory(result.Data, true);
                    }
                    new MessageWindow("盘点成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
                // Closes only on success, after the flag is reset. On failure the window and the
                // entered counts remain.
                if (isSuccess) Close();
            }
        }
    }
}
