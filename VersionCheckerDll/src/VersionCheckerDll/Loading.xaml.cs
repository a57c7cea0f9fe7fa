using System.Windows;

namespace VersionCheckerDll
{
	/// <summary>
	/// Interaction logic for Loading.xaml
	/// </summary>
	public partial class Loading : Window
	{
		public Loading()
		{
			// Loads the XAML and assigns UpdateText, so status text works only afterwards.
			this.InitializeComponent();
		}
	}
}
