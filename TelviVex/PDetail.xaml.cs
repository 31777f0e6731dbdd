/*
 * Shows one product at a time in a swipeable carousel, with an image strip, a specification
 * overlay and a booking overlay that adds the shown product to a server-side cart and keeps a
 * cart-count label current. The constructor stores the product list and the requested code, and
 * GetProduct binds the carousel and selects the matching card. ItemAppearing and ItemSwiped keep
 * the title in step with the shown card. The specification, booking and image handlers read the
 * product at cview.SelectedIndex. Save_Clicked posts to SaveCart and then calls GetCart, which
 * also runs whenever the page appears, and both requests use the shared _client with App.pUrl and
 * App.pDeviceId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PanCardView;
using PanCardView.EventArgs;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDetail : ContentPage
    {

        string prd_code;
        string prd_name;
        int subcatg;
        /// <summary>
        /// Bound as the carousel's ItemsSource, so cview.SelectedIndex is an index into this same
        /// list and every handler that reads the current product relies on that.
        /// </summary>
        IList<ProductDet> _product = null;
        /// <summary>
        /// Records whether the page was pushed modally, so Back_Tapped can pop it the same way it
        /// was opened.
        /// </summary>
        bool cModal = false;
        readonly HttpClient _client = new HttpClient();

        public PDetail()
        {

            InitializeComponent();

        }

        public PDetail(string code, string name, int scatg)
        {
            InitializeComponent();
            this.prd_code = code;
            this.prd_name = name;
            this.subcatg = scatg;
            specification.IsVisible = false;
            GetProduct();
        }

        /// <summary>
        /// Callers pass the full list so the user can swipe to neighbouring products, and code
        /// picks the card shown first.
        /// </summary>
        public PDetail(string code, string name, int scatg, IList<ProductDet> rProduct, bool rModal = false)
        {
            InitializeComponent();
            this.prd_code = code;
            this.prd_name = name;
            this.subcatg = scatg;
            specification.IsVisible = false;
            _product = rProduct;
            cModal = rModal;
            GetProduct();

        }

        protected override void OnAppearing()
        {
            // Refreshing here updates the badge each time the page appears, not only at
            // construction.
            GetCart();
            base.OnAppearing();
        }

        /// <summary>
        /// Templates and ItemsSource are set before the search, so the carousel is bound even if
        /// the search throws and the exception is swallowed. With a null list, as after the
        /// three-argument constructor, no card is selected and the title stays unset.
        /// </summary>
        private void GetProduct()
        {
            try
            {
                cview.ItemTemplate = new DataTemplate(LoadDataTemplate);
                cview1.ItemTemplate = new DataTemplate(LoadImageCell);
                cview.ItemsSource = _product;
                // The code match ignores case. If several items share the code, the loop ends on
                // the last of them, so that card is selected and its name becomes the title.
                foreach (var prd in _product.Where(c => c.PRD_CODE.ToUpper().Equals(this.prd_code.ToUpper())).ToList())
                {
                    // IndexOf returns the position of the first item equal to prd, so it must be
                    // searched in _product itself, the list the carousel indexes.
                    var index = _product.IndexOf(prd);
                    cview.SelectedIndex = index;
                    this.Title = prd.PRD_NAME;
                    title1.Text = prd.PRD_NAME;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A non-ProductDet item makes p null, and this handler has no try block, so the exception
        /// is not caught here.
        /// </summary>
        private void Cview_ItemSwiped(CardsView view, ItemSwipedEventArgs e)
        {
            ProductDet p = e.Item as ProductDet;
            this.Title = p.PRD_NAME;
            title1.Text = p.PRD_NAME;
        }

        private void Cview_ItemAppearing(CardsView view, ItemAppearingEventArgs e)
        {
            try
            {
                // Clearing the source first makes the image strip drop the previous product's
                // images before the new product's PIMG list is bound.
                cview1.ItemsSource = null;
                ProductDet p = e.Item as ProductDet;
                this.Title = p.PRD_NAME;
                title1.Text = p.PRD_NAME;

                view.ForceLayout();
                cview1.ItemsSource = p.PIMG;
            }
            catch (Exception)
            { }
        }

        private void Specification_Clicked(object sender, EventArgs e)
        {
            specification.IsVisible = true;
            phead.Text = "";
            pprd_code.Text = "";
            pmcarton.Text = "";
            ppacking.Text = "";
            pprd_unit.Text = "";
            pprd_desc.Text = "";
            pmoq.Text = "";

            // ElementAt throws if nothing is selected or the list is null, and this handler does
            // not catch it.
            var prd = _product.ElementAt(cview.SelectedIndex);

            phead.Text = prd.PRD_NAME;
            pprd_code.Text = prd.PRD_CODE;

            // The overlay is reused, so each optional label is shown or hidden again on every
            // open. A label is hidden when the value's text form is blank, so it never shows stale
            // text from another product.
            if (string.IsNullOrWhiteSpace(prd.MCARTON.ToString()))
            {
                pmcarton.IsVisible = false;
            }
            else
            {
                pmcarton.Text = prd.MCARTON.ToString();
                pmcarton.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(prd.INNERPACK.ToString()))
            {
                ppacking.IsVisible = false;
            }
            else
            {
                ppacking.Text = prd.INNERPACK.ToString();
                ppacking.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(prd.MOQ.ToString()))
            {
                pmoq.IsVisible = false;
            }
            else
            {
                pmoq.Text = prd.MOQ.ToString();
                pmoq.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(prd.PRD_UNIT))
            {
                pprd_unit.IsVisible = false;
            }
            else
            {
                pprd_unit.Text = prd.PRD_UNIT;
                pprd_unit.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(prd.PRD_DESC))
            {
                pprd_desc.IsVisible = false;
            }
            else
            {
                pprd_desc.Text = prd.PRD_DESC;
                pprd_desc.IsVisible = true;
            }

        }

        /// <summary>
        /// async void, so callers cannot await it. Any network, parse or index failure is
        /// swallowed, and the cart label then keeps its previous text.
        /// </summary>
        private async void GetCart()
        {
            try
            {
                // The page's one client serves every refresh, so none is left undisposed.
                string par = "unid=" + App.pDeviceId;
                string uri = App.pUrl + "/getCart.aspx?" + par;
                string content = await _client.GetStringAsync(uri);

                List<Dictionary<string, object>> returnData = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);
                // The reply is read as a JSON array of rows, and the count comes from the first
                // row's CNT field. For example, [{"CNT":3}] sets the label to "3". A value over
                // 32767 fails Int16.Parse and is swallowed like any other error.
                Int16 count = Int16.Parse(returnData[0]["CNT"].ToString());
                cart.Text = count.ToString();
            }
            catch (Exception)
            {
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            specification.IsVisible = false;
            booking.IsVisible = false;
        }

        /// <summary>
        /// Returning true consumes the hardware back press. An open overlay is closed first,
        /// specification before booking, and the page is left only when neither is open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (specification.IsVisible)
            {
                specification.IsVisible = false;
                return true;
            }
            else if (booking.IsVisible)
            {
                booking.IsVisible = false;
                return true;
            }
            else
            {                
                return base.OnBackButtonPressed();
            }
        }

        private void BookNow_Clicked(object sender, EventArgs e)
        {
            booking.IsVisible = true;
            prdcode.Text = "";
            prdname.Text = "";
            prd_unit.Text = "";
            moq.Text = "";
            rate.Text = "";
            qty.Text = "";
            rt.Text = "";
            amt.Text = "";
            remarks.Text = "";

            // The form is cleared and then filled from the selected card, so it always describes
            // the product on screen.
            var prd = _product.ElementAt(cview.SelectedIndex);

            prdcode.Text = prd.PRD_CODE;
            prdname.Text = prd.PRD_NAME;
            prd_unit.Text = prd.PRD_UNIT;
            // Quantity starts at the minimum order quantity. Rate is still blank at this point, so
            // the TextChanged handler computes zero here, and the amount line is set to the same
            // zero text below.
            qty.Text = prd.MOQ.ToString();
            rate.Text = prd.RATE.ToString();
            moq.Text = prd.MOQ.ToString();
            // The custom format sections are positive;negative;zero, and the zero section "#"
            // prints nothing. A rate of 12.5 gives "12.50", while a zero rate leaves the figure
            // blank.
            rt.Text = prd.PRD_UNIT + " @ ₹ " + prd.RATE.ToString("0.00;;#") + "/-";
            amt.Text = "= ₹ 0.00";
            qty.Focus();
        }
        private async void Save_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            // The button is disabled first so a second tap cannot send a duplicate booking while
            // the request is in flight.
            if (string.IsNullOrWhiteSpace(qty.Text))
            {
                await DisplayAlert(App.pTitle, "Please enter Quantity.", "Ok");
                qty.Focus();
                ((Button)sender).IsEnabled = true;
            }
            else
            {
                try
                {
                    int quantity = 0;
                    // TryParse yields 0 on failure. Text such as "abc" therefore counts as
                    // quantity 0 and is rejected whenever the minimum is above zero.
                    Int32.TryParse(qty.Text, out quantity);
                    int moqty = 0;
                    Int32.TryParse(moq.Text, out moqty);
                    // Example: moq 10 with quantity 6 shows the minimum-quantity message and sends
                    // nothing to the server.
                    if (quantity < moqty)
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Minimum order quantity for this product is " + moq.Text + ". Please add more quantity");
                        ((Button)sender).IsEnabled = true;
                    }
                    else
                    {
                        // Every value is escaped with Uri.EscapeDataString, so spaces, ampersands
                        // or other symbols in names and remarks cannot break the query string. A
                        // null entry text is sent as an empty value.
                        string par = "unid=" + App.pDeviceId;
                        par = par + "&prd_name=" + Uri.EscapeDataString(prdname.Text ?? "");
                        par = par + "&remarks=" + Uri.EscapeDataString(remarks.Text ?? "");
                        par = par + "&quantity=" + Uri.EscapeDataString(qty.Text ?? "");
                        par = par + "&rate=" + Uri.EscapeDataString(rate.Text ?? "");
                        par = par + "&prd_code=" + Uri.EscapeDataString(prdcode.Text ?? "");
                        par = par + "&prd_unit=" + Uri.EscapeDataString(prd_unit.Text ?? "");
                        string uri = App.pUrl + "/SaveCart.aspx?" + par;
                        var content = await _client.GetStringAsync(uri);

                        List<Dictionary<string, object>> returnData = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);
                        // The server replies with a numeric result code: 0 is an invalid user, 1
                        // is success, 2 means the item is already in the cart, and any other
                        // number is reported as a failure. Non-numeric or out-of-range text makes
                        // byte.Parse throw, and the catch block below shows that message.
                        byte rvalue = byte.Parse(returnData[0]["result"].ToString());
                        switch (rvalue)
                        {
                            case 0:
                                DependencyService.Get<IMessage>().ShortAlert("Invalid User. Please check your subscription!");
                                break;
                            case 1:
                                DependencyService.Get<IMessage>().ShortAlert("Booking Done Successfully!");
                                break;
                            case 2:
                                DependencyService.Get<IMessage>().ShortAlert("Item already exists in the cart. Kindly go to your cart and modify the quantity instead.");
                                break;
                            default:
                                DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
                                break;
                        }
                        // Not awaited, so the badge refresh runs on its own after every server
                        // reply, successful or not.
                        GetCart();
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert(App.pTitle, ex.Message, "Ok");
                }
                finally
                {
                    ((Button)sender).IsEnabled = true;
                    // This runs on every outcome, including the minimum-quantity rejection and
                    // reported exceptions, so the booking panel always closes once a quantity was
                    // entered.
                    booking.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Recomputes the displayed amount on each keystroke. Example: quantity "3" and rate "12.5"
        /// give "= ₹ 37.50". Blank or unparsable text counts as 0.
        /// </summary>
        private void Qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            float quantity = 0;
            float unitRate = 0;
            if (! string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                float.TryParse(e.NewTextValue, out quantity);
            }
            if (!string.IsNullOrWhiteSpace(rate.Text))
            {
                float.TryParse(rate.Text, out unitRate);
            }

            // A float product keeps display rounding to two decimals but can carry small binary
            // rounding on large values.
            float amount = quantity * unitRate;
            amt.Text = "= ₹ " + amount.ToString("0.00");
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var prd = _product.ElementAt(cview.SelectedIndex);
            List<PrdImg> p = new List<PrdImg>();
            // The main image is always included, and only it sets PRD_CODE1. Each extra image is
            // added only when its IMAGEYESNO flag is non-zero, and its code gets a suffix _1, _2
            // or _3 so each entry has its own code.
            p.Add(new PrdImg() { PRD_IMG = prd.IMG, PRD_CODE = prd.PRD_CODE, PRD_CODE1 = prd.PRD_CODE });
            if (prd.IMAGEYESNO1 != 0) p.Add(new PrdImg() { PRD_IMG = prd.IMG1, PRD_CODE = prd.PRD_CODE + "_1" });
            if (prd.IMAGEYESNO2 != 0) p.Add(new PrdImg() { PRD_IMG = prd.IMG2, PRD_CODE = prd.PRD_CODE + "_2" });
            if (prd.IMAGEYESNO3 != 0) p.Add(new PrdImg() { PRD_IMG = prd.IMG3, PRD_CODE = prd.PRD_CODE + "_3" });
            await Navigation.PushAsync(new ProductImg(prd.PRD_CODE, prd.PRD_NAME, p));
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            // The cart opens modally inside its own NavigationPage, without animation, so it has
            // its own navigation stack.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            // Pop modal only when the page was opened modally. Popping the other way would act on
            // a different stack.
            if (cModal == false)
            {
                await Navigation.PopAsync();
            }
            else
            {
                await Navigation.PopModalAsync();
            }
        }

        
    }
}
