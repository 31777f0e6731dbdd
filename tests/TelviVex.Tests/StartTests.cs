/*
 * Checks which first screen the app opens at startup: the register form for a new device, the
 * dashboard for a registered one, and a retry page when offline that starts over once connected.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void New_device_opens_the_register_form()
    {
        using var h = new Harness();
        h.Start();
        // The screen text is passed as the assertion message, so a failure shows what was on
        // screen.
        Assert.True(h.WaitFor("(Register)"), h.Screen);
        Assert.Contains("Entry <Enter User Name.>", h.Screen);
    }

    [Fact]
    public void Approved_device_opens_the_dashboard_with_its_user_name()
    {
        using var h = new Harness().Registered();
        var phone = h.Start();
        Assert.True(h.WaitFor("Tabs:"), h.Screen);
        Assert.Equal("Ravi", phone.Shown.Title);
        Assert.True(h.WaitFor("kitchen.png"), h.Screen);
    }

    [Fact]
    public void No_connection_shows_the_retry_page_which_starts_again()
    {
        using var h = new Harness();
        // Set before Start so startup reads no connection.
        Plugin.Connectivity.CrossConnectivity.Current = new Offline();
        var phone = h.Start();
        Assert.True(h.WaitFor("No Internet Connection"), h.Screen);
        // The real connectivity is restored before Retry so the restart proceeds to registration.
        Plugin.Connectivity.CrossConnectivity.Current = new Plugin.Connectivity.ConnectivityImplementation();
        phone.Tap("Retry");
        Assert.True(h.WaitFor("(Register)"), h.Screen);
    }

    class Offline : Plugin.Connectivity.IConnectivity
    {
        public bool IsConnected => false;
    }
}
