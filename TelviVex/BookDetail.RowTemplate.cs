/*
 * Builds, in code, the visual tree for one list row: an order-number badge, a 50×50 product image,
 * a product name, a quantity, a status whose text colour comes from a converter, and a comment
 * line that can be hidden. Each dynamic piece is bound by property name (VCH, TIMG, PRD_NAME,
 * QUANTITY, STATUS, COMMENT) against the binding context the returned cell inherits. Fonts,
 * colours and converters come through FindResource, which checks the page's resources first and
 * then the application's.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    public partial class BookDetail : ContentPage
    {
		object LoadDataTemplate()
		{
			// The bound spans are created and bound up front and then placed inside the layout
			// below, so the bindings travel with the element wherever it ends up in the tree.
			var orderSpan = new Span { FontFamily = FindResource<string>("BoldFont") };
			orderSpan.SetBinding(Span.TextProperty, "VCH");

			// The image is cached in memory only, and DownsampleToViewSize decodes it at the 50×50
			// request rather than at full size.
			var productImage = new CachedImage
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 50,
				WidthRequest = 50,
				DownsampleToViewSize = true,
				Margin = new Thickness(5, 0, 0, 0),
				LoadingPlaceholder = "loading.png",
				ErrorPlaceholder = "noimg.png",
				BitmapOptimizations = false,
				Aspect = Aspect.Fill,
				CacheType = FFImageLoading.Cache.CacheType.Memory,
				CacheDuration = TimeSpan.FromDays(300)
			};
			productImage.SetBinding(CachedImage.SourceProperty, "TIMG");

			var productSpan = new Span
			{
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.Black,
				FontFamily = FindResource<string>("BoldFont")
			};
			productSpan.SetBinding(Span.TextProperty, "PRD_NAME");

			var quantitySpan = new Span
			{
				TextColor = Color.Black,
				FontFamily = FindResource<string>("BoldFont")
			};
			quantitySpan.SetBinding(Span.TextProperty, "QUANTITY");

			var statusLabel = new Label
			{
				FontSize = 14,
				HorizontalOptions = LayoutOptions.Start,
				FontFamily = FindResource<string>("BoldFont")
			};
			statusLabel.SetBinding(Label.TextProperty, "STATUS");
			// The same STATUS path feeds both text and colour, so the colour follows the status
			// value through the "ColorConvert" converter without a separate colour property.
			statusLabel.SetBinding(Label.TextColorProperty, new Binding("STATUS", converter: FindResource<IValueConverter>("ColorConvert")));

			var commentSpan = new Span { FontFamily = FindResource<string>("BoldFont") };
			commentSpan.SetBinding(Span.TextProperty, "COMMENT");

			var commentLabel = new Label
			{
				FontSize = 14,
				FormattedText = new FormattedString
				{
					Spans =
					{
						new Span{FontFamily = FindResource<string>("NormalFont"), Text="Comment: "},
						commentSpan
					}
				}
			};
			// The whole label, including the fixed "Comment: " prefix, shows or hides as one unit,
			// driven by the "stringNull" converter applied to COMMENT.
			commentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("COMMENT", converter: FindResource<IValueConverter>("stringNull")));

			var mainStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = 0,
				Spacing = 1,
				Children =
				{
					new StackLayout
					{
						// The negative left and top margins pull the order badge 30 and 25 units
						// up and left, over the top corner of the row.
						Margin = new Thickness(-30, -25, 0, 0),
						HorizontalOptions = LayoutOptions.StartAndExpand,
						Children =
						{
							new Frame
							{
								IsClippedToBounds = false,
								HasShadow = false,
								Padding = 5,
								BackgroundColor = FindResource<Color>("titleColor"),
								CornerRadius = 15,
								OutlineColor = new OnPlatform<Color>
								{
									Android = FindResource<Color>("titleColor3"),
									iOS = FindResource<Color>("titleColor3")
								},
								Margin = new OnPlatform<Thickness>
								{
									Android = 10,
									iOS = 10
								},
								Content = new Label
								{
									FontSize = 14,
									TextColor = Color.White,
									BackgroundColor = FindResource<Color>("titleColor"),
									Margin = new Thickness(5, 10, 5, 2),
									FormattedText = new FormattedString
									{
										Spans =
										{
											new Span{Text = "     Order No.: ", FontFamily = FindResource<string>("NormalFont")},
											orderSpan
										}
									}
								}
							}
						}
					},
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Padding = 5,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Spacing = 1,
						Children =
						{
							productImage,
							new StackLayout
							{
								Orientation = StackOrientation.Vertical,
								Margin = new Thickness(10, 0, 0, 0),
								HorizontalOptions = LayoutOptions.FillAndExpand,
								VerticalOptions = LayoutOptions.CenterAndExpand,
								Spacing = 0,
								Children =
								{
									new Label
									{
										FontSize = 14,
										LineBreakMode = LineBreakMode.WordWrap,
										FormattedText = new FormattedString
										{
											Spans =
											{
												productSpan
											}
										}
									},
									new Label
									{
										FontSize = 14,
										FormattedText = new FormattedString
										{
											Spans =
											{
												new Span{Text = "Quantity: ", FontFamily = FindResource<string>("NormalFont")},
												quantitySpan
											}
										}
									},
									new StackLayout
									{
										Orientation = StackOrientation.Horizontal,
										HorizontalOptions = LayoutOptions.Start,
										Spacing = 0,
										Children =
										{
											new Label
											{
												FontSize = 14,
												Text = "Status: ",
												VerticalTextAlignment = TextAlignment.Center,
												FontFamily = FindResource<string>("NormalFont"),
											},
											new StackLayout
											{
												Padding = 5,
												HorizontalOptions = LayoutOptions.Start,
												Children =
												{
													statusLabel
												}
											}
										}
									},
									commentLabel
								}
							}
						}
					}
				}
			};

			// The outer frame clips to its rounded bounds with radius 20, so the offset badge and
			// every other child are cut off at its edge. The Android and iOS values are identical.
			var mainFrame = new Frame
			{
				IsClippedToBounds = true,
				HasShadow = false,
				Padding = 0,
				BackgroundColor = Color.Transparent,
				CornerRadius = 20,
				OutlineColor = new OnPlatform<Color>
				{
					Android = FindResource<Color>("titleColor3"),
					iOS = FindResource<Color>("titleColor3")
				},
				Margin = new OnPlatform<Thickness>
				{
					Android = 10,
					iOS = 10
				},
				Content = mainStack
			};

			// A new cell and a new set of elements are built on every call, so no two rows share
			// element instances.
			return new ViewCell
			{
				View = mainFrame
			};
		}

		/// <summary>
		/// Resolves a resource by key, preferring the page dictionary. The (T) cast throws if the
		/// stored value has a different type, and value types such as Color must match exactly when
		/// unboxed.
		/// </summary>
		T FindResource<T>(string key)
		{
			object value;
			// The page dictionary is checked for null before lookup, so a page with no resources
			// of its own still falls through to the application.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return (T)value;
			// The application-level indexer is the last resort, and a key missing there as well
			// raises an exception rather than returning a default.
			return (T)Application.Current.Resources[key];
		}
	}
}
