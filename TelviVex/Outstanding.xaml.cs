/*
 * Shows the outstanding bills for this device. The constructor shows a busy overlay and starts a
 * fetch that downloads a JSON bill list for App.pDeviceId and binds it to the list view. It also
 * totals the balances into a rupee label marked Cr or Db. The overlay is cleared whether the fetch
 * succeeds or fails. Tapping a bill opens its dispatch details unless its type has none.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Net.Http;
using Xamarin.Forms.PlatformConfiguration;
using System.Linq;
using Newtonsoft.Json;
using System.Globalization;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Outstanding : ContentPage
    {
        public Outstanding()
        {
            InitializeComponent();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // GetOs is async void and not awaited, so the constructor returns before data arrives;
            // GetOs reports its own errors.
            GetOs();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void GetOs()
        {
            try
            {
                var httpClient = new HttpClient();
                var strParameter = "unid=" + App.pDeviceId;
                var Response = await httpClient.GetStringAsync(App.pUrl + "/getOs.aspx?" + strParameter);

                List<DispDet> bills = JsonConvert.DeserializeObject<List<DispDet>>(Response);
                lstOs.ItemsSource = bills;
                if (bills.LongCount() > 0)
                {

                    float total = bills.Sum(c => c.BALAMT);

                    var cultureInfo = new CultureInfo("en-IN");
                    cultureInfo.NumberFormat.CurrencySymbol = "₹";
                    cultureInfo.NumberFormat.CurrencyGroupSeparator = ",";


                    // With the minus sign blanked, a negative total prints as a plain amount and
                    // the suffix below carries the sign instead.
                    cultureInfo.NumberFormat.NegativeSign = "";
                    string totalText = string.Format(cultureInfo, "{0:c}", total);
                    // A zero total is not above zero, so it is labelled " Db".
                    totalText += total > 0 ? " Cr" : " Db";
                    totos.Text = totalText;
                    nodet.IsVisible = false;
                    lstOs.IsVisible = true;
                    btotos.IsVisible = true;
                }
                else
                {
                    lstOs.IsVisible = false;
                    nodet.IsVisible = true;
                    btotos.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
            finally
            {
                // This runs after success, or after the error alert is dismissed.
                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
            }
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

        private async void LstOs_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            DispDet vItem = e.Item as DispDet;
            // Types starting with B, A, G or 0 have no detail page. TYPE must be non-empty for
            // Substring(0, 1).
            if (vItem.TYPE.Substring(0, 1) == "B" || vItem.TYPE.Substring(0, 1) == "A" || vItem.TYPE.Substring(0, 1) == "G" || vItem.TYPE.Substring(0, 1) == "0")
            {
                await DisplayAlert(App.pTitle, "Details not available", "Ok");
            }
            else
            {
                await Navigation.PushAsync(new DispatchDetail(vItem.VCHKEY, vItem.VCHNO));
            }
        }



    }

}
