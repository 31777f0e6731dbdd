/*
 * Builds the tabbed page defined in its XAML, then moves the Android tab bar to the bottom and
 * sets fixed colors for unselected and selected tabs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : TabbedPage
    {
        public Dashboard()
        {
            InitializeComponent();

            // This is an Android-specific setting, so other platforms keep their default tab
            // placement.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            UnselectedTabColor = Color.FromHex("#AFB3B2");
            SelectedTabColor = Color.FromHex("#4e2ba0");
        }
    }
}
