/*
 * Xamarin.Forms page that titles itself with the stored user name and, each time it appears,
 * fetches a category list and a cart count from web endpoints keyed by the device id. Tapping a
 * category opens a modal Category page, the cart button opens Cart, and the back button asks
 * before closing the app.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using TelviVex.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainCategory : ContentPage
    {
        /// <summary>
        /// Holds an ObservableCollection copy of the last loaded categories; the list view binds to
        /// the plain list instead.
        /// </summary>
        IList<Tables> _category;

        #region Constructors
        public MainCategory()
		{
            InitializeComponent();

            // Indexing Properties throws if the username key was never stored.
            this.Title = App.Current.Properties[App.pAppName + "_username"].ToString();
            this.title1.Text = App.Current.Properties[App.pAppName + "_username"].ToString();
        }
        #endregion

        #region Events
        /// <summary>
        /// Reads CNT from the first returned row; any failure, including values too large for
        /// short, is swallowed and the badge keeps its old text.
        /// </summary>
        async void GetCart()
        {
            try
            {
                HttpClient client = new HttpClient();
                string surl = App.pUrl + "/getCart.aspx?";
                surl += "unid=" + App.pDeviceId;

                var json = await client.GetStringAsync(surl);
                var rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                int cnt = short.Parse(rows[0]["CNT"].ToString());
                this.cart.Text = cnt.ToString();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Both loads are async void, so they run concurrently and may finish in either order.
        /// </summary>
        protected override void OnAppearing()
        {
            GetCategory();
            GetCart();

            base.OnAppearing();
        }
        
        async void GetCategory()
        {
            try
            {
                HttpClient client = new HttpClient();
                string surl = App.pUrl + "/getMainCatg.aspx?";
                surl += "unid=" + App.pDeviceId;
                surl += "&ntype=" + "I";

                var json = await client.GetStringAsync(surl);
                var categories = JsonConvert.DeserializeObject<List<Tables>>(json);

                this._category = new ObservableCollection<Tables>(categories);
                this.lstCatg.ItemsSource = categories;
            }
            catch (Exception ex)
            {
                // Network and JSON errors both surface here as an alert.
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }

        async void LstCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var category = e.Item as Tables;

            // Code and name travel as one string, e.g. code 5 and name "Tea" give "5`!~Tea".
            await this.Navigation.PushModalAsync(new NavigationPage(new Category(category.CCODE.ToString() + "`!~" + category.NAME)), false);
        }

        async void Cart_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushModalAsync(new NavigationPage(new Cart()), false);

        }
        #endregion
        protected override bool OnBackButtonPressed()
        {
            // The handler must return at once, so the dialog is queued; returning true blocks the
            // default back action.
            Device.BeginInvokeOnMainThread(async () => {
                var result = await DisplayAlert(App.pTitle, "Do you want to exit?", "Yes", "No");

                if (result)
                {
                    var closer = DependencyService.Get<ICloseApplication>();
                    // If no ICloseApplication is registered, nothing happens.
                    closer?.closeApplication();
                }

            });
            return true;
        }

    }
}
