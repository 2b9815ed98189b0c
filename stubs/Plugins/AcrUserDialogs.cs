// Stand-in for Acr.UserDialogs (IUserDialogs, UserDialogs.Instance): nothing is drawn; it records the loading texts
// it was asked to show and whether a loading indicator is up.
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);

        void HideLoading();
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        // Every text passed to ShowLoading, in order.
        public static List<string> LoadingTexts { get; } = new List<string>();

        public static bool IsLoading { get; private set; }

        public static object Activity { get; private set; }

        public static void Init(object activity)
        {
            Activity = activity;
        }

        public void ShowLoading(string title = null)
        {
            lock (LoadingTexts)
            {
                LoadingTexts.Add(title);
            }
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
        }
    }
}
