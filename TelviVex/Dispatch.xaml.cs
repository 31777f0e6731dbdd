/*
 * Shows the device's dispatch summaries fetched from the server, plus a cart count badge. The
 * constructor shows a busy popup and starts the dispatch load, which hides the popup when it
 * finishes or fails. Every appearance re-reads the cart count. Tapping a row opens its detail
 * page, and the cart button opens the cart modally.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dispatch : ContentPage
    {
        public Dispatch()
        {
            InitializeComponent();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Not awaited, so the constructor returns while the request is still running.
            GetDispatch();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so the badge updates after returning from the cart page.
            GetCart();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                HttpClient client = new HttpClient();
                string query = "unid=" + App.pDeviceId;
                List<Dictionary<string, object>> rows;
                string json = await client.GetStringAsync(App.pUrl + "/getCart.aspx?" + query);
                rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                // Only the first row's CNT is read, parsed as a short. An empty list, a missing
                // key or a non-numeric value throws, and the empty catch leaves the label
                // unchanged.
                int count = short.Parse(rows[0]["CNT"].ToString());

                cart.Text = "" + count;
            }
            catch { }
        }
        private async void GetDispatch()
        {
            try
            {
                HttpClient client = new HttpClient();
                string query = "unid=" + App.pDeviceId;
                query += "&option=summary";
                List<DispDet> dispatches;
                string json = await client.GetStringAsync(App.pUrl + "/getDispatch.aspx?" + query);
                dispatches = JsonConvert.DeserializeObject<List<DispDet>>(json);
                // A non-empty list is shown. An empty list shows the nocart message instead.
                if (dispatches.LongCount() != 0)
                {
                    lstDisp.ItemsSource = dispatches;
                    lstDisp.IsVisible = true;
                    nocart.IsVisible = false;
                }
                else
                {
                    lstDisp.IsVisible = false;
                    nocart.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Network and parse failures land here. The popup is still hidden below because
                // nothing is rethrown.
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }
        private async void LstDisp_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            DispDet dispatch = e.Item as DispDet;
            // The tapped row's VCHKEY and VCHNO are what the detail page receives.
            await Navigation.PushAsync(new DispatchDetail(dispatch.VCHKEY, dispatch.VCHNO));
        }

    }
}
