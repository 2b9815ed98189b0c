using Xamarin.Forms;

namespace SyvoLio.Utility.CustomControl
{
    /// <summary>
    /// Web view for the HTML body of a message.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
