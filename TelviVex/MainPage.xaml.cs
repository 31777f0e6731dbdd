/*
 * Chooses the app's first real page from a device check. No connection, or any failure while
 * fetching or parsing, leads to the NetConnection page. Otherwise the reply's first row picks the
 * Dashboard or the Register page. The check runs on every OnAppearing, so it repeats each time
 * this page shows.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    /// <summary>
    /// Start page: asks the service whether this device is registered and opens the Dashboard when
    /// it is approved, else the Register page in the state the reply gives.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private readonly HttpClient _client = new HttpClient();

        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ChkUid();
        }

        private async void ChkUid()
        {
            if (!App.ChkConnection())
            {
                Application.Current.MainPage = new NavigationPage(new NetConnection());
                return;
            }
            try
            {
                var result = await _client.GetStringAsync(App.pUrl + "ChkUid.aspx?unid=" + App.pDeviceId);
                List<Dictionary<string, object>> rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);
                // The reply must be a JSON array whose first row has a result that parses as a
                // byte. An empty array, a missing key or a value outside 0–255 throws, and the
                // catch sends the user to NetConnection.
                byte resultId = byte.Parse(rows[0]["result"].ToString());
                if (resultId == 1) //Admin Approved
                {
                    // The username from the reply is kept under a key prefixed with the app name.
                    Application.Current.Properties[App.pAppName + "_username"] = rows[0]["username"];
                    Application.Current.MainPage = new Dashboard();
                }
                else
                {
                    // Register gets every non-approved code together with all rows, so it can show
                    // the matching state.
                    Application.Current.MainPage = new NavigationPage(new Register(resultId, rows));
                }
            }
            catch (Exception)
            {
                Application.Current.MainPage = new NavigationPage(new NetConnection(this));
            }
        }
    }
}
