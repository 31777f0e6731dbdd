/*
 * Sets up the application and holds static values that the rest of the app reads. The constructor
 * loads the XAML resources, stores the device id, and then shows the main page. ConvertText turns
 * numbers and dash-separated dates into display strings.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();            
            // The id goes into the static pDeviceId field, so other code can read it without a
            // reference to this App instance.
            pDeviceId=Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
            MainPage = new MainPage();
        }

        public static string pDeviceId = "";
        public static string pTitle = "TelviVex";
        public static string pAppName = "telvivex";
        public static string pRegid = "";
        /// <summary>
        /// Returns true on platforms where the connectivity plugin is unsupported, so callers treat
        /// those devices as online.
        /// </summary>
        public static bool ChkConnection()
        {
            if (!Plugin.Connectivity.CrossConnectivity.IsSupported)
                return true;
            return Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
        }
        // The service address; TELVIVEX_URL points it elsewhere (keep the closing slash).
        public static string pUrl = Environment.GetEnvironmentVariable("TELVIVEX_URL") ?? "https://service.example/";
        public static int screenHeight = 0;
        public static int screenWidth = 0;
        public static int pAndroid_Version = 5;
        public static int piOS_Version = 2;
        public static string cNormalFont = "Poppins-Regular.ttf#Poppins";
        public static string cBoldFont = "Poppins-SemiBold.ttf#Poppins SemiBold";
        public static double ScreenWidth = 0;
        public static double ScreenHeight = 0;
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        /// <summary>
        /// type "N" formats a number in the en-IN culture with a ₹ symbol, and type "D" reformats a
        /// day-month-year date; any other type returns an empty string.
        /// </summary>
        public static string ConvertText(string type, object text, string parameter)
        {
            string val = "";
            if (type == "N")
            {
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-IN");
                culture.NumberFormat.CurrencySymbol = "₹";
                // "Amt" gives currency, "DbCr" gives currency with a credit or debit suffix, and
                // any other parameter gives two decimal places.
                if (parameter.ToString() == "Amt")
                    val = string.Format(culture, "{0:c}", text);
                else if (parameter.ToString() == "DbCr")
                {
                    double amount = double.Parse(text.ToString());

                    // Removing the negative sign leaves the Cr/Db suffix to show direction.
                    culture.NumberFormat.NegativeSign = "";

                    val = string.Format(culture, "{0:c}", text);

                    // A zero amount is labelled " Db", because only values above zero count as
                    // credit.
                    if (amount > 0)
                        val += " Cr";
                    else
                        val += " Db";
                }
                else
                    val = string.Format(culture, "{0:f2}", text);

            }
            else if (type == "D")
            {
                // The text is expected as day-month-year, so "05-03-2024" splits into day 05,
                // month 03 and year 2024; any other number of parts is returned unchanged.
                string[] strDate = text.ToString().Split('-');
                if (strDate.Length == 3)
                {
                    // Int16.Parse or the DateTime constructor throws on non-numeric or
                    // out-of-range parts.
                    DateTime date = new DateTime(Int16.Parse(strDate[2]), Int16.Parse(strDate[1]), Int16.Parse(strDate[0]));
                    if (parameter == "Dt")
                        val = date.ToString("dd/MM/yy");
                    else
                        val = date.ToString("dd MMM yyyy");
                }
                else
                    val = text.ToString();
            }
            // With "Dt", "05-03-2024" becomes "05/03/24"; otherwise it becomes "05 Mar 2024".
            return val;
        }
    }
}
