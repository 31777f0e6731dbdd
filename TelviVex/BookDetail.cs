/*
 * Shows one day's bookings for this device in a list and opens a detail panel when a row is
 * tapped. The two-argument constructor stores the date and shows a loading popup. Each time the
 * page appears, OnAppearing starts two independent async requests: one fills the cart badge, and
 * the other fills the booking list and then hides the popup. Tapping a row fills the detail labels
 * with two-span formatted text. Back navigation first closes an open detail panel, and only a
 * second back leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetail : ContentPage
    {

        /// <summary>
        /// Date text from the caller, appended unchanged as the date query parameter in GetBooking;
        /// it stays null with the parameterless constructor, which gives an empty date value.
        /// </summary>
        string cDate;

        public BookDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// rCaption becomes both the page title and the heading label. The popup and spinner turned
        /// on here are switched off only at the end of GetBooking.
        /// </summary>
        public BookDetail(string rDate, string rCaption)
        {
            InitializeComponent();

            Title = rCaption;
            title1.Text = rCaption;
            cDate = rDate;
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        /// <summary>
        /// Both calls are async void, so each returns at its first await and base.OnAppearing runs
        /// before either finishes; they can complete in either order. They run again on every
        /// appearance, repeating both requests.
        /// </summary>
        protected override void OnAppearing()
        {
            GetCart();
            GetBooking();
            base.OnAppearing();
        }

        /// <summary>
        /// Asks the server for this device's cart count and writes it to the cart label. The code
        /// expects a JSON array whose first object has a CNT field, and Int16.Parse limits the
        /// count to -32768..32767. Any failure (network, empty array, missing key, non-numeric
        /// text) lands in the empty catch and leaves the label as it was.
        /// </summary>
        private async void GetCart()
        {
            try
            {
                var client = new HttpClient();
                var queryString = "unid=" + App.pDeviceId;

                var Result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(await client.GetStringAsync(App.pUrl + "/getCart.aspx?" + queryString));
                int cartCount = Int16.Parse(Result[0]["CNT"].ToString());
                cart.Text = cartCount.ToString();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Loads the rows for cDate with option=detail and binds them to the list. An error is
        /// shown in an alert instead. The popup and spinner are hidden after the try/catch either
        /// way, so the loading overlay does not stay up after a failure.
        /// </summary>
        private async void GetBooking()
        {
            try
            {
                var client = new HttpClient();
                var queryString = "unid=" + App.pDeviceId;
                queryString = queryString + "&option=detail";
                queryString = queryString + "&date=" + cDate;

                var tBook = JsonConvert.DeserializeObject<List<BookDet>>(await client.GetStringAsync(App.pUrl + "/getBookdetail.aspx?" + queryString));
                lstBook.ItemsSource = tBook;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        async void Cart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

        /// <summary>
        /// Hides both the popup and the detail panel in one step.
        /// </summary>
        void Close_Clicked(object sender, EventArgs e)
        {
            popup.IsVisible = false;
            bookdetails.IsVisible = false;
        }

        /// <summary>
        /// Shows the detail panel at full screen width. Each label gets a caption span in the
        /// normal font followed by a black value span in the bold font family. The tapped item is
        /// read through an as-cast to BookDet.
        /// </summary>
        void LstBook_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            BookDet SelectedItem = e.Item as BookDet;
            bookdetails.IsVisible = true;
            bookdetails.WidthRequest = App.ScreenWidth;

            FormattedString tstring = new FormattedString();
            tstring.Spans.Add(new Span
            {
                Text = "Order No.: ",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cNormalFont
            });

            tstring.Spans.Add(new Span
            {
                Text = SelectedItem.VCH.ToString(),
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });

            billno.FormattedText = tstring;

            var tstring1 = new FormattedString();
            tstring1.Spans.Add(new Span
            {
                Text = "Product Name: ",
                FontSize = 14,
                FontFamily = App.cNormalFont
            });

            tstring1.Spans.Add(new Span
            {
                Text = SelectedItem.PRD_NAME.ToString(),
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });
            prdname.FormattedText = tstring1;

            var tstring2 = new FormattedString();
            tstring2.Spans.Add(new Span
            {
                Text = "Product Code: ",
                FontSize = 14,
                FontFamily = App.cNormalFont
            });

            tstring2.Spans.Add(new Span
            {
                Text = SelectedItem.PRD_CODE.ToString(),
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });
            prdcode.FormattedText = tstring2;

            var tstring3 = new FormattedString();
            tstring3.Spans.Add(new Span
            {
                Text = "Quantity: ",
                FontSize = 14,
                FontFamily = App.cNormalFont
            });

            tstring3.Spans.Add(new Span
            {
                Text = SelectedItem.QUANTITY.ToString() + " " + SelectedItem.PRD_UNIT,
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });
            qty.FormattedText = tstring3;

            var tstring4 = new FormattedString();
            tstring4.Spans.Add(new Span
            {
                Text = "Rate: ",
                FontSize = 14,
                FontFamily = App.cNormalFont
            });

            // The "0.00" format always shows two decimals: 12.5 becomes "₹ 12.50" and 3 becomes "₹
            // 3.00". Amount below uses the same format.
            tstring4.Spans.Add(new Span
            {
                Text = "₹ " + SelectedItem.RATE.ToString("0.00"),
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });
            rate.FormattedText = tstring4;

            var tstring5 = new FormattedString();
            tstring5.Spans.Add(new Span
            {
                Text = "Amount.: ",
                FontSize = 14,
                FontFamily = App.cNormalFont
            });

            tstring5.Spans.Add(new Span
            {
                Text = "₹ " + SelectedItem.AMOUNT.ToString("0.00"),
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });
            amt.FormattedText = tstring5;

            var tstring6 = new FormattedString();
            tstring6.Spans.Add(new Span
            {
                Text = "Remarks: ",
                FontSize = 14,
                FontFamily = App.cNormalFont
            });

            tstring6.Spans.Add(new Span
            {
                Text = SelectedItem.REMARKS.ToString(),
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });
            remarks.FormattedText = tstring6;

            var tstring7 = new FormattedString();
            tstring7.Spans.Add(new Span
            {
                Text = "Status: ",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                FontFamily = App.cNormalFont
            });

            tstring7.Spans.Add(new Span
            {
                Text = SelectedItem.STATUS.ToString(),
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = App.cBoldFont
            });
            status.FormattedText = tstring7;


            // The comment label is filled only when COMMENT has visible text. Otherwise it is set
            // to null, so a comment from a previously tapped row does not linger.
            if (!string.IsNullOrWhiteSpace(SelectedItem.COMMENT))
            {
                var tstring8 = new FormattedString();
                tstring8.Spans.Add(new Span
                {
                    Text = "Comment: ",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    FontFamily = App.cNormalFont
                });

                tstring8.Spans.Add(new Span
                {
                    Text = SelectedItem.COMMENT.ToString(),
                    FontSize = 14,
                    FontFamily = App.cBoldFont
                });

                comment.FormattedText = tstring8;
            }
            else
            {
                comment.FormattedText = null;
            }
        }

        /// <summary>
        /// Matches the hardware back logic: the first tap only closes an open detail panel, and the
        /// next one pops the page.
        /// </summary>
        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (bookdetails.IsVisible)
            {
                bookdetails.IsVisible = false;
            }
            else { 
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so only the detail panel closes; when
        /// no panel is open, default handling leaves the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (bookdetails.IsVisible)
            {
                bookdetails.IsVisible = false;
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
