using System.Windows;
using System.Windows.Input;
using log4net.Repository.Hierarchy;

namespace NordeTec.hs.window
{
	/// <summary>
	/// HsHelpWindow.xaml 的交互逻辑
	/// </summary>
	public partial class HsHelpWindow : Window
	{
		public HsHelpWindow(Window owner)
		{
			InitializeComponent();
			Owner = owner;
		}

		/// <summary>
		/// 单击遮罩层关闭当前弹窗
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			// The window closes only when the shade grid itself was clicked; clicks on the content
			// inside it do not.
			if (Equals(e.Source, ShadowGrid))
			{
				Close();
				Owner.Activate();
			}
		}
	}
}
