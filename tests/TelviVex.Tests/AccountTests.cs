/*
 * Drives the app's Account and More tabs end to end through the test harness and checks the screen
 * text. The Account helper registers a device for a mobile number, starts the app, waits for the
 * dashboard image and opens the Account tab, so each test begins at the Account menu. The booking
 * test seeds a cart line and an order over HTTP before the app starts, so both exist on first
 * load. A small extension walks Xamarin logical children so a card view's labels can be read
 * directly.
 */
using System.Linq;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Waits on the Dispatch entry because every customer in these tests has it. Each Assert passes
    /// the screen text as its message, so a failure shows what was visible.
    /// </summary>
    static Harness Account(string mobile = "9876543210")
    {
        var h = new Harness().Registered(mobile);
        h.Start();
        Assert.True(h.WaitFor("kitchen.png"), h.Screen);
        h.Phone.SelectTab("Account");
        Assert.True(h.WaitFor("Dispatch"), h.Screen);
        return h;
    }

    [Fact]
    public void Menu_shows_outstanding_and_ledger_only_for_customers_with_those_rights()
    {
        using (var h = Account())
            Assert.Contains("Row 4: Ledger", h.Screen);
        // This second mobile number's customer lacks those rights, so neither entry appears.
        using (var h = Account("9123456780"))
        {
            Assert.DoesNotContain("Outstanding", h.Screen);
            Assert.DoesNotContain("Ledger", h.Screen);
        }
    }

    [Fact]
    public void Booking_lists_order_dates_and_their_lines_with_a_detail_panel()
    {
        using var h = new Harness().Registered();
        // Five units of KC101 at 450.00 each give the 2,250.00 total waited for below. The remark
        // is checked later in the detail panel.
        h.Get($"SaveCart.aspx?unid={h.DeviceId}&prd_code=KC101&quantity=5&remarks=urgent");
        h.Get($"SaveOrder.aspx?unid={h.DeviceId}");
        var phone = h.Start();
        h.WaitFor("kitchen.png");
        phone.SelectTab("Account");
        h.WaitFor("Booking");
        phone.Tap("Booking");
        Assert.True(h.WaitFor("₹2,250.00"), h.Screen);
        // The first tap on Row 1 expands the date into its order lines. The second tap opens the
        // detail panel, which Back then closes.
        phone.Tap("Row 1");
        Assert.True(h.WaitFor("ORD/1"), h.Screen);
        Assert.Contains("Pending", h.Screen);
        phone.Tap("Row 1");
        Assert.Contains("Order No.: ORD/1", h.Screen);
        Assert.Contains("Remarks: urgent", h.Screen);
        Assert.True(phone.Back());
        Assert.DoesNotContain("Remarks: urgent", h.Screen);
    }

    [Fact]
    public void Dispatch_detail_shows_header_fields_and_lines()
    {
        using var h = Account();
        h.Phone.Tap("Dispatch");
        Assert.True(h.WaitFor("INV/102"), h.Screen);
        // Tapping an invoice other than the newest opens its header fields, its item lines and its
        // remark text.
        h.Phone.Tap("INV/101");
        Assert.True(h.WaitFor("A/c Name : Asha Stores"), h.Screen);
        Assert.Contains("Transport: VRL Logistics", h.Screen);
        Assert.DoesNotContain("OF3", h.Screen);
        Assert.Contains("Non-stick Frying Pan 24 cm", h.Screen);
        Assert.Contains("Sent by road, 2 cartons.", h.Screen);
    }

    [Fact]
    public void Outstanding_totals_with_its_sign_and_opens_only_bills_with_details()
    {
        using var h = Account();
        h.Phone.Tap("Outstanding");
        // Under the DbCr rule in AmountTests, the total is shown with Db.
        Assert.True(h.WaitFor("₹6,540.00 Db"), h.Screen);
        // The OPENING row has no bill details, so it raises an alert that must be dismissed before
        // the next tap works.
        h.Phone.Tap("OPENING");
        Assert.Contains("ALERT TelviVex: Details not available", h.Screen);
        h.Phone.Answer(false);
        h.Phone.Tap("INV/102");
        Assert.True(h.WaitFor("Spin Mop with Bucket"), h.Screen);
    }

    [Fact]
    public void Ledger_shows_opening_debit_credit_and_closing()
    {
        using var h = Account();
        h.Phone.Tap("Ledger");
        // Opening 500.00 Db plus 8,040.00 less 2,000.00 gives the closing 6,540.00 Db. This is the
        // same figure as the outstanding total.
        Assert.True(h.WaitFor("₹8,040.00"), h.Screen);
        Assert.Contains("₹500.00 Db", h.Screen);
        Assert.Contains("₹2,000.00", h.Screen);
        Assert.Contains("₹6,540.00 Db", h.Screen);
    }

    [Fact]
    public void More_shows_the_company_lines_that_are_present()
    {
        using var h = Account();
        h.Phone.SelectTab("More");
        Assert.True(h.WaitFor("Telvi Wholesale Traders"), h.Screen);
        Assert.Contains("Tel No.:020-25550101", h.Screen);
        Assert.Contains("Email.: orders@telvi.example", h.Screen);
        // The test leaves More for the cart and then stops the service. This makes the request
        // started by the Home toolbar button fail with the connection alert.
        h.Phone.Tap("cart.png");
        h.ServiceDown();
        h.Phone.Tap("Toolbar Home");
        Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
    }

    [Fact]
    public void Back_on_a_first_tab_page_asks_and_yes_closes_the_app()
    {
        using var h = Account();
        // Declining the exit prompt leaves Exits at zero. On the Home tab, confirming it counts
        // exactly one exit.
        Assert.True(h.Phone.Back());
        Assert.Contains("ALERT TelviVex: Do you want to exit?", h.Screen);
        h.Phone.Answer(false);
        Assert.Equal(0, h.Exits);
        h.Phone.SelectTab("Home");
        h.Phone.Back();
        h.Phone.Answer(true);
        Assert.Equal(1, h.Exits);
    }

    [Fact]
    public void Card_view_shows_an_items_fields()
    {
        using var h = new Harness();
        h.Start();
        // The item has no date set, so the Date label keeps only its prefix; only visible labels
        // are compared, in layout order.
        var card = new zalveRix.CardView { BindingContext = new TelviVex.CartDetail { PRD_NAME = "Spin Mop", PRD_CODE = "HC301", AMT = "3 Pcs" } };
        var labels = card.Descendants<Xamarin.Forms.Label>().Where(l => l.IsVisible).Select(l => l.Text).ToList();
        Assert.Equal(new[] { "Spin Mop", "Code: HC301", "Date: ", "3 Pcs" }, labels);
    }
}

static class ElementExtensions
{
    /// <summary>
    /// Searches depth first: each logical child that is a T is yielded before its own descendants.
    /// The starting element itself is never included.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<T> Descendants<T>(this Xamarin.Forms.Element element) =>
        ((Xamarin.Forms.IElementController)element).LogicalChildren.SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(c.Descendants<T>()));
}
