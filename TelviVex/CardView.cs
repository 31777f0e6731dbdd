/*
 * Declares a Xamarin.Forms ContentView subclass that adds no behavior beyond ContentView's own.
 */
using Xamarin.Forms;

namespace TelviVex
{
    public class CardView : ContentView
    {
        public CardView()
        {

        }
    }
}
