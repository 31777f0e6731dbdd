/*
 * Searches the server for products matching the typed text and shows the results in a list, and
 * refreshes the cart badge each time the page appears. Search_Clicked fills the shared _product
 * collection, including each result's image list. LstProduct_ItemTapped passes that collection on
 * to the detail page. The back button asks before closing the app instead of navigating back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVex.Services;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : ContentPage
    {
        /// <summary>
        /// Holds the results of the latest search that found anything; an empty result or a failed
        /// request leaves it unchanged, and it stays null until the first such search.
        /// </summary>
        private IList<ProductDet> _product;

        public Search()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            // GetCart is async void and not awaited, so base.OnAppearing runs while the request is
            // still pending.
            GetCart();
            base.OnAppearing();
        }

        async private void GetCart()
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                string uri = "unid=" + App.pDeviceId;
                var HttpUri = App.pUrl + "/getCart.aspx?" + uri;
                var res = await client.GetStringAsync(HttpUri);
                List<Dictionary<string, object>> ret = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(res);
                // The count is parsed as a short and widened to int, so "3" shows as 3. An empty
                // reply makes ret[0] throw, and the empty catch then leaves the badge text as it
                // was.
                int cnt = short.Parse(ret[0]["CNT"].ToString());
                cart.Text = cnt.ToString();
            }
            catch (Exception)
            {
            }
        }

        async private void Search_Clicked(object sender, EventArgs e)
        {
            if(string.IsNullOrWhiteSpace(searchText.Text))
            {
                await DisplayAlert(App.pTitle, "Please enter Search Text.", "Ok");
                searchText.Focus();
                return;
            }
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                string uri = "unid=" + App.pDeviceId;
                // Escaping keeps input such as "a&b" from splitting into a second query parameter;
                // it is sent as "a%26b".
                uri = uri + "&cnd=" + Uri.EscapeDataString(searchText.Text);
                var HttpUri = App.pUrl + "/Miscsearch.aspx?" + uri;
                var res = await client.GetStringAsync(HttpUri);
                List<ProductDet> ret = JsonConvert.DeserializeObject<List<ProductDet>>(res);
                if (ret.LongCount() > 0)
                {
                    _product = new ObservableCollection<ProductDet>(ret);
                    foreach (ProductDet product in _product)
                    {
                        // Every product gets its main image first, carrying PRD_CODE1. Extra
                        // images are added only for nonzero flags, so flags 1, 0, 1 give the codes
                        // X, X_1 and X_3.
                        List<PrdImg> images = new List<PrdImg>();
                        images.Add(new PrdImg()
                        {
                            PRD_IMG = product.IMG,
                            PRD_CODE = product.PRD_CODE,
                            PRD_CODE1 = product.PRD_CODE
                        });

                        if (product.IMAGEYESNO1 != 0)
                            images.Add(new PrdImg()
                            {
                                PRD_IMG = product.IMG1,
                                PRD_CODE = product.PRD_CODE + "_1"
                            });
                        if (product.IMAGEYESNO2 != 0)
                            images.Add(new PrdImg()
                            {
                                PRD_IMG = product.IMG2,
                                PRD_CODE = product.PRD_CODE + "_2"
                            });
                        if (product.IMAGEYESNO3 != 0)
                            images.Add(new PrdImg()
                            {
                                PRD_IMG = product.IMG3,
                                PRD_CODE = product.PRD_CODE + "_3"
                            });
                        product.PIMG = images;
                    }
                    // _product holds the same product objects as ret, so the PIMG lists set above
                    // are visible through either collection.
                    lstProduct.ItemsSource = ret;
                    lstProduct.IsVisible = true;
                    nodet.IsVisible = false;
                }
                else
                {
                    lstProduct.IsVisible = false;
                    nodet.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // The results of an earlier search are not left on screen as if they answered this one.
                lstProduct.IsVisible = false;
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
            // The catch does not rethrow, so the spinner is hidden after success, no results, or
            // an error.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        async private void Cart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

        async private void LstProduct_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ProductDet p = e.Item as ProductDet;
            // The detail page receives the whole _product collection from the latest search that
            // returned results, not just the tapped item.
            await Navigation.PushModalAsync(new NavigationPage(new PDetail(p.PRD_CODE, p.PRD_NAME, 0, _product,true)), false);
        }
        protected override bool OnBackButtonPressed()
        {
            // DisplayAlert must be awaited, which this synchronous override cannot do, so the
            // prompt is queued on the UI thread. The app closes only on "Yes" and only if an
            // ICloseApplication implementation is registered.
            Device.BeginInvokeOnMainThread(async () => {
                if (await DisplayAlert(App.pTitle, "Do you want to exit?", "Yes", "No"))
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
            });
            // Returning true always stops the default back navigation, whatever the user later
            // answers.
            return true;
        }
    }
}
