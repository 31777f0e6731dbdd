// Stand-in for the CardsView package (PanCardView), which no registry here serves. It shows the
// view that ItemTemplate makes for the selected item, raises ItemAppearing whenever the selected
// item changes and ItemSwiped when the user swipes to the next or previous item.
using System.Collections;
using System.Linq;
using PanCardView.EventArgs;
using PanCardView.Processors;
using Xamarin.Forms;

namespace PanCardView
{
    public delegate void ItemAppearingHandler(CardsView view, ItemAppearingEventArgs args);
    public delegate void ItemSwipedHandler(CardsView view, ItemSwipedEventArgs args);

    public class CardsView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null,
            propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null,
            propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0,
            propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());

        object shownItem;

        public event ItemAppearingHandler ItemAppearing;
        public event ItemSwipedHandler ItemSwiped;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem => ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);

        /// <summary>The user's swipe: to the next item (right to left) or the previous one.</summary>
        public void Swipe(bool toNext)
        {
            var count = ItemsSource?.Cast<object>().Count() ?? 0;
            var index = SwipeProcessor.NextIndex(SelectedIndex, count, toNext, this is CarouselView);
            if (index == SelectedIndex)
                return;
            SelectedIndex = index;
            ItemSwiped?.Invoke(this, new ItemSwipedEventArgs(SelectedItem));
        }

        void ShowSelected()
        {
            var item = SelectedItem;
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                shownItem = null;
                return;
            }
            if (ReferenceEquals(item, shownItem) && Content != null)
                return;
            var made = ItemTemplate.CreateContent();
            var view = made as View ?? (made as ViewCell)?.View;
            view.BindingContext = item;
            Content = view;
            shownItem = item;
            ItemAppearing?.Invoke(this, new ItemAppearingEventArgs(item));
        }
    }

    /// <summary>A CardsView whose last item is followed by the first again.</summary>
    public class CarouselView : CardsView
    {
    }
}

namespace PanCardView.Processors
{
    public static class SwipeProcessor
    {
        /// <summary>The index a swipe leads to; a carousel wraps around, a card stack stops at its ends.</summary>
        public static int NextIndex(int index, int count, bool toNext, bool isCyclical)
        {
            if (count == 0)
                return index;
            var next = index + (toNext ? 1 : -1);
            if (isCyclical)
                return (next + count) % count;
            return next < 0 || next >= count ? index : next;
        }
    }
}

namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs
    {
        public ItemAppearingEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ItemSwipedEventArgs : System.EventArgs
    {
        public ItemSwipedEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}

namespace PanCardView.Droid
{
    /// <summary>The Android renderer's keep-alive call; the stand-in view needs no renderer.</summary>
    public static class CardsViewRenderer
    {
        public static void Preserve()
        {
        }
    }
}
