/*
 * Walks the registration flow: the form's checks, OTP entry with its resend countdown, expiry and
 * resending, approval and re-registering. Service.OtpSeconds is static, so the tests that shorten
 * it save the old value first and restore it in finally, keeping other tests on the normal
 * lifetime. Answer(false) dismisses each alert before the next tap. The service's registrations
 * dictionary shows what the server stored.
 */
using TelviVexServer;
using Xunit;

public class RegistrationTests
{
    /// <summary>
    /// Waits for the Register button so typing lands on a loaded form.
    /// </summary>
    static void Fill(Harness h, string name, string mobile)
    {
        h.WaitFor("(Register)");
        h.Phone.Type("User Name", name);
        h.Phone.Type("Mobile", mobile);
        h.Phone.Tap("(Register)");
    }

    /// <summary>
    /// A nine-digit mobile fails the length check, while letters in the mobile give the same
    /// message as an empty one. None of these cases stores a registration.
    /// </summary>
    [Theory]
    [InlineData("", "9876543210", "Please enter User Name.")]
    [InlineData("Ravi", "", "Please enter User Mobile No.")]
    [InlineData("Ravi", "987654321", "Please enter valid User Mobile No.")]
    [InlineData("Ravi", "98765abcde", "ALERT TelviVex: Please enter User Mobile No.")]
    public void Form_checks_name_and_mobile_number(string name, string mobile, string alert)
    {
        using var h = new Harness();
        h.Start();
        Fill(h, name, mobile);
        Assert.Contains(alert, h.Screen);
        Assert.False(h.Service.registrations.ContainsKey(h.DeviceId));
    }

    [Fact]
    public void Register_shows_the_otp_screen_with_its_countdown()
    {
        using var h = new Harness();
        h.Start();
        // The first Register runs with the service down to show the refusal alert. Register is
        // then tapped again without refilling the form.
        h.ServiceDown();
        Fill(h, "Ravi", "9876543210");
        Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
        h.Phone.Answer(false);
        h.ServiceUp();
        h.Phone.Tap("(Register)");
        Assert.True(h.WaitFor("== OTP =="), h.Screen);
        Assert.Contains("An OTP has been sent by SMS to 9876543210.\nEnter it below.", h.Screen.Replace("\r", ""));
        // The Resend label carries a countdown, and this prefix matches any time from 00:50 to
        // 00:59. While it runs, the screen shows a disabled control.
        Assert.True(h.WaitFor("(Resend OTP(00:5"), h.Screen);
        Assert.Contains("disabled", h.Screen);
    }

    [Fact]
    public void Wrong_then_expired_then_resent_then_right_otp()
    {
        var seconds = Service.OtpSeconds;
        // A one-second lifetime lets the countdown end and the OTP expire within the test.
        Service.OtpSeconds = 1;
        try
        {
            using var h = new Harness().Registered(enterOtp: false);
            var phone = h.Start();
            Assert.True(h.WaitFor("== OTP =="), h.Screen);
            phone.Type("OTP", "000000");
            phone.Tap("(Ok)");
            Assert.True(h.WaitFor("Invalid OTP."), h.Screen);
            phone.Answer(false);
            // Resend is enabled once the countdown has run out, when the OTP has expired.
            Assert.True(phone.WaitFor(() => h.Screen.Contains("(Resend OTP)") && !h.Screen.Contains("(Resend OTP) disabled")), h.Screen);
            // The stored OTP is the right one but has expired, so it is rejected with the expiry
            // message.
            phone.Type("OTP", h.Service.registrations[h.DeviceId].Otp);
            phone.Tap("(Ok)");
            Assert.True(h.WaitFor("OTP Expired.Please click on Resend for New OTP."), h.Screen);
            phone.Answer(false);
            // Setting a 60-second lifetime before resending keeps the new OTP valid until it is
            // entered.
            Service.OtpSeconds = 60;
            phone.Tap("(Resend OTP)");
            Assert.True(h.WaitFor("OTP Sent."), h.Screen);
            phone.Answer(false);
            phone.Type("OTP", h.Service.registrations[h.DeviceId].Otp);
            phone.Tap("(Ok)");
            Assert.True(h.WaitFor("verified and approved"), h.Screen);
            Assert.Contains("(Check for Approval)", h.Screen);
        }
        finally
        {
            Service.OtpSeconds = seconds;
        }
    }

    [Fact]
    public void Otp_check_and_resend_report_a_failed_request_and_can_be_tapped_again()
    {
        var seconds = Service.OtpSeconds;
        Service.OtpSeconds = 1;
        try
        {
            using var h = new Harness().Registered(enterOtp: false);
            var phone = h.Start();
            // A newline right after the Resend label means no disabled marker follows. The
            // countdown is therefore over and both buttons can be tapped.
            Assert.True(h.Phone.WaitFor(() => h.Screen.Contains("(Resend OTP)\n")), h.Screen);
            h.ServiceDown();
            phone.Type("OTP", "123456");
            phone.Tap("(Ok)");
            Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
            phone.Answer(false);
            // After a failed check the Ok button is enabled again, so the request can be repeated.
            Assert.True(phone.WaitFor(() => !h.Screen.Contains("(Ok) disabled")), h.Screen);
            phone.Tap("(Resend OTP)");
            Assert.True(h.WaitFor("ALERT TelviVex: Connection refused"), h.Screen);
            phone.Answer(false);
            // After the failed resend, nothing on screen stays disabled.
            Assert.True(phone.WaitFor(() => !h.Screen.Contains("disabled")), h.Screen);
        }
        finally
        {
            Service.OtpSeconds = seconds;
        }
    }

    [Fact]
    public void Check_for_approval_opens_the_dashboard_when_the_back_office_knows_the_mobile()
    {
        using var h = new Harness().Registered(enterOtp: false);
        var phone = h.Start();
        Assert.True(h.WaitFor("== OTP =="), h.Screen);
        phone.Type("OTP", h.Service.registrations[h.DeviceId].Otp);
        phone.Tap("(Ok)");
        Assert.True(h.WaitFor("(Check for Approval)"), h.Screen);
        // The default mobile is known to the back office, so checking approval opens the tabbed
        // dashboard, titled with the user name.
        phone.Tap("(Check for Approval)");
        Assert.True(h.WaitFor("Tabs:"), h.Screen);
        Assert.Equal("Ravi", phone.Shown.Title);
    }

    [Fact]
    public void Unknown_mobile_waits_for_approval()
    {
        // This number is unknown to the back office, so the app starts on the waiting message and
        // checking again changes nothing.
        using var h = new Harness().Registered("9000000009");
        var phone = h.Start();
        Assert.True(h.WaitFor("waiting for approval"), h.Screen);
        phone.Tap("(Check for Approval)");
        Assert.Contains("waiting for approval", h.Screen);
        Assert.DoesNotContain("Tabs:", h.Screen);
    }

    [Fact]
    public void Re_register_removes_the_registration_and_shows_the_empty_form()
    {
        using var h = new Harness().Registered(enterOtp: false);
        var phone = h.Start();
        Assert.True(h.WaitFor("== OTP =="), h.Screen);
        phone.Tap("(Re-Register)");
        Assert.True(h.WaitFor("(Register)"), h.Screen);
        // The name entry shows only its placeholder, meaning the form was cleared. The server also
        // no longer holds the device's registration.
        Assert.Contains("Entry <Enter User Name.>: \n", h.Screen.Replace("\r", ""));
        Assert.False(h.Service.registrations.ContainsKey(h.DeviceId));
    }
}
