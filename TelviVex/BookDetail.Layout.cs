/*
 * Builds the booking page in code: a title bar with a back image, a title and a cart icon with a
 * red count badge, then the list with a hidden empty-state card, a busy overlay and a hidden
 * details card.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    public partial class BookDetail : ContentPage
    {
        Label title1, cart, billno, prdname, prdcode, qty, rate, amt, remarks, status, comment;
        ListView lstBook;
        Frame nocart;
        /// <summary>
        /// Both overlays start hidden and span the whole root layout when shown.
        /// </summary>
        ContentView popup, bookdetails;
        ActivityIndicator activityIndicator;

        /// <summary>
        /// Builds the page in code; overlays are added last to the root so they draw above the
        /// list.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);

            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 5,
                Padding = new Thickness(5)
            };
            Grid.SetRow(titleGrid, 0);
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });

            var backImage = new Image
            {
                Source = "back.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(-20, 0, 0, 0)
            };
            Grid.SetColumn(backImage, 0);
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += Back_Tapped;
            backImage.GestureRecognizers.Add(backTap);
            titleGrid.Children.Add(backImage);

            title1 = new Label
            {
                Text = "Booking",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["titleColor"],
                FontSize = 18,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = (string)Application.Current.Resources["NormalFont"]
            };
            Grid.SetColumn(title1, 1);
            titleGrid.Children.Add(title1);

            var cartLayout = new AbsoluteLayout { WidthRequest = 30 };
            Grid.SetColumn(cartLayout, 2);
            var cartTap = new TapGestureRecognizer();
            cartTap.Tapped += Cart_Clicked;
            cartLayout.GestureRecognizers.Add(cartTap);

            var cartImage = new Image
            {
                Source = "cart.png",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 34.6,
                WidthRequest = 34.6
            };
            AbsoluteLayout.SetLayoutBounds(cartImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cartImage, AbsoluteLayoutFlags.All);
            cartLayout.Children.Add(cartImage);

            var badgeFrame = new Frame
            {
                CornerRadius = 10,
                IsClippedToBounds = true,
                BorderColor = Color.Red,
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(badgeFrame, new Rectangle(0.9, -0.1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(badgeFrame, AbsoluteLayoutFlags.PositionProportional);

            var badgeLayout = new StackLayout { BackgroundColor = Color.Red };
            cart = new Label
            {
                FontSize = 10,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 18,
                HeightRequest = 18
            };
            badgeLayout.Children.Add(cart);
            badgeFrame.Content = badgeLayout;
            cartLayout.Children.Add(badgeFrame);
            titleGrid.Children.Add(cartLayout);
            NavigationPage.SetTitleView(this, titleGrid);

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var listLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(listLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listLayout, AbsoluteLayoutFlags.All);

            lstBook = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            lstBook.ItemTapped += LstBook_ItemTapped;
            lstBook.ItemTemplate = new DataTemplate(LoadDataTemplate);
            listLayout.Children.Add(lstBook);

            nocart = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = true,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                IsVisible = false,
                BorderColor = new OnPlatform<Color> { Android = Color.Gray, iOS = Color.Gray },
                Margin = new OnPlatform<Thickness> { Android = new Thickness(10), iOS = new Thickness(10) }
            };
            var noBookingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1
            };
            var noBookingLabel = new Label
            {
                Text = "No Booking Details available",
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };
            noBookingLayout.Children.Add(noBookingLabel);
            nocart.Content = noBookingLayout;
            listLayout.Children.Add(nocart);
            rootLayout.Children.Add(listLayout);

            popup = new ContentView
            {
                BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                Padding = new Thickness(10, 0),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popup, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popup, AbsoluteLayoutFlags.All);
            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 100, 100));
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);
            popup.Content = activityIndicator;
            rootLayout.Children.Add(popup);

            bookdetails = new ContentView
            {
                BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(bookdetails, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(bookdetails, AbsoluteLayoutFlags.All);

            var detailsFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 25,
                HasShadow = true,
                BorderColor = Color.Silver,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20, 0, 20, 0)
            };
            var detailsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0
            };
            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0)
            };
            billno = new Label
            {
                Text = "Book Details",
                TextColor = Color.Black,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(billno, 0);
            headerLayout.Children.Add(billno);

            var closeButton = new ImageButton
            {
                Source = "cancel.png",
                BackgroundColor = (Color)Application.Current.Resources["titleColor"],
                Padding = new Thickness(5),
                CornerRadius = 10,
                WidthRequest = 35,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            closeButton.Clicked += Close_Clicked;
            Grid.SetColumn(closeButton, 1);
            headerLayout.Children.Add(closeButton);
            detailsLayout.Children.Add(headerLayout);

            var headerLine = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = (Color)Application.Current.Resources["GrayColor"],
                Margin = new Thickness(-25, 5, -25, 0)
            };
            detailsLayout.Children.Add(headerLine);

            var detailsScroll = new ScrollView { Padding = new Thickness(5) };
            var fieldsLayout = new StackLayout();

            prdname = new Label();
            prdcode = new Label();
            qty = new Label();
            rate = new Label();
            amt = new Label { Text = "" };
            remarks = new Label();
            status = new Label();
            comment = new Label();

            fieldsLayout.Children.Add(prdname);
            fieldsLayout.Children.Add(CreateSeparator());
            fieldsLayout.Children.Add(prdcode);
            fieldsLayout.Children.Add(CreateSeparator());
            fieldsLayout.Children.Add(qty);
            fieldsLayout.Children.Add(CreateSeparator());
            fieldsLayout.Children.Add(rate);
            fieldsLayout.Children.Add(CreateSeparator());
            fieldsLayout.Children.Add(amt);
            fieldsLayout.Children.Add(CreateSeparator());
            fieldsLayout.Children.Add(remarks);
            fieldsLayout.Children.Add(CreateSeparator());
            fieldsLayout.Children.Add(status);
            fieldsLayout.Children.Add(CreateSeparator());
            fieldsLayout.Children.Add(comment);

            detailsScroll.Content = fieldsLayout;
            detailsLayout.Children.Add(detailsScroll);
            detailsFrame.Content = detailsLayout;
            bookdetails.Content = detailsFrame;
            rootLayout.Children.Add(bookdetails);

            Content = rootLayout;
        }

        /// <summary>
        /// Reads GrayColor from app resources, so that key must exist.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)Application.Current.Resources["GrayColor"]
            };
        }
    }
}
