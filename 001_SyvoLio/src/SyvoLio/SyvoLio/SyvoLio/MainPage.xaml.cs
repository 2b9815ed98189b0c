using Xamarin.Forms;

namespace SyvoLio
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
        }
    }
}
