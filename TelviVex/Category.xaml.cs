/*
 * Shows the child categories of one parent category, loaded as JSON from the server for this
 * device, and opens a subcategory page when one is tapped. The loaded list is kept in a field so
 * the search bar can filter it locally without another request. Each time the page appears it also
 * reads the device's cart count into the cart label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using PanCardView.Processors;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Category : ContentPage
    {
        IList<Tables> _category;
        int cCode;
        public Category()
        {
            InitializeComponent();
            Title = Application.Current.Properties[App.pAppName + "_username"].ToString();
            title1.Text = Application.Current.Properties[App.pAppName + "_username"].ToString();
        }

        /// <summary>
        /// code holds the parent category number and its display name joined by "`!~", e.g.
        /// "12`!~Drinks" gives cCode 12 and the title "Drinks".
        /// </summary>
        public Category(string code)
        {
            InitializeComponent();
            Title = Application.Current.Properties[App.pAppName + "_username"].ToString();
            title1.Text = Application.Current.Properties[App.pAppName + "_username"].ToString();

            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = int.Parse(c[0]);
            Title = c[1];
            title1.Text = c[1];

            // The loading overlay stays up until GetCategory finishes, whether it succeeds or
            // fails.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            GetCategory();
        }

        protected override void OnAppearing()
        {
            
            GetCart();
            base.OnAppearing();
        }

        /// <summary>
        /// The count is read from the CNT field of the first returned row; any request or parse
        /// error is ignored and the label keeps its old text.
        /// </summary>
        async void GetCart()
        {


            try
            {
               
                HttpClient httpClient = new HttpClient();

                string url = "unid=" + App.pDeviceId;

                
                var content = await httpClient.GetStringAsync(App.pUrl + "/getCart.aspx?" + url);
                var rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);


                int cnt = short.Parse(rows[0]["CNT"].ToString());
                cart.Text = cnt.ToString();
               
            }
            catch (Exception) { }
        }
        async void GetCategory()
        {
            try
            {
                HttpClient httpClient = new HttpClient();

                string url = "unid=" + App.pDeviceId;
                // The query asks for the children of cCode, so the constructor must set cCode
                // before this runs.
                url += "&ntype=" + "I";
                url += "&mcatg=" + cCode.ToString();
                var content = await httpClient.GetStringAsync(App.pUrl + "/getCategory.aspx?" + url);

                var rows = JsonConvert.DeserializeObject<List<Tables>>(content);
                // Keeps the full list for SearchText, while the list view starts out bound to the
                // unfiltered rows.
                _category = new ObservableCollection<Tables>(rows);
                lstCatg.ItemsSource = rows;

            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

            popup.IsVisible = false;
            activityIndicator.IsRunning = false;

        }

        void SearchBar_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SearchText(e.NewTextValue);
        }

        public async void SearchText(string searchText = null)
        {
            try
            {
                List<Tables> lTables;

                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Both sides are upper-cased, so the match ignores case: "dri" matches
                    // "Drinks".
                    lTables = _category.Where(c => c.NAME.ToUpper().Contains(searchText.ToUpper())).ToList();
                }
                else
                {
                    // Blank or whitespace-only text restores the full list.
                    lTables = _category.ToList();
                }
                lstCatg.ItemsSource = lTables.ToList();
            }
            catch (Exception e)
            {
                await DisplayAlert(App.pTitle, e.Message, "Ok");
            }
        }

        private async void LstCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            Tables category = e.Item as Tables;

            // Passes the tapped item in the same "code`!~name" form that this page's constructor
            // splits.
            await Navigation.PushAsync(new SubCatg(category.CCODE.ToString() + "`!~" + category.NAME));
        }

        async void Back_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void Cart_Clicked(object sender, System.EventArgs e)
        {
            // The cart opens modally inside its own NavigationPage, without animation.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

    }
}
