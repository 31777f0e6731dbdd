/*
 * Shows the details of one dispatch voucher. The keyed constructor stores the voucher key, shows a
 * busy popup and starts GetDispatch. GetDispatch asks the server for the voucher's rows by device
 * id and key, binds them to the list, and fills the header labels from the first row. Each time
 * the page appears, GetCart separately refreshes the cart count badge. The toolbar handlers open
 * the cart modally or go back.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchDetail : ContentPage
    {
        /// <summary>
        /// Voucher key sent as the vchkey query value; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        string cVchKey;
        /// <summary>
        /// Builds the page without a voucher key and starts no fetch.
        /// </summary>
        public DispatchDetail()
        {
            InitializeComponent();

        }

        public DispatchDetail(string rVchKey, string rCaption)
        {
            InitializeComponent();
            this.Title = rCaption;
            this.title1.Text = rCaption;
            this.cVchKey = rVchKey;
            // The popup and spinner stay up until GetDispatch reaches its last lines, which hide
            // them after both success and failure.
            this.popup.IsVisible = true;
            this.activityIndicator.IsRunning = true;
            // GetDispatch is async void, so the constructor returns before the response arrives
            // and the labels are filled later, when the await resumes.
            GetDispatch();

        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so coming back from the cart page reads the count again.
            GetCart();
            base.OnAppearing();
        }
        private async void GetCart()

        {
            int iCnt;

            try
            {
                var cClient = new HttpClient();
                var cResponse = cClient.GetStringAsync(App.pUrl + "/getCart.aspx?" + "unid=" + App.pDeviceId);
                var cRows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(await cResponse);
                // The count is taken from the CNT field of the first row, so a row with CNT "3"
                // shows 3. An empty list, a missing key or a value outside the Int16 range throws
                // into the empty catch, and the badge keeps its old text.
                iCnt = Int16.Parse(cRows[0]["CNT"].ToString());
                this.cart.Text = iCnt.ToString();

            }
            catch (Exception)
            {

            }
        }

        private async void GetDispatch()

        {

            try
            {
                var cClient = new HttpClient();
                var cResponse = cClient.GetStringAsync(App.pUrl + "/getDisptachDet.aspx?" +
                                                                      "unid=" + App.pDeviceId + "&option=detail" + "&vchkey=" + this.cVchKey);

                // Each JSON object becomes one DispDet, and the whole list is the list view's
                // source.
                var cRows = JsonConvert.DeserializeObject<List<DispDet>>(await cResponse);

                this.lstDisp.ItemsSource = cRows;

                // With no rows, the header labels keep whatever text they already had.
                if (cRows.LongCount() > 0)
                {
                    var item = cRows.ElementAt(0);
                    this.par_name.Text = "A/c Name : " + item.PAR_NAME;
                    this.billdate.Text = "Bill Date : " + item.BILLDATE;
                    // Each of OF1 to OF10 and NARRATION fills its label and makes it visible only
                    // when it has non-blank text; otherwise that label is not changed.
                    if (!String.IsNullOrWhiteSpace(item.OF1))
                    {
                        this.of1.Text = item.OF1;
                        this.of1.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF2))
                    {
                        this.of2.Text = item.OF2;
                        this.of2.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF3))
                    {
                        this.of3.Text = item.OF3;
                        this.of3.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF4))
                    {
                        this.of4.Text = item.OF4;
                        this.of4.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF5))
                    {
                        this.of5.Text = item.OF5;
                        this.of5.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF6))
                    {
                        this.of6.Text = item.OF6;
                        this.of6.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF7))
                    {
                        this.of7.Text = item.OF7;
                        this.of7.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF8))
                    {
                        this.of8.Text = item.OF8;
                        this.of8.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF9))
                    {
                        this.of9.Text = item.OF9;
                        this.of9.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.OF10))
                    {
                        this.of10.Text = item.OF10;
                        this.of10.IsVisible = true;
                    }
                    if (!String.IsNullOrWhiteSpace(item.NARRATION))
                    {
                        this.narration.Text = item.NARRATION;
                        this.narration.IsVisible = true;
                    }

                }


            }
            catch (Exception ex)
            {
                // After the alert is closed, execution falls through, so the popup is still
                // hidden.
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

            this.popup.IsVisible = false;
            this.activityIndicator.IsRunning = false;
        }

        async void Cart_Clicked(object sender, EventArgs e)
        {
            // Wrapping Cart in a NavigationPage gives it its own navigation bar and stack; false
            // turns off the modal animation.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

        async void Back_Tapped(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }


    }
}
