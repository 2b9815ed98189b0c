/*
 * Removes all cookies, including session cookies, from the WebView cookie store and flushes the
 * change to persistent storage.
 */
using Android.Webkit;
using SyvoLio.Interfaces;

namespace SyvoLio.Droid
{
    public class IClearCookiesImplementation : IClearCookies
    {
        public void Clear()
        {
            var cookieManager = CookieManager.Instance;
            cookieManager.RemoveAllCookie();
            cookieManager.RemoveSessionCookie();
            cookieManager.Flush();
        }
    }
}
