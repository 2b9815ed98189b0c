// Stand-in for the ResXLocalizer package: the app only imports its namespace (RGPopupPage.2.xaml.cs) and calls nothing
// in it, so it holds one empty type that makes the namespace exist.
namespace ResXLocalizer
{
    public static class Localizer
    {
    }
}
