/*
 * Runs device registration for the app against a remote server: it checks the entered user name
 * and mobile number, sends the form fields as a query string, and switches among the register, OTP
 * and message panels by the numeric "result" code in the JSON reply. Every server reply is read as
 * a list of dictionaries, and only its first row is used. ChkStatus turns a reply into a panel
 * state, both after OnRegister and when the page is built from an earlier reply. OtpOption shows
 * the OTP panel and runs a countdown that re-enables Resend. Successful outcomes store the user
 * name in application properties and replace the main page with Dashboard.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TelviVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        /// <summary>
        /// One HttpClient instance is shared by every request this page sends.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Builds an empty registration form and puts the cursor in the company name field.
        /// </summary>
        public Register()
        {
            InitializeComponent();
            Title = "Register";
            title1.Text = "title1";
            compname.Focus();

        }
        /// <summary>
        /// Sets the panels from a reply already fetched elsewhere by passing it straight to
        /// ChkStatus; rDetails needs at least one row with a "result" key, or the indexer throws
        /// out of the constructor.
        /// </summary>
        public Register(byte  result,List<Dictionary<string, object>> rDetails)
        {
            InitializeComponent();
            ChkStatus(rDetails);
        }
        /// <summary>
        /// Checks run in order and the first failure shows its alert and sets blank, so later
        /// checks are skipped.
        /// </summary>
        private void BtnRegister_Clicked(object sender, EventArgs e)
        {
            bool blank;
            if (string.IsNullOrWhiteSpace(username.Text))
            {
                DisplayAlert(App.pTitle, "Please enter User Name.", "Ok");
                blank = true;
            }
            else if (string.IsNullOrWhiteSpace(mobno.Text))
            {
                DisplayAlert(App.pTitle, "Please enter User Mobile No.", "Ok");
                blank = true;
            }
            else if (mobno.Text.Length != 10)
            {
                DisplayAlert(App.pTitle, "Please enter valid User Mobile No.", "Ok");
                blank = true;
            }
            else
            {
                // With the length already fixed at 10, this pattern matches only when all ten
                // characters are digits; "12345abcde" passes the length check but fails here.
                Regex mobilePattern = new Regex(@"[0-9]{10}$");
                if (!mobilePattern.Match(mobno.Text).Success)
                {
                    DisplayAlert(App.pTitle, "Please enter User Mobile No.", "Ok");
                    blank = true;
                } else
                {
                    blank = false;
                }
            }

            // OnRegister is async void, so it is started here without being awaited and the
            // spinner keeps running until it finishes.
            if (blank == false)
            {
                activityIndicator.IsEnabled = true;
                activityIndicator.IsRunning = true;
                OnRegister();
            }
        }
        /// <summary>
        /// User-typed fields are escaped with Uri.EscapeDataString and a null Text becomes an empty
        /// value. Any failure, whether network, JSON parsing or an exception thrown inside
        /// ChkStatus, stops the spinner and is shown as an alert.
        /// </summary>
        private async void OnRegister()
        {
            try
            {
                string Url = "unid=" + App.pDeviceId;
                Url = Url + "&mobno=" + Uri.EscapeDataString(mobno.Text ?? "");
                Url = Url + "&regid=" + App.pRegid;
                Url = Url + "&username=" + Uri.EscapeDataString(username.Text ?? "");
                Url = Url + "&compname=" + Uri.EscapeDataString(compname.Text ?? "");
                Url = Url + "&par_add1=" + Uri.EscapeDataString(par_add1.Text ?? "");
                Url = Url + "&par_add2=" + Uri.EscapeDataString(par_add2.Text ?? "");
                Url = Url + "&par_add3=" + Uri.EscapeDataString(par_add3.Text ?? "");
                Url = Url + "&telno=" + Uri.EscapeDataString(telno.Text ?? "");
                Url = Url + "&gstin=" + Uri.EscapeDataString(gstin.Text ?? "");
                // The whole form is sent as a GET query string, and the reply text is the JSON
                // list read below.
                var result = await _client.GetStringAsync(App.pUrl + "/Register.aspx?" + Url);
                activityIndicator.IsRunning = false;
                List<Dictionary<string, object>> regdetail = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);            
                ChkStatus(regdetail);

            }
            catch (Exception ex)
            {
                activityIndicator.IsRunning = false;
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }
        /// <summary>
        /// Maps the first row's "result" code to a screen: 0 and 2 show the server message with the
        /// approval-check button, 1 and 3 store the user name and open Dashboard, 10 starts OTP
        /// entry, 250 shows the register form, and any other code shows the message alone.
        /// byte.Parse throws for a value such as "300" or a non-numeric one.
        /// </summary>
        private void ChkStatus(List<Dictionary<string, object>> result)
        {
            byte ResultId = byte.Parse(result[0]["result"].ToString());
            switch (ResultId)
            {
                case 0:
                case 2:
                    Title = App.pTitle;
                    title1.Text = App.pTitle;
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                    lblmsg.Text = result[0]["message"].ToString();
                    chkappr.IsVisible = true;
                    break;
                case 1:
                    // The user name is saved under a key built from App.pAppName, so other pages
                    // can read it with the same key.
                    Application.Current.Properties[App.pAppName + "_username"] = username.Text;
                    Xamarin.Forms.Application.Current.MainPage = new Dashboard();
                    break;
                case 10:  //OTP
                    // otpexpiry is parsed as a 16-bit number and used as the countdown length in
                    // seconds, so values above 32767 throw.
                    OtpOption(result[0]["otptext"].ToString(), Int16.Parse(result[0]["otpexpiry"].ToString()));                    
                    break;
                case 3:  //Approved
                    Application.Current.Properties[App.pAppName + "_username"] = username.Text;
                    Xamarin.Forms.Application.Current.MainPage = new Dashboard();
                    break;              
                // The company name field is made visible again along with the register panel.
                case 250:
                    Title = App.pTitle;
                    title1.Text = App.pTitle;
                    register.IsVisible = true;
                    compname.IsVisible = true;
                    otpChk.IsVisible = false;
                    message.IsVisible = false;
                    break;
                // chkappr visibility is not touched here, so it keeps whatever state an earlier
                // reply left it in.
                default:
                    Title = App.pTitle;
                    title1.Text = App.pTitle;
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                    lblmsg.Text = result[0]["message"].ToString();
                    break;

            }
        }

        private void OtpOption(string otptext,int otpSeconds)
        {
            Title = "OTP";
            title1.Text = "OTP";
            register.IsVisible = false;
            otpChk.IsVisible = true;
            message.IsVisible = false;
            otp.Focus();
            // The server text carries a literal backslash-n sequence, which is turned into a real
            // line break before display.
            otptext = otptext.Replace("\\n", Environment.NewLine);
            otphead.Text = otptext;
            resend.Text = "Resend OTP";
            resend.IsEnabled = false;
            resend.TextColor = Color.White;
            // Each call keeps its own counter captured by the timer callback, so a call from
            // Resend starts a fresh countdown.
            var TotalSec = otpSeconds;
            // The callback runs every second and returning false stops the timer.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                if (TotalSec == 0)
                {
                    resend.Text = "Resend OTP";
                    resend.IsEnabled = true;
                    return false;
                }
                else
                {
                    // The decrement and label update are posted to the main thread, so the zero
                    // check sees the count from earlier ticks. With otpSeconds 90, the first tick
                    // shows "Resend OTP(01:29)", the ninetieth shows 00:00, and the next tick
                    // enables Resend.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        resend.IsEnabled = false;
                        resend.TextColor = Color.White;
                        TotalSec--;
                        TimeSpan t = TimeSpan.FromSeconds(TotalSec);
                        resend.Text = string.Format("Resend OTP({0:00}:{1:00})",t.Minutes,t.Seconds);
                    });
                return true;
                }
            });
        }
        /// <summary>
        /// The pressed button is disabled for the request and enabled again afterwards, including
        /// after a failure, because the catch does not rethrow.
        /// </summary>
        private async void ChkOTP_Clicked(object sender, EventArgs e)
        {

            ((Button)sender).IsEnabled = false;

            try
            {
                // The typed OTP is escaped and sent together with the device id.
                var result = await _client.GetStringAsync(App.pUrl + "/chkOtp.aspx?unid=" + App.pDeviceId + "&otp=" + Uri.EscapeDataString(otp.Text ?? ""));
                List<Dictionary<string, object>> Resultset = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);

                byte ResultId = byte.Parse(Resultset[0]["result"].ToString());
                if (ResultId == 1) //Admin Not Approved.
                {
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                    Title = App.pTitle;
                    title1.Text = App.pTitle;
                    lblmsg.Text = Resultset[0]["message"].ToString();
                    chkappr.IsVisible = true;
                }
                else if ((ResultId == 2) || (ResultId == 0))  //Either OTP Expired or Incorrect.
                {
                    // Code 2 and code 0 only differ in the alert text; both keep the OTP panel
                    // open and refocus the entry.
                    if (ResultId == 2)
                    {
                       await DisplayAlert(App.pTitle, "OTP Expired.Please click on Resend for New OTP.", "Ok");
                    }
                    else
                    {
                        await DisplayAlert(App.pTitle, "Invalid OTP.", "Ok");
                    }

                    register.IsVisible = false;
                    otpChk.IsVisible = true;
                    message.IsVisible = false;
                    otp.Focus();
                }
                else
                {
                    // Any other code keeps the OTP panel shown without a message.
                    register.IsVisible = false;
                    otpChk.IsVisible = true;
                    message.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

            ((Button)sender).IsEnabled = true;

        }
        /// <summary>
        /// Asks the server to send a new OTP for this device; on success OtpOption restarts the
        /// countdown with the new expiry.
        /// </summary>
        private async void Resend_Clicked(object sender, EventArgs e)
        {

            ((Button)sender).IsEnabled = false;
            try
            {
                var result = await _client.GetStringAsync(App.pUrl + "/ResendOtp.aspx?unid=" + App.pDeviceId);
                List<Dictionary<string, object>> Resultset = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);
                byte ResultId = byte.Parse(Resultset[0]["result"].ToString());
                if (ResultId == 1) //OTP Resent.
                {
                    await DisplayAlert(App.pTitle, "OTP Sent.", "Ok");
                    OtpOption(Resultset[0]["otptext"].ToString(), Int16.Parse(Resultset[0]["otpexpiry"].ToString()));
                }
                else if (ResultId == 2) //OTP Expired.
                { 
                    register.IsVisible = false;
                    otpChk.IsVisible = true;
                    otp.Focus();
                    message.IsVisible = false;
                }
                else
                {
                    // The message panel is shown without changing lblmsg, so it shows whatever
                    // text was last set.
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
            ((Button)sender).IsEnabled = true;
        }
        /// <summary>
        /// Checks connectivity before asking the server whether this device has been approved.
        /// </summary>
        private async void Chkappr_Clicked(object sender, EventArgs e)
        {
            if (App.ChkConnection())
            {
                try
                {
                    var result = await _client.GetStringAsync(App.pUrl + "/ChkUid.aspx?unid=" + App.pDeviceId);
                    List<Dictionary<string, object>> rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);
                    byte ResultId = byte.Parse(rows[0]["result"].ToString());
                    if (ResultId == 1) //Admin Approved
                    {
                        // The stored value is the server's "username" object, not the text field,
                        // since the form may not have been filled in this session.
                        Application.Current.Properties[App.pAppName + "_username"] = rows[0]["username"];
                        Xamarin.Forms.Application.Current.MainPage = new Dashboard();
                    }
                    else
                    {
                        lblmsg.Text = rows[0]["message"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    lblmsg.Text = ex.Message;
                    // The connection page gets this page as an argument, while the offline branch
                    // below passes nothing.
                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new NetConnection(this));
                }
            }
            else
            {
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new NetConnection());
            }
        }
        /// <summary>
        /// Asks the server to delete this device's registration so the user can register again.
        /// </summary>
        private async void OnReRegister(object sender, EventArgs e)
        {
            if (App.ChkConnection())
            {
                try
                {
                    var result = await _client.GetStringAsync(App.pUrl + "DeleteRegister.aspx?unid=" + App.pDeviceId);
                    List<Dictionary<string, object>> rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);
                    byte ResultId = byte.Parse(rows[0]["result"].ToString());
                    if (ResultId == 1) //Delete Success
                    {
                        Title = App.pTitle;
                        title1.Text = App.pTitle;
                        register.IsVisible = true;
                        // This assignment overrides the one two lines above, so title1 reads
                        // "Register" while the page Title stays App.pTitle.
                        title1.Text = "Register";
                        otpChk.IsVisible = false;
                        message.IsVisible = false;

                    }
                    else
                    {
                        // A failed delete shows the server message in the message panel.
                        lblmsg.Text = rows[0]["message"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    lblmsg.Text = ex.Message;
                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new NetConnection(this));
                }
            }
            else
            {
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new NetConnection());
            }
        }

    }
}
