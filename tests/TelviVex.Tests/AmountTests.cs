/*
 * Checks App.ConvertText, which formats a value by kind: N for amounts, D for dates, and any other
 * kind gives an empty string. The third argument picks the style, such as rupees, a balance sign
 * or a short date.
 */
using TelviVex;
using Xunit;

public class AmountTests
{
    [Fact]
    public void Amounts_show_in_rupees_with_indian_grouping()
    {
        Assert.Equal("₹1,23,456.50", App.ConvertText("N", 123456.5, "Amt"));
        Assert.Equal("1234.50", App.ConvertText("N", 1234.5, ""));
    }

    [Fact]
    public void Balance_sign_becomes_Cr_or_Db()
    {
        Assert.Equal("₹1,500.00 Cr", App.ConvertText("N", 1500, "DbCr"));
        Assert.Equal("₹1,500.00 Db", App.ConvertText("N", -1500, "DbCr"));
        // Zero counts as Db, so only a positive balance shows as Cr.
        Assert.Equal("₹0.00 Db", App.ConvertText("N", 0, "DbCr"));
    }

    [Fact]
    public void Dates_turn_from_day_month_year()
    {
        Assert.Equal("05/03/24", App.ConvertText("D", "5-3-2024", "Dt"));
        Assert.Equal("05 Mar 2024", App.ConvertText("D", "5-3-2024", ""));
        Assert.Equal("2024/03/05", App.ConvertText("D", "2024/03/05", "Dt"));
        Assert.Equal("", App.ConvertText("X", "anything", ""));
    }
}
