/*
 * Shows the products of one subcategory fetched from a web endpoint, lets the user filter them by
 * name, and opens a detail page or the cart from the list. The constructor parses the subcategory
 * code and title, shows a busy overlay and starts the product load without awaiting it. Each time
 * the page appears, the cart badge is refreshed from a second request. The loaded items are kept
 * in _product, which search filtering and the detail page both use.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Product : ContentPage
    {
        /// <summary>
        /// Stays null until GetProduct succeeds, so a search before then fails inside SearchText's
        /// catch and is shown as an alert.
        /// </summary>
        IList<ProductDet> _product;
        int cCode;
        string cType;
        /// <summary>
        /// Must match how the page was shown, because Back_Tapped uses it to pick the modal or the
        /// stack pop.
        /// </summary>
        bool cModal;
        public Product()
        {
            InitializeComponent();
        }
        public Product(string code, string rType,bool rModal=false)
        {
            InitializeComponent();
            // The code arrives as "id`!~title", so "12`!~Shoes" gives subcategory 12 and title
            // "Shoes"; with a missing part or a non-numeric id this throws out of the constructor.
            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = int.Parse(c[0]);
            Title = c[1];
            title1.Text = c[1];
            cType = rType;
            cModal = rModal;
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Runs without being awaited, so the constructor returns at once and the overlay stays
            // up until the request ends.
            GetProduct();
        }
        async void GetCart()
        {
            try
            {
                HttpClient http = new HttpClient();
                string wUrl="unid=" + App.pDeviceId;
                var result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(await http.GetStringAsync($"{App.pUrl}/getCart.aspx?{wUrl}"));
                // The count is read from the first row's CNT field; any failure, including a value
                // beyond the short range, is ignored and the badge keeps its old text.
                int cnt = short.Parse(result[0]["CNT"].ToString());
                cart.Text = cnt.ToString();
            }
            catch (Exception)
            {

            }

        }
        protected override void OnAppearing()
        {
            GetCart();
            base.OnAppearing();
        }
        async void GetProduct()
        {
            try
            {
                HttpClient http = new HttpClient();
                string wUrl = "unid=" + App.pDeviceId;
                wUrl+= "&ntype=" + cType;
                wUrl+= "&subcatg=" + cCode.ToString();
                var products = JsonConvert.DeserializeObject<List<ProductDet>>(await http.GetStringAsync( $"{App.pUrl}/getPrdList.aspx?{wUrl}"));
                // _product holds the same item objects as products, so PIMG set below also shows
                // in the bound list; searches filter _product.
                _product = new ObservableCollection<ProductDet>(products);
                foreach (var product in _product)
                {
                    List<PrdImg> productImg = new List<PrdImg>();
                    // The main image always comes first; extra images get suffixed codes, so
                    // product "A10" with only IMAGEYESNO2 set yields "A10" and "A10_2".
                    productImg.Add(new PrdImg { PRD_IMG = product.IMG, PRD_CODE = product.PRD_CODE,PRD_CODE1=product.PRD_CODE });
                    if(product.IMAGEYESNO1 != 0)
                    {
                        productImg.Add(new PrdImg { PRD_IMG = product.IMG1, PRD_CODE = product.PRD_CODE + "_1"});
                    }
                    if (product.IMAGEYESNO2 != 0)
                    {
                        productImg.Add(new PrdImg { PRD_IMG = product.IMG2, PRD_CODE = product.PRD_CODE + "_2" });
                    }
                    if (product.IMAGEYESNO3 != 0)
                    {
                        productImg.Add(new PrdImg { PRD_IMG = product.IMG3, PRD_CODE = product.PRD_CODE + "_3" });
                    }
                    product.PIMG = productImg;
                }
                lstProduct.ItemsSource = products;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
            // Reached on success and after the error alert, so the overlay never stays up.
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
                List<ProductDet> filtered;
                // Blank or whitespace text restores the full list; otherwise matching is a
                // case-insensitive substring test on PRD_NAME.
                if (!string.IsNullOrWhiteSpace(searchText))
                    filtered = _product.Where(c => c.PRD_NAME.ToUpper().Contains(searchText.ToUpper())).ToList();
                else
                    filtered = _product.ToList();
                lstProduct.ItemsSource = filtered.ToList();

            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

        }
        async void LstProduct_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ProductDet product = e.Item as ProductDet;
            // The detail page also receives the subcategory code and the full loaded list, not the
            // filtered one.
            await Navigation.PushAsync(new PDetail(product.PRD_CODE, product.PRD_NAME, cCode,_product,false));
        }
        async void Cart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }
        async void Back_Tapped(object sender,EventArgs e)
        {
            if (cModal)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
    }
}
