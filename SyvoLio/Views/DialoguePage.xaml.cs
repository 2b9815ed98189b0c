/*
 * Code-behind for a reusable Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialoguePage : ContentView
    {
        public DialoguePage()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
