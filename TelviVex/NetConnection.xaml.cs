using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    /// <summary>
    /// Shown when the service cannot be reached; Retry returns to the page that could not load, or
    /// starts the app again.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetConnection : ContentPage
    {
        private readonly Page returnPage;

        public NetConnection()
        {
            InitializeComponent();
        }

        public NetConnection(Page page) : this()
        {
            returnPage = page;
        }

        private void Retry_Clicked(object sender, EventArgs e)
        {
            if (returnPage == null)
                Application.Current.MainPage = new MainPage();
            else
                // A page that sat in a NavigationPage goes back with it.
                Application.Current.MainPage = returnPage.Parent as Page ?? returnPage;
        }
    }
}
