/*
 * Login page that keeps content within the iOS safe area and shows its biometric button only when
 * enabled.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SyvoLio.Views
{
	public partial class LoginPage : ContentPage
	{
		public LoginPage()
		{
			InitializeComponent();
			On<iOS>().SetUseSafeArea(true);
		}

		protected override void OnAppearing()
		{
			// Only the key's presence counts, not its stored value, and it is rechecked on every
			// appearance.
			buttonBiometric.IsVisible = Application.Current.Properties.ContainsKey("Is_Biometric_On");
			base.OnAppearing();
		}
	}
}
