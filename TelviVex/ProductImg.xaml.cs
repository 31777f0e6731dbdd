using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    /// <summary>
    /// The pictures of one product, one under the other.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductImg : ContentPage
    {
        public ProductImg(string code, string name, IList<PrdImg> images)
        {
            InitializeComponent();
            Title = name;
            lstImg.ItemsSource = images;
        }
    }
}
