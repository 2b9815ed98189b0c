// Stand-in for Plugin.Toast (CrossToastPopUp, IToastPopUp, ToastLength): nothing is drawn; each toast is recorded.
using System.Collections.Generic;
using Plugin.Toast.Abstractions;

namespace Plugin.Toast.Abstractions
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public interface IToastPopUp
    {
        void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short);
    }
}

namespace Plugin.Toast
{
    public class CrossToastPopUp : IToastPopUp
    {
        public static IToastPopUp Current { get; set; } = new CrossToastPopUp();

        // Every toast shown, in order.
        public static List<(string Message, ToastLength Length)> Shown { get; } = new List<(string, ToastLength)>();

        public void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short)
        {
            lock (Shown)
            {
                Shown.Add((message, toastLength));
            }
        }
    }
}
