using Xamarin.Forms;

namespace SyvoLio.Views
{
    public partial class ViewStatementPage : ContentPage
    {
        public ViewStatementPage()
        {
            InitializeComponent();
        }
    }
}
