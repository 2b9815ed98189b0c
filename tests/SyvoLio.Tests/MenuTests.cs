using System.Reflection;
using System.Text.Json.Nodes;
using System.Windows.Input;
using Android.App;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using SyvoLio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;
using Page = Xamarin.Forms.Page;

namespace SyvoLio.Tests
{
    public class MenuTests
    {
        // Logs in, waits until the home answer reached the menu and shows the given tab.
        static MasterPage LogIn(string user = "jordan", string password = "Jordan#2026", int tab = 2)
        {
            var master = Harness.LogIn(user, password);
            var tabbar = (TabbarPage)((NavigationPage)master.Detail).CurrentPage;
            var vm = (TabbarPageViewModel)tabbar.BindingContext;
            Assert.True(Harness.WaitUntil(() => vm.HomeItemsSource?.Count > 0 && !Acr.UserDialogs.UserDialogs.IsLoading, 30), "no home answer");
            tabbar.CurrentPage = tabbar.Children[tab];
            return master;
        }

        static ListView Drawer(MasterPage master) =>
            (ListView)typeof(MasterPage).GetField("navigationDrawerList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(master);

        static List<string> Entries(MasterPage master) => ((IEnumerable<MasterPageList>)Drawer(master).ItemsSource).Select(e => e.Title).ToList();

        // Opens the drawer and taps the entry with that title; returns the page shown then.
        static T Open<T>(MasterPage master, string title) where T : Page
        {
            master.IsPresented = true;
            var cell = (ViewCell)Drawer(master).TemplatedItems[Entries(master).IndexOf(title)];
            Tap(((StackLayout)cell.View).Children[0]);
            Assert.True(Harness.WaitUntil(() => Harness.Shown is T), $"{title}: {Harness.Shown}");
            return (T)Harness.Shown;
        }

        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));

        static void Tap(Element view) => All(view).OfType<TapGestureRecognizer>().First().SendTapped(view);

        // Taps what on the page runs that command (a tap recognizer or an image button).
        static void Press(Page page, ICommand command)
        {
            var element = All(page).First(e => (e as TapGestureRecognizer)?.Command == command || (e as ImageButton)?.Command == command || (e as Button)?.Command == command);
            if (element is TapGestureRecognizer tap)
                tap.SendTapped(tap.Parent);
            else if (element is ImageButton image)
                image.SendClicked();
            else
                ((Button)element).SendClicked();
        }

        static string Text(Label label) => label.FormattedText == null ? label.Text : string.Concat(label.FormattedText.Spans.Select(s => s.Text));

        static string Texts(Element e) => string.Join("|", All(e).OfType<Label>().Select(Text));

        // The page is gone and the tabs show again at the tab that was open.
        static void AssertBackAtTab(MasterPage master, int tab)
        {
            Assert.True(Harness.WaitUntil(() => (master.Detail as NavigationPage)?.CurrentPage is TabbarPage), $"{Harness.Shown}");
            var tabbar = (TabbarPage)((NavigationPage)master.Detail).CurrentPage;
            Assert.Equal(tab, tabbar.Children.IndexOf(tabbar.CurrentPage));
        }

        static JsonArray Posted(string what)
        {
            using var http = new HttpClient();
            return JsonNode.Parse(http.GetStringAsync(Harness.ServerAddress + "/stub/state").Result)[what].AsArray();
        }

        [Theory]
        [InlineData("jordan", "Jordan#2026", "1200 Harbor Street|Apt 4B|Portland, OR 97201-1234", "Email|jordan.rivera@example.com|Mobile Phone|(503) 555-0142",
            "Home|(503) 555-0199|Work Phone|(503) 555-0100, Ext 215")]
        [InlineData("casey", "Casey#2026", "88 Elm Avenue|Columbus, OH 43004", "Email|casey.morgan@example.com|Mobile Phone|(614) 555-0177", "")]
        public void MyProfileShowsAddressEmailAndFormattedPhonesAndCloseGoesBackToTheTab(string user, string password, string address, string emailMobile, string phones)
        {
            var master = LogIn(user, password);

            var page = Open<ProfilePage>(master, "My Profile");

            var card = page.FindByName<StackLayout>("sl_Card1");
            Assert.True(Harness.WaitUntil(() => Texts(card.Children[0]) == emailMobile && Texts(card.Children[1]) == phones), Texts(card));
            Assert.Equal(address, Texts(All(page).OfType<StackLayout>().First(s => BindableLayout.GetItemsSource(s) is IEnumerable<string>)));
            Press(page, ((ProfilePageViewModel)page.BindingContext).CloseCommand);
            AssertBackAtTab(master, 2);
        }
    }
}
