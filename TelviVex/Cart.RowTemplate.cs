/*
 * Builds, in code, the cell shown for each cart row: a rounded frame holding a product image, a
 * column of labels bound to the row's fields, and Edit and Remove buttons. LoadDataTemplate
 * creates every control anew on each call, and the bindings resolve against whatever item the cell
 * is given. Fonts, colours and the amount converter come from FindResource, which searches the
 * elements in parentValues first and then the application resources. Clicks on the buttons go to
 * handlers on the Cart page held in root, so root must be set before LoadDataTemplate runs.
 */
using System;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TelviVex
{
    public partial class Cart : ContentPage
    {
        private sealed partial class RowTemplate
        {
            /// <summary>
            /// The page whose OnMore and OnRemove handlers are attached to each row's buttons; if
            /// it is null, the first handler subscription in LoadDataTemplate throws.
            /// </summary>
            internal Cart root;
            /// <summary>
            /// Resource scopes searched front to back by FindResource; entries that are not
            /// VisualElements are skipped, and the field may be null.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Returns a new ViewCell on every call, so no two rows share controls; the declared
            /// return type is object, but the value is always that ViewCell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();

                // Both platforms read the same key, so the outline colour is identical on Android
                // and iOS.
                var outlineColor = new OnPlatform<Color>
                {
                    Android = FindResource<Color>("titleColor3"),
                    iOS = FindResource<Color>("titleColor3"),
                };
                var margin = new OnPlatform<Thickness>
                {
                    Android = new Thickness(5),
                    iOS = new Thickness(5),
                };
                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = true,
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 20f,
                };
                // Assigning an OnPlatform object takes out its value for the running platform.
                frame.OutlineColor = outlineColor;
                frame.Margin = margin;

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 1,
                };

                // The image is a fixed 60 by 50 box with Aspect.Fill, so pictures of another ratio
                // are stretched to fit. DownsampleToViewSize decodes them at that size, and they
                // are cached in memory only, for up to 300 days.
                var productImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 50,
                    WidthRequest = 60,
                    DownsampleToViewSize = true,
                    Margin = new Thickness(5, 0, 0, 0),
                    LoadingPlaceholder = ImageSource.FromFile("loading.png"),
                    ErrorPlaceholder = ImageSource.FromFile("noimg.png"),
                    BitmapOptimizations = false,
                    Aspect = Aspect.Fill,
                    CacheType = CacheType.Memory,
                    CacheDuration = TimeSpan.FromDays(300),
                };
                // Until TIMG loads, loading.png is shown, and noimg.png is shown if it fails.
                productImage.SetBinding(CachedImage.SourceProperty, "TIMG");
                rowLayout.Children.Add(productImage);

                var detailsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                };

                var nameLabel = new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black,
                    FontFamily = FindResource<string>("NormalFont"),
                };
                nameLabel.SetBinding(Label.TextProperty, "PRD_NAME");
                detailsLayout.Children.Add(nameLabel);

                var codeLabel = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontFamily = FindResource<string>("NormalFont"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                };
                // The bound value is placed into the format, so a PRD_CODE of 1234 reads "Code:
                // 1234".
                codeLabel.SetBinding(Label.TextProperty, "PRD_CODE", stringFormat: "Code: {0}");
                detailsLayout.Children.Add(codeLabel);

                var dateLabel = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontFamily = FindResource<string>("NormalFont"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                };
                // The value is inserted with its default formatting; no date pattern is applied
                // here.
                dateLabel.SetBinding(Label.TextProperty, "BILLDATE", stringFormat: "Date: {0}");
                detailsLayout.Children.Add(dateLabel);

                var amountLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                };

                var amtLabel = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontFamily = FindResource<string>("NormalFont"),
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                };
                // Shown as is, with no format or converter, beside the converted AMOUNT label.
                amtLabel.SetBinding(Label.TextProperty, "AMT");
                amountLayout.Children.Add(amtLabel);

                var amountLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontFamily = FindResource<string>("NormalFont"),
                    TextColor = Color.Black,
                };
                // AMOUNT goes through the converter stored under the "Amount" key with "Amt" as
                // parameter; if no resource has that key, FindResource yields null and the raw
                // value is shown.
                amountLabel.SetBinding(Label.TextProperty, new Binding("AMOUNT", converter: FindResource<IValueConverter>("Amount"), converterParameter: "Amt"));
                amountLayout.Children.Add(amountLabel);
                detailsLayout.Children.Add(amountLayout);

                // These labels are never visible, but they keep the row's other fields bound
                // inside the cell without taking up space on screen.
                detailsLayout.Children.Add(HiddenLabel("QUANTITY"));
                detailsLayout.Children.Add(HiddenLabel("REMARKS"));
                detailsLayout.Children.Add(HiddenLabel("RATE"));
                detailsLayout.Children.Add(HiddenLabel("PRD_UNIT"));
                detailsLayout.Children.Add(HiddenLabel("BILLNO"));

                var buttonGrid = new Grid
                {
                    ColumnSpacing = 10,
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(5),
                };
                // Both columns have the same star weight, so each button gets half the grid width;
                // only the ratio of the two weights matters.
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

                var editButton = new Button
                {
                    Text = "Edit",
                    TextColor = FindResource<Color>("titleColor"),
                    FontFamily = FindResource<string>("NormalFont"),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 20,
                    BorderColor = FindResource<Color>("titleColor"),
                    BorderWidth = 1,
                };
                Grid.SetColumn(editButton, 0);
                // The handler receives this button as sender; the "." binding sets its
                // CommandParameter to the whole row item, which is how the handler can tell which
                // row was tapped.
                editButton.Clicked += root.OnMore;
                editButton.SetBinding(Button.CommandParameterProperty, ".");
                buttonGrid.Children.Add(editButton);

                var removeButton = new Button
                {
                    Text = "Remove",
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.FromRgb(220, 20, 60),
                    FontFamily = FindResource<string>("NormalFont"),
                    BorderColor = Color.FromRgb(220, 20, 60),
                    CornerRadius = 20,
                    BorderWidth = 1,
                };
                Grid.SetColumn(removeButton, 1);
                // Same pattern as Edit: OnRemove can read the row item from the sender button's
                // CommandParameter.
                removeButton.Clicked += root.OnRemove;
                removeButton.SetBinding(Button.CommandParameterProperty, ".");
                buttonGrid.Children.Add(removeButton);

                detailsLayout.Children.Add(buttonGrid);
                rowLayout.Children.Add(detailsLayout);
                // The nesting is frame, then horizontal row (image, details), then the vertical
                // details column ending in the button grid.
                frame.Content = rowLayout;
                viewCell.View = frame;
                return viewCell;
            }

            /// <summary>
            /// Returns an invisible label bound to the given property path, e.g. "RATE", using the
            /// same font as the other labels.
            /// </summary>
            private Label HiddenLabel(string path)
            {
                var hiddenLabel = new Label
                {
                    IsVisible = false,
                    FontFamily = FindResource<string>("NormalFont"),
                };
                hiddenLabel.SetBinding(Label.TextProperty, path);
                return hiddenLabel;
            }

            /// <summary>
            /// Returns the first value found under key: for parentValues of [page, grid] it checks
            /// the page's Resources, then the grid's, then Application.Current.Resources. If
            /// nothing matches it returns default(T), which is null for strings and converters.
            /// </summary>
            private T FindResource<T>(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        var element = parent as VisualElement;
                        // The cast on return throws InvalidCastException if the stored value is
                        // not a T, for example a string stored under a colour key.
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return (T)value;
                    }
                }
                // Reached only when no element in parentValues holds the key, or when parentValues
                // is null.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return (T)value;
                return default(T);
            }
        }
    }
}
