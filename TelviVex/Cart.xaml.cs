/*
 * Shows the device's cart, fetched from the server by device id, and lets the user edit a line's
 * quantity, remove a line or check out the whole order. getCart is the one loader: the constructor
 * starts it, and checkout, a successful removal and a successful update call it again to refresh
 * the list and the totals. The row buttons built by RowTemplate call OnMore and OnRemove with the
 * row's item as CommandParameter. OnMore fills the booking panel, and Update_Clicked sends its
 * fields back. Each action reads a JSON array whose first row holds a byte result, where 1 means
 * success.
 */
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;//XamlCompilation
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TelviVex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Cart : ContentPage
	{
		ObservableCollection<CartDetail> _cart;
		CartDetail cDet;
		/// <summary>
		/// One client instance serves every request this page makes.
		/// </summary>
		HttpClient _client = new HttpClient();

		public Cart ()
		{
			InitializeComponent ();
			// Rows come from RowTemplate, as DispatchDetail builds its loader.
			var rowLoader = new RowTemplate { root = this };
			cartView.ItemTemplate = new DataTemplate(rowLoader.LoadDataTemplate);
			// Setting parentValues after the template exists still works, because rows are built
			// only once getCart assigns ItemsSource after its first await. Resources are then
			// looked up in cartView, then the page, then the application.
			rowLoader.parentValues = new object[] { cartView.ItemTemplate, cartView, this };
			popup.IsVisible = true;
			activityIndicator.IsRunning = true;
			getCart();
		}

		async void getCart(){
			try{

				string paraValue = "unid=" + App.pDeviceId;

				var content = await _client.GetStringAsync(App.pUrl + "/getCartDet.aspx?" + paraValue);

				_cart= JsonConvert.DeserializeObject<ObservableCollection<CartDetail>>(content);
				// An empty array hides the list and shows the empty-cart view in its place.
				if(_cart.LongCount() == 0){
					cartView.IsVisible = false;
					nocart.IsVisible = true;
				}else{
					nocart.IsVisible = false;
					cartView.IsVisible = true;
					cartView.ItemsSource = _cart;
				}
				int qty = _cart.Sum(c => c.QUANTITY);
				float amount = _cart.Sum(c => c.AMOUNT);
				totcnt.Text = _cart.Count.ToString("0");
				// The "#" format prints nothing for zero, so an empty cart shows a blank total
				// quantity rather than "0".
				totqty.Text = qty.ToString("#");
				// The empty middle section makes the first section cover negatives too, and "#" is
				// the zero section: 12.5 gives "₹ 12.50", while 0 gives "₹ " with no digits.
				totamt.Text = "₹ " + amount.ToString("0.00;;#");
				if(_cart.Count == 0){
					checkout.IsVisible = false;
				}
			}catch(Exception ex){
				await DisplayAlert(App.pTitle, ex.Message, "Ok");
			}
			popup.IsVisible = false;
			activityIndicator.IsRunning = false;
		}

		async void Checkout_Clicked(object sender, EventArgs e){
			if (await DisplayAlert (App.pTitle, "Do you want to Confirm/Checkout Order?", "Yes", "No")) {
				try{
					string paraValue = "unid=" + App.pDeviceId;
					var content = await _client.GetStringAsync(App.pUrl + "/SaveOrder.aspx?" + paraValue);
					var resultArray = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);
					// An empty array, a missing result key or a value outside 0 to 255 throws and
					// ends in the catch.
					byte valRes = Byte.Parse(resultArray[0]["result"].ToString());
					// The cart is reloaded before the result is checked, and getCart is not
					// awaited, so the toast can appear while the reload is still running.
					getCart();
					if (valRes == 1){
						DependencyService.Get<IMessage>().LongAlert("Your orders have been confirmed! Your cart is empty now");
					}else{
						DependencyService.Get<IMessage>().LongAlert("Some Issue. Please try again.");
					}
				}catch(Exception ex){
					await DisplayAlert(App.pTitle, ex.Message, "Ok");
				}
			}
		}

		async void Back_Tapped(object sender, EventArgs e){
			await Navigation.PopModalAsync ();
		}

		void Home_Clicked(object sender, EventArgs e){
			Application.Current.MainPage = new Dashboard ();
		}

		public async void OnRemove(object sender, EventArgs e){
			if (await DisplayAlert (App.pTitle, "Are you sure you want to Remove this item from Cart?", "Yes", "No")) {
				Button btn = (Button)sender;
				// The "." binding in RowTemplate puts the whole cart item here, and its BILLNO
				// picks the line to delete.
				CartDetail d = btn.CommandParameter as CartDetail;
				try{
					string paraValue = "unid=" + App.pDeviceId;
					paraValue += "&billno=" + d.BILLNO.ToString();;
					var content = await _client.GetStringAsync(App.pUrl + "/DeleteCart.aspx?" + paraValue);
					var resultArray = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);
					byte valRes = Byte.Parse(resultArray[0]["result"].ToString());

					if (valRes == 1){
						getCart();
						DependencyService.Get<IMessage>().LongAlert("This Product has been removed from cart.");
					}else{
						DependencyService.Get<IMessage>().LongAlert("Issue in removal. Try again later!!");
					}
				
				}catch(Exception ex){
					await DisplayAlert(App.pTitle, ex.Message, "Ok");
				}
			}
		} 

		void OnMore(object sender, EventArgs e){
			// The fields are cleared before they are filled, so if an assignment below throws, no
			// value from an earlier item stays on screen.
			booking.IsVisible = true;
			prdcode.Text="";
			prdname.Text="";
			moq.Text="";
			prd_unit.Text = "";
			rate.Text="";
			qty.Text="";
			rt.Text="";
			amt.Text="";
			billno.Text="";
			remarks.Text="";
			Button btn = (Button)sender;
			var d = btn.CommandParameter as CartDetail;
			cDet = d;
			prdcode.Text = d.PRD_CODE;
			prdname.Text = d.PRD_NAME;
			prd_unit.Text = d.PRD_UNIT;
			billno.Text = d.BILLNO.ToString();
			moq.Text = d.MOQ.ToString();
			rate.Text = d.RATE.ToString();
			// The ";;#" format prints nothing for a zero rate, so this text then ends in "@ ₹ /-".
			rt.Text = d.PRD_UNIT + " @ ₹ " + d.RATE.ToString("0.00;;#") + "/-";
			amt.Text = "= ₹ 0.00";
			qty.Text = d.QUANTITY.ToString();
			qty.Focus();
		}

		async void Update_Clicked(object sender, EventArgs e){
			((Button)sender).IsEnabled = false;
			if (string.IsNullOrWhiteSpace (qty.Text)) {
				await DisplayAlert (App.pTitle, "Please enter Quantity.", "Ok");
				qty.Focus ();
				((Button)sender).IsEnabled = true;
				return;
			}

			try{

				int iQty = 0;
				// A quantity that does not parse counts as 0, so text such as "abc" fails the
				// minimum check whenever MOQ is above 0. That path also closes the panel.
				int.TryParse (qty.Text, out iQty);
				int iMOQ = 0;
				int.TryParse (moq.Text, out iMOQ);
				if (iQty < iMOQ) {
					DependencyService.Get<IMessage> ().ShortAlert ("Minimum order quantity for this product is " + moq.Text + ". Please add more quantity");
					((Button)sender).IsEnabled = true;
					booking.IsVisible = false;
					return;
				}


				string paraValue = "unid=" + App.pDeviceId;
				// Text fields are URL-escaped. billno goes out as it is, since it was filled from
				// a number's ToString.
				paraValue += "&prd_name=" + Uri.EscapeDataString(prdname.Text ?? "");
				paraValue += "&remarks=" + Uri.EscapeDataString(remarks.Text ?? "");
				paraValue += "&quantity=" + Uri.EscapeDataString(qty.Text ?? "");
				paraValue += "&rate=" + Uri.EscapeDataString(rate.Text ?? "");
				paraValue += "&prd_code=" + Uri.EscapeDataString(prdcode.Text ?? "");
				paraValue += "&prd_unit=" + Uri.EscapeDataString(prd_unit.Text ?? "");
				paraValue += "&billno=" + billno.Text;

				var content = await _client.GetStringAsync(App.pUrl + "/UpdateCart.aspx?" + paraValue);
				var resultArray = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);
				byte valRes = Byte.Parse(resultArray[0]["result"].ToString());
				switch (valRes){
				case 0:
					DependencyService.Get<IMessage>().ShortAlert("Invalid User. Please check your subscription!");
					break;
				case 1:
					DependencyService.Get<IMessage>().ShortAlert("Cart Details updated Successfully!");
					getCart();
					break;
					default:
						DependencyService.Get<IMessage>().ShortAlert("Some Issue. Please try again.");
					break;
				}
				
			}catch(Exception ex){
				await DisplayAlert(App.pTitle, ex.Message, "Ok");
			}
			((Button)sender).IsEnabled = true;
			// The panel closes whether the request succeeded or threw. Only result 1 reloads the
			// list.
			booking.IsVisible = false;
		} 

		void Close_Clicked(object sender, EventArgs e){
			booking.IsVisible = false;
		}

		void Qty_TextChanged(object sender, TextChangedEventArgs e){
			float quantity = 0;
			float unitRate = 0;
			if (!string.IsNullOrWhiteSpace (e.NewTextValue)) {
				float.TryParse (e.NewTextValue, out quantity);
			}
			if (!string.IsNullOrWhiteSpace (rate.Text)) {
				float.TryParse (rate.Text, out unitRate);
			}
			// For example, "2.5" times a rate of "40" gives "= ₹ 100.00". Text that fails to parse
			// counts as 0, and parsing follows the current culture.
			var amount = quantity * unitRate;
			amt.Text = "= ₹ " + amount.ToString("0.00");

		}

		protected override bool OnBackButtonPressed()
		{
			// A back press while the edit panel is open only closes the panel. The next press
			// leaves the page.
			if (booking.IsVisible) {
				booking.IsVisible = false;
				return true;
			} else {
				return base.OnBackButtonPressed ();
			}
		}

	}
}
