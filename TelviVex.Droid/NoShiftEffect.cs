/*
 * Xamarin.Forms effect that shows the labels on every bottom navigation item. It is registered
 * under the name "telvivex.NoShiftEffect". OnAttached looks at the second child of the container's
 * first child. If either of these is not the expected type, it returns without changing anything.
 */
using Android.Views;
using Xamarin.Forms.Platform.Android;
using BottomNavigationView = Google.Android.Material.BottomNavigation.BottomNavigationView;

[assembly: Xamarin.Forms.ResolutionGroupName("telvivex")]
[assembly: Xamarin.Forms.ExportEffect(typeof(TelviVex.Droid.NoShiftEffect), "NoShiftEffect")]

namespace TelviVex.Droid
{
    public class NoShiftEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var viewGroup = (Container.GetChildAt(0) as ViewGroup);
            if (viewGroup == null)
                return;

            var view = viewGroup.GetChildAt(1) as BottomNavigationView;
            if (view == null)
                return;

            // LabelVisibilityLabeled shows every item's label, not only the label of the selected
            // item.
            view.LabelVisibilityMode = Google.Android.Material.BottomNavigation.LabelVisibilityMode.LabelVisibilityLabeled;
        }

        protected override void OnDetached()
        {
        }
    }
}
