/*
 * Declares a Xamarin.Forms content page whose constructor runs no code.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
        }
    }
}
