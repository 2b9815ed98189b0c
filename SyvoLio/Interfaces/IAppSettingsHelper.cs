/*
 * Declares a platform helper: a bool notification status query and opening app settings.
 */
namespace SyvoLio.Interfaces
{
    public interface IAppSettingsHelper
    {
        bool GettNotificationStatus();

        void OpenAppSettings();
    }
}
