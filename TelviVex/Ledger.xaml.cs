/*
 * Fetches this device's ledger entries from the server and shows the opening balance, total
 * debits, total credits and closing balance, or a no-details panel instead. The constructor shows
 * a loading overlay and starts the fetch without awaiting it, and the fetch hides the overlay when
 * it finishes or fails. Two tap handlers close this modal page or open the cart.
 */
using System;
using System.Net.Http;

using Xamarin.Forms;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ledger : ContentPage
    {
        public Ledger()
        {
            InitializeComponent ();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Not awaited, so the constructor returns while the request runs; failures are caught
            // inside GetLedger.
            GetLedger();
        }

        async void GetLedger()
        {
            try
            {

                HttpClient httpClient = new HttpClient();

                string parms = "unid=" + App.pDeviceId;
              
                var uri = new Uri(App.pUrl + "/getLedger.aspx?" + parms);
            var json = await httpClient.GetStringAsync(uri);

                // A JSON null body yields a null list, so the LongCount call below throws and the
                // failure alert is shown.
                var entries = JsonConvert.DeserializeObject<List<LedgerDet>>(json);

                if (entries.LongCount() != 0)
                {
                    lstLedger.ItemsSource = entries;
                    // Opening balance and financial-year date come from the first entry only.
                    var first = entries.ElementAt(0);
                    var opbl = first.OPNBAL;
                    var dbt = entries.Sum(c => c.DEBIT);
                    var cdt = entries.Sum(c => c.CREDIT);
                    fydate.Text = first.FYDATE;
                    // Rounded to whole units only for the zero test: 100 - 250 + 150.4 = 0.4
                    // rounds to 0, so the no-details panel is shown.
                    var clsbl = Math.Round(opbl - dbt + cdt, 0);

                    if (clsbl != 0)
                    {
                        main.IsVisible = true;
                        nodet.IsVisible = false;
                        lblopn.Text = App.ConvertText("N", opbl, "DbCr");
                        lbltotdb.Text = App.ConvertText("N", dbt, "Amt");
                        lbltotcr.Text = App.ConvertText("N", cdt, "Amt");
                        // The shown closing balance is recomputed to two decimals.
                        lblcls.Text = App.ConvertText("N", Math.Round(opbl - dbt + cdt, 2), "DbCr");

                    }
                    else
                    {
                        main.IsVisible = false;
                        nodet.IsVisible = true;
                    }
                }
                else
                {
                    main.IsVisible = false;
                    nodet.IsVisible = true;
                }
          
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
            // Reached on success and after a reported failure alike, so the loading overlay is
            // always dismissed.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }
        async void Back_Tapped(Object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void Cart_Clicked(Object sender, EventArgs e)
        {
            // Wrapped in a NavigationPage and pushed without animation.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
        }
    }
}
