/*
 * Defines the row template for the dispatch detail page. LoadDataTemplate stores a DataTemplate in
 * the field dt. The template's factory builds a ViewCell for each row. The cell holds a rounded
 * card with a serial-number badge on top, and below it a product image beside a column showing
 * name, code, quantity and amount. Every value comes from bindings (SER_NO, TIMG, PRD_NAME,
 * PRD_CODE, QTY, AMOUNT) resolved against each row's binding context. Colours, fonts and
 * converters are looked up by key in Application.Current.Resources, so those keys must exist when
 * a cell is built.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Plugin.Connectivity;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    public partial class DispatchDetail : ContentPage
    {
        /// <summary>
        /// Builds nothing visible itself and only assigns dt, so it must run before dt is handed to
        /// a list. Calling it again replaces the stored template.
        /// </summary>
        private void LoadDataTemplate()
        {
            // The factory runs once per cell created, so each row gets its own views and spans;
            // sharing a view across calls would attach one control to several rows.
            dt = new DataTemplate(() =>
            {
                // CornerRadius 20 with IsClippedToBounds makes the card's children, including the
                // offset badge, clip to the rounded outline.
                Frame fr = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Padding = 0,
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 20,
                    OutlineColor = (Color)Application.Current.Resources["titleColor3"],
                    Margin = 10
                };
                StackLayout outerStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = 0,
                    Spacing = 1
                };
                // This span is created outside the badge tree so its binding can be set before it
                // is placed in the label below; it takes the label's binding context.
                Span spanSerNo = new Span { FontFamily = (string)Application.Current.Resources["BoldFont"] };
                spanSerNo.SetBinding(Span.TextProperty, "SER_NO");
                // The negative left and top margins (-30, -25) outweigh the inner frame's margin
                // of 10, pulling the badge up and left by about 20 and 15. Whatever crosses the
                // card edge is clipped by the outer frame.
                StackLayout stackLabelSLNO = new StackLayout
                {
                    Margin = new Thickness(-30, -25, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children = {
                        new Frame {
                            // The label uses the same background colour as this frame so the badge
                            // reads as one solid block.
                            IsClippedToBounds = false,
                                HasShadow = false,
                                Padding = 5,
                                BackgroundColor  =  (Color)Application.Current.Resources["titleColor"],
                                CornerRadius = 15,
                                OutlineColor = (Color)Application.Current.Resources["titleColor3"],

                                Margin = 10,
                                Content = new Label {
                                 Opacity = 1,
                                 TextColor = Color.White,
                                 Margin = new Thickness(10, 10, 5, 2),
                                 FontSize = 14,
                                 BackgroundColor = (Color)Application.Current.Resources["titleColor"],


                                FormattedText =new FormattedString {
                                Spans = {
                                     new Span{Text = "     Sr. No.: " ,FontFamily = (string)Application.Current.Resources["BoldFont"] },
                                 spanSerNo
                                     }
                                    }
                                 }
                                }
                            }
                        };
                // Shows loading.png while fetching and noimg.png on failure. DownsampleToViewSize
                // decodes to the 50×50 request, and CacheDuration keeps downloaded images for 100
                // days.
                FFImageLoading.Forms.CachedImage prodImage = new FFImageLoading.Forms.CachedImage
                {
                    WidthRequest = 50,
                    HeightRequest = 50,
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    DownsampleToViewSize = true,

                    LoadingPlaceholder = "loading.png",

                    ErrorPlaceholder = "noimg.png",
                    BitmapOptimizations = false,
                    CacheDuration = TimeSpan.FromDays(100)
                };
                // The image source comes from the row's TIMG value.
                prodImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "TIMG");
                StackLayout imgLayoutStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = 3,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 1,
                    Margin = 0,
                    Children = {
                        prodImage
                    }
                };
                // Name, code and quantity spans share the bold font and black text; only their
                // bound property differs.
                Span spanPrdName = new Span { FontFamily = (string)Application.Current.Resources["BoldFont"], TextColor = Color.Black };
                spanPrdName.SetBinding(Span.TextProperty, "PRD_NAME");
                Span spanPrdCode = new Span { FontFamily = (string)Application.Current.Resources["BoldFont"], TextColor = Color.Black };
                spanPrdCode.SetBinding(Span.TextProperty, "PRD_CODE");
                Span spanQty = new Span { FontFamily = (string)Application.Current.Resources["BoldFont"], TextColor = Color.Black };
                spanQty.SetBinding(Span.TextProperty, "QTY");
                Span spanAmount = new Span { FontFamily = (string)Application.Current.Resources["BoldFont"], TextColor = (Color)Application.Current.Resources["titleColor"] };
                // AMOUNT passes through the converter registered under "Amount" with parameter
                // "Amt", so the displayed text is whatever that converter returns.
                spanAmount.SetBinding(Span.TextProperty, new Binding("AMOUNT", converter: (IValueConverter)Application.Current.Resources["Amount"], converterParameter: "Amt"));
                Label qtyLabel = new Label
                {
                    Font = Font.SystemFontOfSize(14),
                    FormattedText = new FormattedString
                    {
                        Spans = {
                            new Span{ FontFamily = (string)Application.Current.Resources["NormalFont"],Text = "QTY : " },
                            spanQty
                        }
                    },
                    IsVisible = true
                };
                // Once a binding context is set, this binding supersedes the IsVisible = true
                // initializer. The "stringNull" converter's result for QTY decides whether the
                // quantity line appears.
                qtyLabel.SetBinding(Label.IsVisibleProperty, new Binding("QTY", converter: (IValueConverter)Application.Current.Resources["stringNull"]));
                // CenterAndExpand vertically centres the text column against the 50-pixel image in
                // the same horizontal row.
                StackLayout lblLayoutStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                    Children = {
                        new Label {
                            Font = Font.SystemFontOfSize(14),
                            LineBreakMode = LineBreakMode.WordWrap,
                            FormattedText = new FormattedString {
                                Spans = {
                                    spanPrdName
                                    }

                                }
                            },
                        new Label {
                            Font = Font.SystemFontOfSize(14),
                            LineBreakMode = LineBreakMode.WordWrap,
                            FormattedText = new FormattedString {
                                Spans = {
                                    new Span{ FontFamily = (string)Application.Current.Resources["NormalFont"],Text = "CODE : " },
                                    spanPrdCode,
                                    }

                                }
                            },
                        qtyLabel,
                              new Label {
                                   Font = Font.SystemFontOfSize(14),
                                FormattedText = new FormattedString {
                                    Spans = {
                                new Span{ FontFamily = (string)Application.Current.Resources["NormalFont"],Text = "Amount : "},
                                spanAmount
                                   }
                                }
                            }
                            }

                };

                // Added after construction so the text column follows the image, placing it to its
                // right in the horizontal stack.
                imgLayoutStack.Children.Add(lblLayoutStack);

                // Child order sets vertical order: the badge goes first so it sits above the image
                // row.
                outerStack.Children.Add(stackLabelSLNO);

                outerStack.Children.Add(imgLayoutStack);
                fr.Content = outerStack;
                // A ViewCell wraps the card because the template must produce a cell rather than a
                // bare view.
                var cell = new ViewCell();
                cell.View = fr;
                return cell;
            });
        }
    }
}
