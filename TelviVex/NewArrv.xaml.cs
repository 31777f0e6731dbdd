/*
 * Shows a list of categories fetched from the server, along with a cart count badge. Each time the
 * page appears it re-fetches both. Tapping a category opens a product page for it, and the back
 * button asks before closing the app.
 */
using TelviVex.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewArrv : ContentPage
    {
       


        public NewArrv()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the CNT field of the first returned row on the cart label. Any failure, such as a
        /// network error, an empty list or a count outside the Int16 range, is silently ignored and
        /// the label keeps its old text.
        /// </summary>
        async void GetCart()
        {
            try
            {
                var client = new HttpClient();
                var cUrl = "unid=" + App.pDeviceId;

                string url = App.pUrl + "getCart.aspx?";
                var response = await client.GetStringAsync(url + cUrl);
                var rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                var count = Int16.Parse(rows[0]["CNT"].ToString());

                cart.Text = count.ToString();
            }
            catch (Exception)
            {

            }
        }

        protected override void OnAppearing()
        {
            // These async void calls are not awaited, so both requests run concurrently and
            // complete after OnAppearing has returned.
            GetCart();
            GetCategory();
            base.OnAppearing();
        }

        private IList<Tables> _category;
        async void GetCategory()
        {
            try
            {
                var client = new HttpClient();
                var cUrl = "unid=" + App.pDeviceId;
                cUrl = cUrl + "&ntype=N";
                // A device id of ABC produces the query unid=ABC&ntype=N&category=, with the
                // category left empty.
                cUrl = cUrl + "&category=";
                string url = App.pUrl + "getSubCategory.aspx?";
                var response = await client.GetStringAsync(url + cUrl);
                var categories = JsonConvert.DeserializeObject<List<Tables>>(response);


                _category = new ObservableCollection<Tables>(categories);
                lstCatg.ItemsSource = categories;
            }
            catch (Exception ex)
            {
                // Unlike GetCart, a failure here is shown to the user with the exception message.
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }

        async void LstCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Tables catg = e.Item as Tables;
            // The product page receives the code and name joined by the "`!~" separator, for
            // example 12`!~Tea.
            await Navigation.PushModalAsync(new NavigationPage(new Product(catg.CCODE.ToString() + "`!~" + catg.NAME, "N", true)), false);
        }

        async void Cart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert(App.pTitle, "Do you want to exit?", "Yes", "No");
                if (answer)
                {
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
                }
            });
            // Returning true always cancels the default back navigation. The app closes only if
            // the user answers Yes and an ICloseApplication service is registered.
            return true;
        }
    }
}
