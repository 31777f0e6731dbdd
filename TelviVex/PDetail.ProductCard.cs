/*
 * Builds the PDetail product view in code. A table holds one cell with the product name and
 * labelled rows for category, subcategory, HSN code, GST, rate and balance, and a two-button bar
 * for Specification and Book Now sits below it. Fonts, colours and the two converters come through
 * LookupResource, so a page resource overrides an application resource with the same key. Small
 * helpers make the caption labels, bound value labels and one-unit separators so every row looks
 * alike. All values bind by property name against the BindingContext the returned view ends up
 * with, and the buttons are wired to Specification_Clicked and BookNow_Clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVex
{
    public partial class PDetail : ContentPage
    {

        /// <summary>
        /// Checks page resources first and falls back to application resources. The fallback uses
        /// the indexer, so a key missing from both throws instead of returning null.
        /// </summary>
        object LookupResource(string key)
        {
            object value;
            // When the same key exists in both places, the page resource wins.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Captions are plain fixed text at size 12, smaller than the size 14 values, and take no
        /// binding of their own.
        /// </summary>
        Label CaptionLabel(string text, string fontFamily)
        {
            return new Label { Text = text, FontSize = 12, FontFamily = fontFamily };
        }

        /// <summary>
        /// EndAndExpand pushes the value to the end of its row, so the caption sits at the start
        /// and the value at the far side. The binding passed in supplies the text, including any
        /// converter or string format.
        /// </summary>
        Label ValueLabel(Binding textBinding, string fontFamily)
        {
            var label = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = fontFamily
            };
            label.SetBinding(Label.TextProperty, textBinding);
            return label;
        }

        /// <summary>
        /// A box one unit high in the given colour, used as a thin rule between rows.
        /// </summary>
        BoxView Separator(Color color)
        {
            return new BoxView { HeightRequest = 1, Color = color };
        }

        /// <summary>
        /// Builds the detail layout in code from shared resources. The casts below throw if a
        /// resource key holds a value of a different type.
        /// </summary>
        View LoadDataTemplate()
        {
            // All five resources are read before any view is built, so a missing or mistyped key
            // throws before a partial layout exists.
            var boldFont = (string)LookupResource("BoldFont");
            var normalFont = (string)LookupResource("NormalFont");
            var grayColor = (Color)LookupResource("GrayColor");
            var stringNull = (IValueConverter)LookupResource("stringNull");
            var amount = (IValueConverter)LookupResource("Amount");

            // The name is centred in a 400 by 60 box and capped at three lines, so a long name
            // cannot push the rows below it further down.
            var nameLabel = new Label
            {
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = boldFont,
                MaxLines = 3,
                WidthRequest = 400,
                HeightRequest = 60
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("PRD_NAME"));

            // The category and subcategory rows carry no visibility binding and show even when
            // their value is empty.
            var categoryRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            categoryRow.Children.Add(CaptionLabel("CATEGORY ", normalFont));
            categoryRow.Children.Add(ValueLabel(new Binding("CATEGORY"), boldFont));

            var subCategoryRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            subCategoryRow.Children.Add(CaptionLabel("SUB CATEGORY ", normalFont));
            subCategoryRow.Children.Add(ValueLabel(new Binding("SUBCATG"), boldFont));

            var hsnRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var hsnCaption = CaptionLabel("HSN CODE ", normalFont);
            // Caption, value and separator each carry the same stringNull visibility binding on
            // HSN_SC, so the three show or hide together. A new field needs the binding on all
            // three.
            hsnCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("HSN_SC", converter: stringNull));
            hsnRow.Children.Add(hsnCaption);
            var hsnValue = ValueLabel(new Binding("HSN_SC"), boldFont);
            hsnValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("HSN_SC", converter: stringNull));
            hsnRow.Children.Add(hsnValue);
            var hsnSeparator = Separator(grayColor);
            hsnSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("HSN_SC", converter: stringNull));

            var gstRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var gstCaption = CaptionLabel("GST ", normalFont);
            gstCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("GSTTAX", converter: stringNull));
            gstRow.Children.Add(gstCaption);
            // With GSTTAX of 18 this shows "18 %".
            var gstValue = ValueLabel(new Binding("GSTTAX", stringFormat: "{0} %"), boldFont);
            gstValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("GSTTAX", converter: stringNull));
            gstRow.Children.Add(gstValue);
            var gstSeparator = Separator(grayColor);
            gstSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("GSTTAX", converter: stringNull));

            var rateRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The rate row gets its own visibility binding as well as the value and separator,
            // unlike the HSN and GST rows, where only the children are bound.
            rateRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", converter: stringNull));
            rateRow.Children.Add(CaptionLabel("RATE ", normalFont));
            // The "Amt" parameter is passed to the Amount converter, which decides how the rate is
            // formatted.
            var rateValue = ValueLabel(new Binding("RATE", converter: amount, converterParameter: "Amt"), boldFont);
            rateValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", converter: stringNull));
            // The rate and balance values are centred vertically and start-aligned in their own
            // text. The other value labels keep the helper's defaults.
            rateValue.VerticalOptions = LayoutOptions.Center;
            rateValue.HorizontalTextAlignment = TextAlignment.Start;
            rateValue.VerticalTextAlignment = TextAlignment.Center;
            rateRow.Children.Add(rateValue);
            var rateSeparator = Separator(grayColor);
            rateSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", converter: stringNull));

            var balanceRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            balanceRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("BALANCE", converter: stringNull));
            balanceRow.Children.Add(CaptionLabel("Balance ", normalFont));
            // Balance is bound as raw text, while rate goes through the Amount converter.
            var balanceValue = ValueLabel(new Binding("BALANCE"), boldFont);
            balanceValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("BALANCE", converter: stringNull));
            balanceValue.VerticalOptions = LayoutOptions.Center;
            balanceValue.HorizontalTextAlignment = TextAlignment.Start;
            balanceValue.VerticalTextAlignment = TextAlignment.Center;
            balanceRow.Children.Add(balanceValue);
            var balanceSeparator = Separator(grayColor);
            balanceSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("BALANCE", converter: stringNull));

            var details = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(25, 10, 25, 5)
            };
            details.Children.Add(nameLabel);
            // This separator and those for category and subcategory have no visibility binding and
            // always show. Only the HSN, GST, rate and balance separators can hide.
            details.Children.Add(Separator(grayColor));
            details.Children.Add(categoryRow);
            details.Children.Add(Separator(grayColor));
            details.Children.Add(subCategoryRow);
            details.Children.Add(Separator(grayColor));
            // Each bound row is followed by its own separator, which hides along with it, so an
            // empty field leaves no stray rule behind.
            details.Children.Add(hsnRow);
            details.Children.Add(hsnSeparator);
            details.Children.Add(gstRow);
            details.Children.Add(gstSeparator);
            details.Children.Add(rateRow);
            details.Children.Add(rateSeparator);
            details.Children.Add(balanceRow);
            details.Children.Add(balanceSeparator);

            // This wrapper has zero margin and spacing and gives the ViewCell a single root view
            // around details.
            var cellLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cellLayout.Children.Add(details);

            var section = new TableSection();
            // A single ViewCell holds all details. HasUnevenRows on the table below lets this cell
            // take its full height instead of a fixed row height.
            section.Add(new ViewCell { View = cellLayout });
            var tableRoot = new TableRoot();
            tableRoot.Add(section);

            var table = new TableView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                Root = tableRoot
            };

            // The grid's titleColor3 background shows through the ColumnSpacing of 2 as a thin
            // line between the buttons. The negative side margins of 2 stretch the bar slightly
            // past the edges.
            var buttons = new Grid
            {
                ColumnSpacing = 2,
                Padding = new Thickness(0),
                BackgroundColor = (Color)LookupResource("titleColor3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(-2, 0, -2, 0),
                HeightRequest = 100
            };
            // Two equal star columns split the width evenly. Any equal star values give the same
            // result.
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var specificationButton = new Button
            {
                Text = "Specification",
                BackgroundColor = (Color)LookupResource("titleColor"),
                TextColor = Color.White,
                FontFamily = boldFont,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The handlers are attached on every build, so each call to LoadDataTemplate produces
            // new buttons with their own subscriptions.
            specificationButton.Clicked += Specification_Clicked;
            // Column 0 holds Specification and column 1 holds Book Now, so the two buttons take
            // the left and right halves.
            Grid.SetColumn(specificationButton, 0);
            buttons.Children.Add(specificationButton);

            var bookButton = new Button
            {
                Text = "Book Now",
                BackgroundColor = (Color)LookupResource("titleColor"),
                TextColor = Color.White,
                FontFamily = boldFont,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            bookButton.Clicked += BookNow_Clicked;
            Grid.SetColumn(bookButton, 1);
            buttons.Children.Add(bookButton);

            // The table fills the space above and the button bar is added last, so the bar sits at
            // the bottom. The returned stack is not attached to the page here.
            var page = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            page.Children.Add(table);
            page.Children.Add(buttons);
            return page;
        }
    }
}
