/*
 * Completes the PDetail page by loading its XAML layout and then copying each named element into a
 * field, so the page's other code can reach labels, entries, layouts and the two carousels
 * directly. LoadImageCell builds one reusable product-image cell per call: a cached image whose
 * source comes from the PRD_IMG property of the cell's binding context, with a tap handler
 * attached.
 */
using System;
using FFImageLoading.Forms;
using PanCardView;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace TelviVex

{
	public partial class PDetail : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// The XAML must be loaded first, because the name lookups below only search the elements
		/// it creates.
		/// </summary>
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<TelviVex.PDetail>(this,typeof(global::TelviVex.PDetail));			
			// Each lookup casts to the declared type, so renaming or retyping an element in the
			// XAML requires changing the matching line here.
			this.title1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "title1");
			this.cart = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "cart");
			this.cview1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PanCardView.CarouselView>(this, "cview1");
			this.cview = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PanCardView.CarouselView>(this, "cview");
			this.specification = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "specification");
			this.phead = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "phead");
			this.pprd_code = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pprd_code");
			this.mcart = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "mcart");
			this.pmcarton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pmcarton");
			this.inpack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "inpack");
			this.ppacking = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "ppacking");
			this.mmoq = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "mmoq");
			this.pmoq = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pmoq");
			this.punit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "punit");
			this.pprd_unit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pprd_unit");
			this.pdesc = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "pdesc");
			this.pprd_desc = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pprd_desc");
			this.booking = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "booking");
			this.billno = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "billno");
			this.prdcode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "prdcode");
			this.prdname = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "prdname");
			this.prd_unit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "prd_unit");
			this.rate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "rate");
			this.moq = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "moq");
			// qty and remarks are the only Entry controls looked up, so they are the fields here
			// that take text typed by the user.
			this.qty = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "qty");
			this.rt = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "rt");
			this.amt = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "amt");
			this.remarks = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "remarks");
		}

		/// <summary>
		/// Returning object matches the Func&lt;object&gt; factory shape, and each call builds a
		/// new image, gesture recognizer and cell, so no view is shared between items.
		/// </summary>
		private object LoadImageCell()
		{
			// LoadingPlaceholder shows while the image loads and ErrorPlaceholder replaces it if
			// loading fails; DownsampleToViewSize scales the decoded bitmap down to the view's
			// size.
			var image = new CachedImage
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				DownsampleToViewSize = true,
				LoadingPlaceholder = "more.png",
				ErrorPlaceholder = "noimg.png",
				Margin = new Thickness(0, 0, 0, 45),
				BitmapOptimizations = false,
				CacheDuration = TimeSpan.FromDays(500)
			};
			// The path is resolved against the cell's BindingContext, so every item bound to this
			// cell needs a PRD_IMG property.
			image.SetBinding(CachedImage.SourceProperty, "PRD_IMG");

			var tap = new TapGestureRecognizer();
			// The same handler serves every cell, with the tapped image passed as sender.
			tap.Tapped += TapGestureRecognizer_Tapped;
			image.GestureRecognizers.Add(tap);

			// The ViewCell wrapper lets the image be used where a Cell is expected.
			return new ViewCell { View = image };
		}
	}
}
