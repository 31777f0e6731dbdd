using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cart : ContentPage
    {
        public double popup_width, popup_height;
        public static string tmp_totamt;
        public static int cnt = 0;  
        public Cart()
        {
            InitializeComponent();
        }
        public void Remarks()
        {
        	remarks.Text = prd_att[5]; 
        }
        public void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync(true);
        }
        public void Home_Clicked(object sender, EventArgs args)
        {
            Navigation.PushAsync(new MainPage(), true);
        }
        public void Update_Clicked(object sender, EventArgs e)
        {
            if (prdcode.Text.Length == 0)
            {
                DisplayAlert("Problem", "Please select the product and then update", "OK");
            }
            else
            {
                if (qty.Text.Length == 0)
                {
                    DisplayAlert("Problem", "Quantity cannot be empty", "OK");
                }
                else
                {
                    popup.IsVisible = true;
                    activityIndicator.IsRunning = true;
                    updateCart();
                }
            }
        }
        public async void updateCart()
        {
            String tqty = qty.Text;
            prdcode.Text = prdcode.Text.Substring(0, prdcode.Text.IndexOf("#"));
            String url = "http://203.0.113.10:8081/cm/updatetocart.aspx?action=edit&username=" + prd_att[0] + "&prdcode=" + prdcode.Text.Replace(" ","%20").Replace("-","%2D").Replace("&","%26")+
                    "&billno=" + billno.Text + "&qty=" + tqty + "&moq=" + moq.Text +
                    "&rate=" + rate.Text + "&userid=" + prd_att[1] + "&prdunit=" + prd_unit.Text+ "&grp="+ prd_att[1]+ "&remarks="+ Uri.EscapeDataString(remarks.Text ?? "");
            Console.WriteLine("updcart url-" + url);
            NetworkAccess current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                var restClient = new HttpClient();
                var msg = await restClient.GetAsync(url);
                if (msg.IsSuccessStatusCode)
                {
                    print();
                    
                }
            }
            else {
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
                var answer = await DisplayAlert("No Internet", "Internet Connection Lost. Please Try again", "Refresh", "Go Offline");
                if (answer == true)
                {
                    this.OnSizeAllocated(this.Width, this.Height);
                }

            }

        }
        public async void setTotalValue()
        {
            String url = "http://203.0.113.10:8081/cm/gettotalvaluecart.aspx?username=" + prd_att[0];

            var restClient = new HttpClient();
            try
            {
                var content = await restClient.GetStringAsync(url);
                var data = JsonConvert.DeserializeObject<List<CartModel_Total>>(content);
                
                totcnt.Text = data[0].total_items;
                totqty.Text = data[0].total_qty;
                tot = data[0].total_amt;
                totamt.Text = tot;
            }
            catch (InvalidOperationException e)
            {
                 Console.WriteLine(e.Message);
            }
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (CrossConnectivity.IsSupported)
            {
                activityIndicator.IsRunning = true;
                popup.IsVisible = true;
                setTotalValue();
                if (CrossConnectivity.Current.IsConnected){
                    GetCartItems();
                }
                else
                {
                    popup.IsVisible = false;
                    activityIndicator.IsRunning = false;
                }
            }
            else
            {
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
            }
        }
        
        public void Cart_Tapped(object sender, EventArgs e)
        {
            this.remarks.Text = "";
            var focusitem = (cartView.SelectedItem as CartModel);
            title1.Text = focusitem.prdcode;
            prdcode.Text = focusitem.prdcode;
            prdname.Text = focusitem.prdname;
            billno.Text = focusitem.billno;
            moq.Text = focusitem.moq;
            prd_unit.Text = focusitem.prd_unit;
            rate.Text = focusitem.prdprice;
            amt.Text = focusitem.amount;
            prd_att = focusitem.prdattribute;
            Remarks();
            qty.Text = focusitem.prdqty;
            booking.IsVisible = true;
            focusitem.Selected = false;
        }
        public string[] prd_att;
        public string tmp_url = "",tqty,tremarks;
        public async void GetCartItems()
        {
            try
            {
                String url = "http://203.0.113.10:8081/cm/cartajax.aspx?username=" + prd_att[0];
                NetworkAccess current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
 
                    var restClient = new HttpClient();
                    var content = await restClient.GetStringAsync(url);
                    var data = JsonConvert.DeserializeObject<List<CartModel>>(content);
                    cartView.IsEnabled = true;
                    if (data.Count != 0)
                    {
                        cartView.ItemsSource = data;
                        nocart.IsVisible = false;
                        cartView.IsVisible = true;
                   }
                   else
                   {
                        cartView.IsVisible = false;
                        nocart.IsVisible = true;
                    }
                    popup.IsVisible = false;
                    activityIndicator.IsRunning = false;
                }
                else
                {
                    var answer = await DisplayAlert("No Internet", "Internet Connection Lost. Please Try again", "Refresh", "Go Offline");
                    activityIndicator.IsRunning = false;
                    popup.IsVisible = false;
                    if (answer == true)
                    {
                        this.OnSizeAllocated(this.Width, this.Height);
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine(e.Message);
                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
            }
        }
        public void Qty_TextChanged(Object sender, EventArgs e)
        {
            int parsedInt;
            Entry curEntry = (Entry)sender;

            if (int.TryParse(curEntry.Text, out parsedInt))
            {
                if (prdcode.Text == "")
                {
                }
                else
                {
                    var mod = Convert.ToInt32(qty.Text) % Convert.ToInt32(moq.Text);
                    if (mod == 0)
                    {
                        amt.Text = (Convert.ToDouble(qty.Text) * Convert.ToDouble(rate.Text)).ToString("N2");
                    }
                    else
                    {
                        var closestmoq = (Convert.ToInt32(qty.Text) + (Convert.ToInt32(moq.Text) - mod));
                        Console.WriteLine("lomna-" + closestmoq);
                        qty.Text = closestmoq.ToString();
                        amt.Text = (Convert.ToDouble(qty.Text) * Convert.ToDouble(rate.Text)).ToString("N2");
                        DisplayAlert("Alert", "Order quantity must be a multiple of \n" +
                                    "Minimum Order Quanity", "OK");
                    }
                }
            }
        }
        public string statuser,emailsender;
        public void Button_Clicked(object sender, EventArgs e)
        {
            
                Navigation.PushAsync(new Confirmation(), true);
                
        }
        public string BatchCal(int maxlength)
        {
            if(maxlength>=0 && maxlength< 3)
            {
                return "1";
            }
            else if(maxlength>=3 && maxlength<=5)
            {
                return "5";
            }
            else if(maxlength>5 && maxlength<10)
            {
                return "10";
            }
            else if(maxlength >=10 && maxlength< 15)
            {
                return "15";
            }
            else if(maxlength >=15 && maxlength< 20)
            {
                return "20";
            }
            else if(maxlength >=20 && maxlength< 25)
            {
                return "25";
            }
            else if(maxlength >=25 && maxlength< 30)
            {
                return "30";
            }
            else if(maxlength >=30 && maxlength< 35)
            {
                return "35";
            }
            else if(maxlength >=35 && maxlength< 40)
            {
                return "40";
            }
            else if(maxlength >=40 && maxlength< 45)
            {
                return "45";
            }
            else if(maxlength >=45 && maxlength< 50)
            {
                return "50";
            }
            else if(maxlength >=50 && maxlength< 55)
            {
                return "55";
            }
            else if(maxlength >=55 && maxlength< 60)
            {
                return "60";
            }
            else
            {
                return "65";
            }
        }
        public void print()
        {
            string url = "http://203.0.113.10:8081/cm/print.aspx?barcode=printorder&actype=commit&username="+ prd_att[1] + "&searchname=_&bookorder=1&orderby=billno-desc&printtype=thermalprint";
            NetworkAccess current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                try
                {
                    using (var clients = new WebClient())
                    {
                        clients.DownloadStringAsync(new Uri(url, UriKind.Absolute));
                    }
                    popup.IsVisible = false;
                    activityIndicator.IsRunning = false;
                    close();
                    DisplayAlert("Status", "Cart updated succesfully !!", "ok");
                    GetCartItems();
                    setTotalValue();
                  }
                catch (WebException e)
                {
                    Console.WriteLine("web--" + e.Message);
                }
             }
        }
		
    }
    
}
