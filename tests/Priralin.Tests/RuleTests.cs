/*
 * Checks two rules that need no server: phone number validation with normalization, and the
 * opening-hour status of defibrillators. The hour cases build schedules from offsets to
 * DateTime.Now, so they follow the clock at run time. Each case is reduced to the first word of
 * the text, the importance and IsOpen, so the assertions do not depend on the times printed after
 * that word.
 */
using NSubstitute;
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Core.Localization;
using Priralin.Core.Utils;
using Xunit;

namespace Priralin.Tests;

public class RuleTests
{
    [Theory]
    [InlineData("912 34 567", true, "+4791234567")]
    [InlineData("+47 91234567", true, "+4791234567")]
    [InlineData("0047-91234567", true, "+4791234567")]
    [InlineData("+1 111111111", true, "+1111111111")]
    [InlineData("12345678", false, "")]
    [InlineData("+47 9123456", false, "")]
    [InlineData("9123abcd", false, "")]
    public void Phone_numbers_are_validated_and_normalized(string phone, bool success, string normalized)
    {
        // The 0047 and +47 prefixes give the same result. A seven-digit national part fails, as do
        // letters, and every failure returns an empty number.
        var result = PhoneUtil.ValidatePhoneNumber(phone);

        Assert.Equal((success, normalized), (result.Success, result.ResultNumber));
    }

    [Fact]
    public void Opening_hours_follow_the_clock()
    {
        var localization = Substitute.For<IApplicationLocalization>();
        localization.DefibrillatorStatusOpenAtTime.Returns("Open");
        localization.DefibrillatorStatusClosingSoon.Returns("Closing soon");
        localization.DefibrillatorStatusClosedOpensSoon.Returns("Opens soon");
        localization.DefibrillatorStatusClosed.Returns("Closed");
        localization.DefibrillatorStatusNotActive.Returns("Not active");
        localization.DefibrillatorStatusUnknown.Returns("Unknown");
        var now = DateTime.Now;
        // The same range for all seven days, so the weekday does not change the outcome.
        Defibrillator Every_day(TimeSpan from, TimeSpan to) => new()
        {
            OpeningHours = Enumerable.Repeat($"{now + from:HH:mm}-{now + to:HH:mm}", 7).ToArray()
        };
        (string, OpeningImportance, OpenStatus) State(Defibrillator d)
        {
            var hours = d.GetOpeningHours(localization);
            // Only the first word is kept, since the rest of the text can carry times.
            return (hours.TextValue.Split(' ')[0], hours.OpeningImportance, d.IsOpen());
        }

        // Worked case: open from an hour ago until two hours ahead gives Open. Closing in 10
        // minutes is a Warning while still open, and opening in 10 minutes is a Warning while
        // closed.
        Assert.Equal(("Open", OpeningImportance.Open, OpenStatus.Open), State(Every_day(TimeSpan.FromHours(-1), TimeSpan.FromHours(2))));
        Assert.Equal(("Closing", OpeningImportance.Warning, OpenStatus.Open), State(Every_day(TimeSpan.FromHours(-2), TimeSpan.FromMinutes(10))));
        Assert.Equal(("Opens", OpeningImportance.Warning, OpenStatus.Closed), State(Every_day(TimeSpan.FromMinutes(10), TimeSpan.FromHours(3))));
        Assert.Equal(("Closed", OpeningImportance.Closed, OpenStatus.Closed), State(Every_day(TimeSpan.FromHours(2), TimeSpan.FromHours(3))));
        // An inactive defibrillator reads as not active and closed, even with AlwaysOpen set.
        Assert.Equal(("Not", OpeningImportance.Closed, OpenStatus.Closed), State(new Defibrillator { IsActive = false, AlwaysOpen = true }));
        // With no opening hours at all, the text is Unknown and IsOpen answers Schedule.
        Assert.Equal(("Unknown", OpeningImportance.Unknown, OpenStatus.Schedule), State(new Defibrillator()));
    }
}
