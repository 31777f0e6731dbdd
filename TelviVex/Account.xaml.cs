/*
 * Fills the account page each time it appears: one request gets this device's cart count for the
 * cart label, and another gets flags that decide which menu entries are listed. Both requests are
 * keyed by App.pDeviceId and run as async void calls that nothing waits on, so they can finish in
 * either order and after OnAppearing returns. Tapping a menu entry opens the page matching its
 * code as a modal, and the back button asks before closing the app.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Account : ContentPage
    {        
        public Account()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            GetCart();
            GetMenu();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                var client = new HttpClient();
                string mRoute = "unid=" + App.pDeviceId;
                var cartlist = await client.GetStringAsync(App.pUrl + "/getCart.aspx?" + mRoute);
                var list = JsonConvert.DeserializeObject<List<Dictionary<string, Object>>>(cartlist);
                // Only the first row's CNT is read; an empty list, a missing key or a value
                // outside the Int16 range throws, and the empty catch leaves the label unchanged.
                var cnt = Int16.Parse(list[0]["CNT"].ToString());
                cart.Text = cnt.ToString();
            }
            catch (Exception ex) { }
        }
        private async void GetMenu()
        {
            try
            {
                var client = new HttpClient();
                string mRoute = "unid=" + App.pDeviceId;
                var chkUid = await client.GetStringAsync(App.pUrl + "/ChkUid.aspx?" + mRoute);
                var chklist = JsonConvert.DeserializeObject<List<Dictionary<string, Object>>>(chkUid);
                // The CCODE values given here are the ones LstMenu_ItemTapped switches on, so the
                // two lists must be kept in step.
                List<Tables> menu = new List<Tables>();
                menu.Add(new Tables() { CCODE = 1, NAME = "Booking" });
                menu.Add(new Tables() { CCODE = 2, NAME = "Dispatch" });
                // Only a value of exactly 1 adds the entry. A missing or other flag leaves it out,
                // and Booking and Dispatch are shown either way.
                if (chklist[0].TryGetValue("outstand", out var outstand) && outstand?.ToString() == "1")
                    menu.Add(new Tables() { CCODE = 3, NAME = "Outstanding" });
                if (chklist[0].TryGetValue("ledger", out var ledger) && ledger?.ToString() == "1")
                    menu.Add(new Tables() { CCODE = 4, NAME = "Ledger" });
                lstMenu.ItemsSource = menu;
            }
            catch (Exception ex)
            {
                // Unlike GetCart, failures here are shown to the user, and the list keeps whatever
                // source it had before.
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }
        protected override bool OnBackButtonPressed()
        {
            // The prompt is queued rather than awaited, so the handler can return at once.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await this.DisplayAlert(App.pTitle, "Do you want to exit?", "Yes", "No");
                if (answer)
                {
                    DependencyService.Get<TelviVex.Services.ICloseApplication>()?.closeApplication();
                }
            });
            // Returning true blocks the default back navigation; the app only closes on Yes and
            // when a close service is registered.
            return true;
        }        
        private async void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Items are the Tables built in GetMenu; a code with no case does nothing.
            switch ((e.Item as Tables).CCODE)
            {
                case 1:
                    await this.Navigation.PushModalAsync(new NavigationPage(new Booking()), false);
                    break;
                case 2:
                    await this.Navigation.PushModalAsync(new NavigationPage(new Dispatch()), false);
                    break;
                case 3:
                    await this.Navigation.PushModalAsync(new NavigationPage(new Outstanding()), false);
                    break;
                case 4:
                    await this.Navigation.PushModalAsync(new NavigationPage(new Ledger()), false);
                    break;
            }
        }
    }
}
