/*
 * Builds the dispatch page in code: a title bar with a cart badge, a header of name, date and ten
 * hidden labels, the list, hidden narration and empty-state cards, and a busy overlay.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    public partial class DispatchDetail : ContentPage
    {
        Label title1, cart, par_name, billdate, of1, of2, of3, of4, of5, of6, of7, of8, of9, of10, narration;
        ListView lstDisp;
        Frame nocart;
        ActivityIndicator activityIndicator;
        ContentView popup;
        DataTemplate dt;

        /// <summary>
        /// Labels assigned here are the fields that other members fill in.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);

            // Title bar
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
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36, GridUnitType.Absolute) });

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
                Text = "Dispatch",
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

            cart = new Label
            {
                FontSize = 10,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 18,
                HeightRequest = 18
            };
            var cartBadgeStack = new StackLayout { BackgroundColor = Color.Red };
            cartBadgeStack.Children.Add(cart);
            var cartBadge = new Frame
            {
                CornerRadius = 10f,
                IsClippedToBounds = true,
                OutlineColor = Color.Red,
                Padding = new Thickness(0),
                Content = cartBadgeStack
            };
            AbsoluteLayout.SetLayoutBounds(cartBadge, new Rectangle(0.9, -0.1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(cartBadge, AbsoluteLayoutFlags.PositionProportional);
            cartLayout.Children.Add(cartBadge);
            titleGrid.Children.Add(cartLayout);

            NavigationPage.SetTitleView(this, titleGrid);

            // Page content
            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var contentStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 3
            };
            AbsoluteLayout.SetLayoutBounds(contentStack, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentStack, AbsoluteLayoutFlags.All);

            var headerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5)
            };

            par_name = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };
            headerStack.Children.Add(par_name);

            billdate = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };
            headerStack.Children.Add(billdate);

            of1 = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = false,
                TextColor = Color.Black,
                FontFamily = (string)Application.Current.Resources["NormalFont"]
            };
            headerStack.Children.Add(of1);

            of2 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of2);
            of3 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of3);
            of4 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of4);
            of5 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of5);
            of6 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of6);
            of7 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of7);
            of8 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of8);
            of9 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of9);
            of10 = new Label { IsVisible = false, TextColor = Color.Black, FontFamily = (string)Application.Current.Resources["NormalFont"] };
            headerStack.Children.Add(of10);

            contentStack.Children.Add(headerStack);

            lstDisp = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            LoadDataTemplate();
            lstDisp.ItemTemplate = dt;
            contentStack.Children.Add(lstDisp);

            var narrationStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            narration = new Label
            {
                IsVisible = false,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                LineBreakMode = LineBreakMode.WordWrap
            };
            narrationStack.Children.Add(narration);
            contentStack.Children.Add(narrationStack);

            var noDetailsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1
            };
            noDetailsStack.Children.Add(new Label
            {
                Text = "No Booking Details available",
                Font = Font.SystemFontOfSize(18),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            });

            nocart = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = true,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                IsVisible = false,
                OutlineColor = new OnPlatform<Color> { Android = Color.Gray, iOS = Color.Gray },
                Margin = new OnPlatform<Thickness> { Android = new Thickness(10), iOS = new Thickness(10) },
                Content = noDetailsStack
            };
            contentStack.Children.Add(nocart);

            rootLayout.Children.Add(contentStack);

            // Busy overlay
            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 100, 100));
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);

            popup = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                Padding = new Thickness(10, 0),
                IsVisible = false,
                Content = activityIndicator
            };
            AbsoluteLayout.SetLayoutBounds(popup, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popup, AbsoluteLayoutFlags.All);
            rootLayout.Children.Add(popup);

            Content = rootLayout;
        }
    }
}
