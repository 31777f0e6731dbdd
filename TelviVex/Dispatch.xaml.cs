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
            // The overlay stays up until GetDispatch reaches its end; it is cleared there even
            // when the request or parsing fails.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Not awaited: the constructor returns at once and the list fills in later.
            GetDispatch();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so the badge refreshes after returning from the cart.
            GetCart();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                HttpClient StrClient = new HttpClient();
                string content = "unid=" + App.pDeviceId;
                List<Dictionary<string, object>> dynamiclist;
                // Any network or parse failure is swallowed below, leaving the badge text
                // unchanged.
                string res = await StrClient.GetStringAsync(App.pUrl + "/getCart.aspx?" + content);
                dynamiclist = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(res);
                // Expects a non-empty array whose first row has CNT; short.Parse throws above
                // 32767, which the catch also hides.
                int qtyind = short.Parse(dynamiclist[0]["CNT"].ToString());

                cart.Text = "" + qtyind;
            }
            catch { }
        }
        private async void GetDispatch()
        {
            try
            {
                HttpClient StrClient = new HttpClient();
                string content = "unid=" + App.pDeviceId;
                content += "&option=summary";
                List<DispDet> StrDetail;
                string res = await StrClient.GetStringAsync(App.pUrl + "/getDispatch.aspx?" + content);
                StrDetail = JsonConvert.DeserializeObject<List<DispDet>>(res);
                // An empty array shows the no-dispatch frame instead of the list; a null result
                // throws and shows neither.
                if (StrDetail.LongCount() != 0)
                {
                    lstDisp.ItemsSource = StrDetail;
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
            DispDet itm = e.Item as DispDet;
            // Assumes every list item is a DispDet.
            await Navigation.PushAsync(new DispatchDetail(itm.VCHKEY, itm.VCHNO));
        }

    }
}
