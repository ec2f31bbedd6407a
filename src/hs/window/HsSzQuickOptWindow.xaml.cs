/*
 * Adds and deletes expense records for one supply batch while a DoHsXjOrderWindow settlement is
 * open. The window edits the caller's collection directly. After each add or delete that the
 * server confirms, it reports the single HsSz to the owner through AddSz or RemoveSz and
 * recomputes the count and total in the summary model. A shared _isOnOpt flag keeps adds and
 * deletes from overlapping. ShowDialog and DoClose use the shade-window chain, so the original
 * owner stays reachable as Owner.Owner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.hs.model;
using NordeTec.main.window;
using NordeTec.sz.model;
using NordeTec.sz.service;

namespace NordeTec.hs.window
{
    /// <summary>
    /// 核算时添加、删除批次的费用支出；每次变动经 owner 的 AddSz/RemoveSz 计入核算一次
    /// </summary>
    public partial class HsSzQuickOptWindow : Window
    {
        /// <summary>
        /// Kept separately because ShowDialog later replaces Owner with the shade, and
        /// AddSz/RemoveSz must still reach the settlement window.
        /// </summary>
        private readonly DoHsXjOrderWindow _owner;
        private readonly string _supplyBatchId;
        /// <summary>
        /// The caller's instance, not a copy: adds and removes here are visible to any other holder
        /// of the collection.
        /// </summary>
        private readonly ObservableCollection<HsSz> _hsSzs;
        private readonly HsSzQuickSummaryModel _summaryModel = new HsSzQuickSummaryModel();
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// 是否正在提交
        /// </summary>
        private volatile bool _isOnOpt = false;

        public HsSzQuickOptWindow(DoHsXjOrderWindow owner, string supplyBatchId, ObservableCollection<HsSz> hsSzs)
        {
            InitializeComponent();
            Owner = _owner = owner;
            _supplyBatchId = supplyBatchId;
            _hsSzs = hsSzs;
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // Example: with BasicFontSize 14, the window is 700 by 392.
            Width = fontSize * 50;
            Height = fontSize * 28;
            SzTypeComboBox.ItemsSource = SzService.SelectSzTypes();
            SzTypeComboBox.SelectedIndex = 0;
            PayModeComboBox.ItemsSource = new List<PayModeEnum> { PayModeEnum.XJ, PayModeEnum.WZF, PayModeEnum.ZFB, PayModeEnum.YLK };
            PayModeComboBox.SelectedIndex = 0;
            SzListView.ItemsSource = _hsSzs;
            SummaryDockPanel.DataContext = _summaryModel;
            // The starting summary counts any expenses already in the collection.
            ResetSummary();
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// 关闭本身及遮罩
        /// </summary>
        private void DoClose()
        {
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Escape)) DoClose();
        }

        /// <summary>
        /// 笔数和合计
        /// </summary>
        private void ResetSummary()
        {
            _summaryModel.Count = _hsSzs.Count;
            // Example: expenses of 12.5 and 7.25 give Count 2 and TotalMoney 19.75.
            _summaryModel.TotalMoney = MathCalculateUtil.Round(_hsSzs.Sum(s => s.Money), 2);
        }

        /// <summary>
        /// 添加支出
        /// </summary>
        private async void Add_Click(object sender, RoutedEventArgs e)
        {
            var szType = SzTypeComboBox.SelectedItem as SupplierSzType;
            if (szType == null)
            {
                new MessageWindow("请选择支出类型！", false, false, this).ShowDialog();
                return;
            }
            var moneyText = InputCheck.MakeDecimalValue(MoneyTextBox.Text);
            // Text that yields nothing becomes 0. The amount is rounded to two places before the
            // zero check, so 0.004 becomes 0.00 and is rejected.
            var money = string.IsNullOrWhiteSpace(moneyText) ? 0 : MathCalculateUtil.Round(Convert.ToDecimal(moneyText), 2);
            if (money <= 0)
            {
                new MessageWindow("请填写金额！", false, false, this).ShowDialog();
                MoneyTextBox.Focus();
                return;
            }
            // Checked after validation, so invalid input still gets its message. A valid click
            // during a running add or delete is silently dropped.
            if (_isOnOpt) return;
            _isOnOpt = true;
            try
            {
                var postSupplierSz = new PostSupplierSz
                {
                    SupplyBatchId = _supplyBatchId,
                    SzTypeId = szType.Id,
                    PayMoney = money,
                    PayModes = (string)PayModeComboBox.SelectedValue
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Post<SupplierSz>("/tenant/supplier-szs", postSupplierSz));
                LoadingWindow.Current.Hide();
                // Data must also be present, because its Id becomes SzId, which is the only key
                // used later to delete the record.
                if (result.Code == "1" && result.Data != null)
                {
                    // SzNameWithMoney joins the type name and the amount with exactly two
                    // decimals. Example: an amount of 20 gives "<type name>:20.00".
                    var hsSz = new HsSz
                    {
                        SzId = result.Data.Id,
                        SzTypeId = szType.Id,
                        SzTypeName = szType.SzTypeName,
                        SzNameWithMoney = szType.SzTypeName + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2),
                        Money = money,
                        PayModes = postSupplierSz.PayModes
                    };
                    _hsSzs.Add(hsSz);
                    // The local list is updated first and the owner is told once per record; then
                    // the summary is recomputed.
                    _owner.AddSz(hsSz);
                    ResetSummary();
                    // The amount is cleared only on success, so after a failure the entered text
                    // stays for a retry.
                    MoneyTextBox.Text = "";
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnOpt = false;
            }
        }

        /// <summary>
        /// 删除支出
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var hsSz = ((Button)sender).Tag as HsSz;
            // The busy check here only avoids opening the confirmation. DoRemove checks again
            // because an add may start while the dialog is open.
            if (hsSz == null || _isOnOpt) return;
            var confirmWindow = new MessageWindow("确认删除该支出吗？", true, false, this, MessageType.Info);
            confirmWindow.ConfirmButtonClick += () => { DoRemove(hsSz); };
            confirmWindow.ShowDialog();
        }

        private async void DoRemove(HsSz hsSz)
        {
            if (_isOnOpt) return;
            _isOnOpt = true;
            try
            {
                LoadingWindow.Current.Show(this);
                // The server record is identified only by the SzId captured when the expense was
                // added.
                var result = await Task.Run(() => ByHttpClient.Delete<SupplierSz>("/tenant/supplier-szs", new PostSupplierSz { Id = hsSz.SzId }));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // 只在确实移出列表时计入一次
                    if (_hsSzs.Remove(hsSz))
                    {
                        _owner.RemoveSz(hsSz);
                    }
                    // Recomputed even when the item was no longer in the list, so the summary
                    // matches the collection.
                    ResetSummary();
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // Also runs after an exception, so the loading window and busy flag are always
                // reset.
                LoadingWindow.Current.Hide();
                _isOnOpt = false;
            }
        }
    }
}
