using SyvoLio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SyvoLio.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LogInKeepsTokensAndEmployeeIdAndShowsMenuWithTabs()
        {
            var master = Harness.LogIn();

            Assert.Equal("E10001", SecureStorage.GetAsync("EmployeeId").Result);
            Assert.False(string.IsNullOrEmpty(SecureStorage.GetAsync("access_token").Result));
            Assert.True(App.IsUserLoggedIn);
            Assert.IsType<TabbarPage>(((NavigationPage)master.Detail).CurrentPage);
        }
    }
}
