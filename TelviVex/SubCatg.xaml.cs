/*
 * Shows the subcategories of one category and lets the user filter them by name. The constructor
 * takes a packed "code`!~name" string, sets the titles and starts an async fetch of the
 * subcategory list. The fetched list is kept in _scategory, which SearchText filters. Each time
 * the page appears, the cart badge is refreshed from the server. Tapping a row opens the Product
 * page with the row's code and name packed in the same format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using TelviVex;
using System.Net.Http;
using Xamarin.Forms.Xaml;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace TelviVex
{
    // Sub Category List
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubCatg : ContentPage
    {
        IList<Tables> _scategory;
        private int cCode;
        
        public SubCatg()
        {
            InitializeComponent();
        }
        
        // Unpack Category Code and Category Name
        public SubCatg(string code)
        {
            InitializeComponent();
            // Splits the packed argument, so "12`!~Drinks" gives cCode 12 and title "Drinks";
            // without the separator, c[1] throws from the constructor.
            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = Int32.Parse(c[0]);
            Title = c[1];
            title1.Text = c[1];

            // The loading overlay stays up until GetCategory clears it after success or failure;
            // GetCategory is async void, so the constructor returns before the data arrives.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            GetCategory();
        }

        protected override void OnAppearing()
        {
            GetCart();

            base.OnAppearing();
        }

        private async void GetCart()
        {
            try
            {
                HttpClient client = new HttpClient();
                string URL = "unid=" + App.pDeviceId;

                var json = await client.GetStringAsync(App.pUrl + "/getCart.aspx?" + URL);
                var rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                // Reads the CNT field of the first row; an empty result, a missing field or a
                // value outside Int16 range throws, and the catch below leaves the badge text as
                // it was.
                int count = Int16.Parse(rows[0]["CNT"].ToString());

                cart.Text = count.ToString();
            }
            catch
            {

            }
        }

        private async void GetCategory()
        {
            try
            {
                HttpClient client = new HttpClient();

                string URL = "unid=" + App.pDeviceId;
                URL = URL + "&ntype=I";
                // Builds a query such as "unid=<device id>&ntype=I&category=12".
                URL = URL + "&category=" + cCode.ToString();

                var json = await client.GetStringAsync(App.pUrl + "/getSubCategory.aspx?" + URL);
                var listcategory = JsonConvert.DeserializeObject<List<Tables>>(json);
                // This copy is the source that SearchText filters, and it is null until the fetch
                // succeeds.
                _scategory = new ObservableCollection<Tables>(listcategory);

                lstSCatg.ItemsSource = listcategory;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

            popup.IsVisible = false;
            activityIndicator.IsRunning = false;

        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchText(e.NewTextValue);
        }

        public async void SearchText(string searchText = null)
        {
            try
            {
                List<Tables> category;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Upper-cases both sides, so "dri" matches "Drinks"; a blank query shows the
                    // full list.
                    category = _scategory.Where(c => c.NAME.ToUpper().Contains(searchText.ToUpper())).ToList();
                }
                else
                {
                    category = _scategory.ToList();
                }

                lstSCatg.ItemsSource = category.ToList();
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }

        private async void LstSCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Tables;
            
            // Uses the same "`!~" packing that this page's own constructor parses.
            await Navigation.PushAsync(new Product(item.CCODE.ToString() + "`!~" + item.NAME, "I", false));
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

        // Back to Select Category
        private async void Back_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
