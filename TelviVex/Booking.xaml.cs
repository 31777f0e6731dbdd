/*
 * Shows the device's booking summary and its cart count, both fetched as JSON from the server with
 * the device id as the unid query value. The constructor raises a busy overlay and starts the
 * booking load without awaiting it, and the load lowers the overlay once it finishes or fails.
 * Each appearance refreshes the cart badge, and tapping a booking opens its detail for that
 * booking's date.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Linq;

namespace TelviVex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Booking : ContentPage
	{
		public Booking ()
		{
			InitializeComponent ();
			popup.IsVisible = true;
			activityIndicator.IsRunning = true;
			GetBooking();
		}

		protected override void OnAppearing()
		{
			// Runs on every appearance, so the badge also updates after returning from the cart
			// page.
			GetCart();
			base.OnAppearing();
		}

		async void GetCart()
		{
			try
			{
				HttpClient client = new HttpClient();
				string query = "unid=" + App.pDeviceId;
				var json = await client.GetStringAsync(App.pUrl + "/getCart.aspx?" + query);
				var rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
				// Only the first row's CNT is read. An empty list or a value beyond short's range
				// throws, which is ignored and leaves the old badge text.
				int count = short.Parse(rows[0]["CNT"].ToString());
				cart.Text = count.ToString();

			}
			catch(Exception e)
			{
				
			}
		}
		async void GetBooking()
		{
			try
			{
				HttpClient client = new HttpClient();
				string query = "unid=" + App.pDeviceId;
				query += "&option=summary";
				var json = await client.GetStringAsync(App.pUrl + "/getBooking.aspx?" + query);
				var bookings = JsonConvert.DeserializeObject<List<BookDet>>(json);
				// An empty list hides the list and shows the no-bookings message instead.
				if (bookings.LongCount() != 0)
				{
					lstBook.ItemsSource = bookings; lstBook.IsVisible = true; this.nocart.IsVisible = false;
				}
				else
				{
					lstBook.IsVisible = false; this.nocart.IsVisible = true;
				}
			}
			catch(Exception ex)
			{
				await DisplayAlert(App.pTitle, ex.Message, "Ok");
			}
			// Reached after success and after the error alert alike.
			popup.IsVisible = false;
			activityIndicator.IsRunning = false;
		}
		async void Back_Tapped(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}
		async void Cart_Clicked(object sender, EventArgs e)
		{ 
			
			await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
		}
		async void LstBook_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var booking = e.Item as BookDet;
			// BILLDATE is passed as yyyy/MM/dd, with slashes whatever the device's culture, alongside
			// the display string BDATE.
			await Navigation.PushAsync(new BookDetail(booking.BILLDATE.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture), booking.BDATE));

		}
	}
}
