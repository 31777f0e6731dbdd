/*
 * Shows the company's details and the current cart count on one page, with both fetched by HTTP
 * GET from App.pUrl and read from JSON. Company details load once, when the page is built, and
 * cart data reloads each time the page appears. The cart count comes from the CNT field of the
 * first returned row, and any error there is silently ignored. Each company contact label is
 * filled only when its value is not blank and is hidden otherwise. The back button asks the user
 * to confirm before closing the app.
 */
using TelviVex.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class More : ContentPage
    {
        public More()
        {
            InitializeComponent();
            // This is a fire-and-forget async void call, so the constructor returns before the
            // company details arrive and the labels fill in later.
            GetCompany();
        }
        protected override void OnAppearing()
        {
            // GetCart is async void and is not awaited, so base.OnAppearing runs before the count
            // comes back.
            GetCart();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                // The device id is the only key sent, so the server's count is per device.
                string query = "unid=" + App.pDeviceId;

                HttpClient httpClient = new HttpClient();
                string jsonResponse = await httpClient.GetStringAsync(App.pUrl + "/getCart.aspx?" + query);

                List<Dictionary<string, object>> deserializedCart = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonResponse);

                // The count is parsed as Int16. A value above 32767, a missing CNT key or an empty
                // list throws into the empty catch, which leaves the cart label as it was.
                Int32 pCnt = Int16.Parse(deserializedCart[0]["CNT"].ToString());

                cart.Text = pCnt.ToString();
            }
            catch (Exception)
            {
            }
        }
        private async void GetCompany()
        {
            Company vCompany;
            try
            {
                HttpClient httpClient = new HttpClient();

                string jsonResponse = await httpClient.GetStringAsync(App.pUrl + "/getCDet.aspx?");

                var deserializedCompany = JsonConvert.DeserializeObject<List<Company>>(jsonResponse);

                // Only the first company row is used. An empty list throws here, and the error is
                // shown instead of the details.
                vCompany = deserializedCompany.ElementAt<Company>(0);
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
                // Returning here is required because vCompany has not been assigned when the
                // request or the JSON parsing fails.
                return;
            }

            compname.Text = vCompany.COMPNAME;
            
            // A value that is null, empty or only whitespace hides the label rather than showing
            // an empty line.
            if (!string.IsNullOrWhiteSpace(vCompany.CONTACT))
            {
                FormattedString contactText = new FormattedString();

                contactText.Spans.Add(new Xamarin.Forms.Span
                {
                    Text = vCompany.CONTACT,
                    FontFamily = App.cNormalFont
                });

                addr.FormattedText = contactText;
                addr.LineBreakMode = LineBreakMode.WordWrap;
                addr.IsVisible = true;
            }
            else
            {
                addr.IsVisible = false;
            }


            if (!string.IsNullOrWhiteSpace(vCompany.TELNO1))
            {
                FormattedString telText = new FormattedString();

                telText.Spans.Add(new Xamarin.Forms.Span
                {
                    Text = "Tel No.:" + vCompany.TELNO1,
                    FontFamily = App.cNormalFont
                });

                telno.FormattedText = telText;
                telno.IsVisible = true;
            }
            else
            {
                telno.IsVisible = false;
            }


            if (!string.IsNullOrWhiteSpace(vCompany.MOBNO))
            {
                FormattedString mobText = new FormattedString();

                mobText.Spans.Add(new Xamarin.Forms.Span
                {
                    Text = "Mob No.: " + vCompany.MOBNO,
                    FontFamily = App.cNormalFont
                });

                mobno.FormattedText = mobText;
                mobno.IsVisible = true;
            }
            else
            {
                mobno.IsVisible = false;
            }


            if (!string.IsNullOrWhiteSpace(vCompany.EMAIL))
            {
                FormattedString emailText = new FormattedString();

                emailText.Spans.Add(new Xamarin.Forms.Span
                {
                    Text = "Email.: " + vCompany.EMAIL,
                    FontFamily = App.cNormalFont
                });

                email.FormattedText = emailText;
                email.IsVisible = true;
            }
            else
            {
                email.IsVisible = false;
            }
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            // Cart is wrapped in its own NavigationPage so the modal has a navigation bar, and it
            // is pushed without animation.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }
        protected override bool OnBackButtonPressed()
        {
            // OnBackButtonPressed must return at once, so the confirmation dialog is queued on the
            // main thread. Returning true cancels the default back action whatever the user
            // answers.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(App.pTitle, "Do you want to exit?", "Yes", "No");
                if (result == true)
                {
                    var closer = DependencyService.Get<ICloseApplication>();
                    // If no ICloseApplication implementation is registered, the null-conditional
                    // call does nothing and the app stays open.
                    closer?.closeApplication();
                }
            });

            return true;
        }
    }
}
