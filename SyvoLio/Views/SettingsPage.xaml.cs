/*
 * Keeps the settings screen's biometric switch and notification text in step with stored app
 * properties and device state. The constructor restores the switch from the Is_Biometric_On
 * property, then checks on the main thread whether fingerprint hardware is available, which
 * enables or disables the switch and records Is_Biometric_Available. While the page is shown it
 * listens for UpdatePage messages to refresh the notification labels and recheck biometrics, and
 * it stops listening when it disappears.
 */
using SyvoLio.Interfaces;
using SyvoLio.Resources;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using Plugin.Fingerprint;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SyvoLio.Views
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            // iOS padding for iPhone X/XS/XR
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // The key only exists once biometrics were turned on, so a missing key leaves the
            // switch in its default state.
            if (Application.Current.Properties.ContainsKey("Is_Biometric_On"))
            {
                biomeric_switch.IsToggled = (bool) Application.Current.Properties["Is_Biometric_On"];
            }
            Device.BeginInvokeOnMainThread(async () => await CheckBiometricOption());
        }

        private void BiometricSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Off is stored by removing the key rather than writing false, so readers treat a
            // missing key as off.
            if (e.Value)
                Application.Current.Properties["Is_Biometric_On"] = true;
            else if (Application.Current.Properties.ContainsKey("Is_Biometric_On"))
                Application.Current.Properties.Remove("Is_Biometric_On");

            Application.Current.SavePropertiesAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ExtensionUtility.isMasterPageOpened = true;
            // The handler asks the platform service for the notification status afresh instead of
            // the view model, then rechecks biometrics on the main thread.
            MessagingCenter.Subscribe<string>(this, "UpdatePage", (sender) =>
            {
                var isEnable = DependencyService.Get<IAppSettingsHelper>().GettNotificationStatus();
                UpdateState(isEnable);

                Device.BeginInvokeOnMainThread(async () => await CheckBiometricOption());
            });
            if (BindingContext is SettingsPageViewModel vm)
            {
                var isEnable = vm.GetNotificationState();
                UpdateState(isEnable);
            }
        }

        public void UpdateState(bool isEnable)
        {
            notificationTxtLbl.Text = isEnable ? AppResources.To_Turn_Off : AppResources.To_Turn_On;
            notificationTxtMsg.Text = isEnable ? AppResources.App_Notifications_On : AppResources.App_Notifications_Off;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ExtensionUtility.isMasterPageOpened = false;
            // Paired with the subscription in OnAppearing, so messages update the page only while
            // it is shown.
            MessagingCenter.Unsubscribe<string>(this, "UpdatePage");
        }

        private void BioMetricSwitch_Tapped(object sender, EventArgs e)
        {
            // A missing availability flag, as cleared by CheckBiometricOption, means the device
            // can't use biometrics, so tapping the switch shows a toast explaining this instead.
            if(!Application.Current.Properties.ContainsKey("Is_Biometric_Available") 
                && BindingContext is SettingsPageViewModel vm)
            {
                vm.ShowToast(AppResources.Configure_Device_Settings);
            }
        }

        public async Task CheckBiometricOption()
        {
            var isFingerprintAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);

            biomeric_switch.IsEnabled = isFingerprintAvailable;

            if (isFingerprintAvailable)
            {
                Application.Current.Properties["Is_Biometric_Available"] = true;
                await Application.Current.SavePropertiesAsync();
            }
            else
            {
                Application.Current.Properties.Remove("Is_Biometric_Available");
            }
        }
    }
}
