/*
 * Keeps one loading window reachable through the static Current. A new instance closes any
 * previous one, it can be shown only with an owner, hiding detaches that owner, and closing clears
 * Current.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MyLoadingLib;

namespace NordeTec.confirm.window
{
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public static LoadingWindow Current;
        public LoadingWindow()
        {
            if (Current != null)
            {
                // 异常情况 关一下
                Current.Close();
            }
            InitializeComponent();

            Current = this;
        }

        [Obsolete]
        public new void Show()
        {
            // Always throws, so callers must use Show(Window owner).
            throw new NotSupportedException();
        }

        public new void Hide()
        {
            base.Hide();
            this.Owner = null;
        }

        public new void Close()
        {
            Current = null;
            base.Close();
        }

        public void Show(Window owner)
        {
            this.Owner = owner;
            base.Show();
        }
    }
}
