/*
 * Exercises the shopping screens end to end: browsing Home from main category down to a product,
 * the cart badge, detail cards, booking into the cart, search, new arrivals, and the cart page
 * through checkout. Dashboard starts a registered device and waits for the home image.
 * ProductDetail continues from there through Row 1 and Cookware to a chosen product. KC101 costs
 * 450.00 a unit, which lets totals be checked by hand. Several tests stop the service mid-flow to
 * check that a failed request shows the refusal alert and that the screen recovers after
 * ServiceUp.
 */
using Xunit;

public class ShopTests
{
    static Harness Dashboard()
    {
        var h = new Harness().Registered();
        h.Start();
        Assert.True(h.WaitFor("kitchen.png"), h.Screen);
        return h;
    }

    [Fact]
    public void Home_walks_main_category_category_sub_category_product_with_filters()
    {
        using var h = Dashboard();
        var phone = h.Phone;
        phone.Tap("Row 1");
        Assert.True(h.WaitFor("Storage"), h.Screen);
        Assert.Equal("Kitchen", phone.Shown.Title);
        // Filtering ignores case: STOR keeps Storage and drops Cookware, and a single space brings
        // the full list back.
        phone.Type("Search", "STOR");
        Assert.DoesNotContain("Cookware", h.Screen);
        phone.Type("Search", " ");
        Assert.Contains("Cookware", h.Screen);
        // With the service down, opening a category fails, and Back returns to the list before the
        // retry.
        h.ServiceDown();
        phone.Tap("Cookware");
        Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
        phone.Answer(false);
        h.ServiceUp();
        phone.Back();
        phone.Tap("Cookware");
        Assert.True(h.WaitFor("Frying Pans"), h.Screen);
        phone.Type("Search", "pan");
        Assert.DoesNotContain("Pressure Cookers", h.Screen);
        phone.Tap("Frying Pans");
        Assert.True(h.WaitFor("Non-stick Frying Pan 24 cm"), h.Screen);
        Assert.Equal("Frying Pans", phone.Shown.Title);
        // The product is tapped by part of its name. Its detail page is titled with the full name
        // and shows the 87.50 price.
        phone.Tap("Non-stick");
        Assert.True(h.WaitFor("Book Now"), h.Screen);
        Assert.Equal("Non-stick Frying Pan 24 cm", phone.Shown.Title);
        Assert.Contains("₹87.50", h.Screen);
    }

    [Fact]
    public void Cart_badge_counts_the_lines_on_each_page()
    {
        using var h = new Harness().Registered();
        h.Get($"SaveCart.aspx?unid={h.DeviceId}&prd_code=KC101&quantity=5");
        var phone = h.Start();
        // One saved cart line shows as 1 on the cart icon on both the Home and More pages.
        Assert.True(h.WaitFor("(tap cart.png 1)"), h.Screen);
        phone.SelectTab("More");
        Assert.True(h.WaitFor("(tap cart.png 1)"), h.Screen);
    }

    static Harness ProductDetail(string subCategory, string product)
    {
        var h = Dashboard();
        h.Phone.Tap("Row 1");
        h.WaitFor("Cookware");
        h.Phone.Tap("Cookware");
        h.WaitFor(subCategory);
        h.Phone.Tap(subCategory);
        h.WaitFor(product);
        h.Phone.Tap(product);
        Assert.True(h.WaitFor("Book Now"), h.Screen);
        return h;
    }

    [Fact]
    public void Detail_cards_swipe_and_show_specification_and_pictures()
    {
        using var h = ProductDetail("Pressure Cookers", "5 L");
        var phone = h.Phone;
        Assert.Equal("Steel Pressure Cooker 5 L", phone.Shown.Title);
        // The 5 L product opens as the second of two cards. Swiping back shows the 3 L card and
        // retitles the page.
        Assert.Contains("Carousel 2/2", h.Screen);
        phone.Swipe(false);
        Assert.Equal("Steel Pressure Cooker 3 L", phone.Shown.Title);
        Assert.Contains("(tap kc101.jpg)", h.Screen);
        // The specification panel shows the description and code, and Back closes it.
        phone.Tap("(Specification)");
        Assert.Contains("Stainless steel, induction base.", h.Screen);
        Assert.Contains("KC101", h.Screen);
        Assert.True(phone.Back());
        Assert.DoesNotContain("induction base", h.Screen);
        // Tapping the picture opens the side image without changing the title.
        phone.Tap("(tap kc101.jpg)");
        Assert.Equal("Steel Pressure Cooker 3 L", phone.Shown.Title);
        Assert.Contains("<kc101_side.jpg>", h.Screen);
    }

    [Fact]
    public void Book_now_checks_the_minimum_and_saves_to_the_cart()
    {
        using var h = ProductDetail("Pressure Cookers", "3 L");
        var phone = h.Phone;
        phone.Tap("(Book Now)");
        // The quantity entry starts at 5, the minimum for KC101. Typing 3 shows 3 × 450.00 =
        // 1350.00, and saving that is refused with the minimum toast.
        Assert.Contains("Entry <>: 5", h.Screen);
        phone.Type("Entry <>", "3");
        Assert.Contains("= ₹ 1350.00", h.Screen);
        phone.Tap("(Save)");
        Assert.Contains("TOAST Minimum order quantity for this product is 5. Please add more quantity", h.Screen);
        phone.Tap("(Book Now)");
        // An empty quantity raises an alert rather than a toast.
        phone.Type("Entry <>", "");
        phone.Tap("(Save)");
        Assert.Contains("Please enter Quantity.", h.Screen);
        phone.Answer(false);
        // 6 meets the minimum, so the line is saved and the badge shows 1. Saving the same product
        // again is refused as a duplicate.
        phone.Type("Entry <>", "6");
        phone.Tap("(Save)");
        Assert.True(h.WaitFor("TOAST Booking Done Successfully!"), h.Screen);
        Assert.True(h.WaitFor("(tap cart.png 1)"), h.Screen);
        phone.Tap("(Book Now)");
        phone.Tap("(Save)");
        Assert.True(h.WaitFor("TOAST Item already exists in the cart."), h.Screen);
        // Marking the registration unapproved on the server makes the next save return the
        // invalid-user toast.
        h.Service.registrations[h.DeviceId].Approved = false;
        phone.Tap("(Book Now)");
        phone.Tap("(Save)");
        Assert.True(h.WaitFor("TOAST Invalid User. Please check your subscription!"), h.Screen);
        h.ServiceDown();
        phone.Tap("(Book Now)");
        phone.Tap("(Save)");
        Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
    }

    [Fact]
    public void Search_checks_blank_text_and_finds_by_name_or_code()
    {
        using var h = Dashboard();
        var phone = h.Phone;
        phone.SelectTab("Search");
        // An empty search box alerts before any request. zzz returns the no-items message, and st3
        // finds Steel Container Set of 3.
        phone.Tap("(Search)");
        Assert.Contains("ALERT TelviVex: Please enter Search Text.", h.Screen);
        phone.Answer(false);
        phone.Type("Enter Text to be searched", "zzz");
        phone.Tap("(Search)");
        Assert.True(h.WaitFor("No Items present for this criteria"), h.Screen);
        phone.Type("Enter Text to be searched", "st3");
        phone.Tap("(Search)");
        Assert.True(h.WaitFor("Steel Container Set of 3"), h.Screen);
        h.ServiceDown();
        phone.Tap("(Search)");
        Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
        // A failed search also clears the earlier results from the screen.
        Assert.DoesNotContain("Steel Container", h.Screen);
        phone.Answer(false);
        h.ServiceUp();
        phone.Tap("(Search)");
        Assert.True(h.WaitFor("Steel Container Set of 3"), h.Screen);
        phone.Tap("Steel Container");
        Assert.True(h.WaitFor("Book Now"), h.Screen);
        Assert.Equal("Steel Container Set of 3", phone.Shown.Title);
    }

    [Fact]
    public void New_arrivals_list_only_new_products()
    {
        using var h = Dashboard();
        var phone = h.Phone;
        phone.SelectTab("New");
        Assert.True(h.WaitFor("Mops"), h.Screen);
        // Only new products appear: Steel Containers are absent, and Pressure Cookers lists 5 L
        // but not 3 L.
        Assert.DoesNotContain("Steel Containers", h.Screen);
        phone.Tap("Pressure Cookers");
        Assert.True(h.WaitFor("5 L"), h.Screen);
        Assert.DoesNotContain("3 L", h.Screen);
        phone.Tap("5 L");
        Assert.True(h.WaitFor("Book Now"), h.Screen);
    }

    [Fact]
    public void Cart_edits_removes_and_checks_out()
    {
        using var h = new Harness().Registered();
        // Two lines are seeded before start: KC101 × 5 = 2,250.00, and KC205 × 12 makes the
        // 3,300.00 total. That puts KC205 at 1,050.00 / 12 = 87.50 a unit.
        h.Get($"SaveCart.aspx?unid={h.DeviceId}&prd_code=KC101&quantity=5");
        h.Get($"SaveCart.aspx?unid={h.DeviceId}&prd_code=KC205&quantity=12");
        var phone = h.Start();
        h.WaitFor("(tap cart.png 2)");
        phone.Tap("(tap cart.png 2)");
        Assert.True(h.WaitFor("Row 2"), h.Screen);
        Assert.Contains("₹ 3300.00", h.Screen);
        // The index picks which row's button to tap, with 0 being the first.
        phone.Tap("(Edit)", 0);
        Assert.Contains("= ₹ 2250.00", h.Screen);
        // 4 is under the minimum of 5 and is refused. 10 updates the total to 10 × 450.00 +
        // 1,050.00 = 5,550.00.
        phone.Type("Entry <>: 5", "4");
        phone.Tap("(Update)");
        Assert.Contains("TOAST Minimum order quantity for this product is 5.", h.Screen);
        phone.Tap("(Edit)", 0);
        phone.Type("Entry <>: 5", "10");
        phone.Tap("(Update)");
        Assert.True(h.WaitFor("₹ 5550.00"), h.Screen);
        // Removing the second row asks for confirmation, which Answer(true) gives.
        phone.Tap("(Remove)", 1);
        phone.Answer(true);
        Assert.True(h.WaitFor("TOAST This Product has been removed from cart."), h.Screen);
        Assert.DoesNotContain("Row 2", h.Screen);
        // An unapproved registration makes checkout fail with a generic toast and no confirmation
        // toast.
        h.Service.registrations[h.DeviceId].Approved = false;
        phone.Tap("(Checkout / Confirm Order)");
        phone.Answer(true);
        Assert.True(h.WaitFor("TOAST Some Issue. Please try again."), h.Screen);
        Assert.DoesNotContain(Android.App.AndroidHost.Toasts, t => t.Contains("confirmed"));
        h.Service.registrations[h.DeviceId].Approved = true;
        h.ServiceDown();
        phone.Tap("(Checkout / Confirm Order)");
        phone.Answer(true);
        Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
        phone.Answer(false);
        h.ServiceUp();
        phone.Tap("(Checkout / Confirm Order)");
        phone.Answer(true);
        // A successful checkout empties the cart on the server and records the booking with the
        // updated quantity of 10.
        Assert.True(h.WaitFor("No Items present in CART"), h.Screen);
        Assert.Contains("\"CNT\":0", h.Get($"getCart.aspx?unid={h.DeviceId}"));
        Assert.Contains("\"QUANTITY\":10", h.Get($"getBooking.aspx?unid={h.DeviceId}&option=summary"));
        // The Home toolbar button leads back to the tabbed dashboard.
        phone.Tap("Toolbar Home");
        Assert.True(h.WaitFor("Tabs:"), h.Screen);
    }
}
