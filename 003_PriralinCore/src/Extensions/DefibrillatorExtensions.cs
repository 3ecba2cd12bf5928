using Priralin.Core.Dto;
using Priralin.Core.Localization;
using Priralin.Core.Models;

namespace Priralin.Core.Extensions;

/// <summary>
/// Opening state of a defibrillator at the current local time. "Soon" means within 30 minutes.
/// </summary>
public static class DefibrillatorExtensions
{
    private const int MinutesPerDay = 24 * 60;
    private const int SoonMinutes = 30;

    public static DefibrillatorOpeningHours GetOpeningHours(this Defibrillator defibrillator, IApplicationLocalization localization)
    {
        var (status, hours) = GetStatus(defibrillator, DateTime.Now);
        return status switch
        {
            Status.NotActive => new(defibrillator, OpeningImportance.Closed, localization.DefibrillatorStatusNotActive),
            Status.AlwaysOpen => new(defibrillator, OpeningImportance.Open, localization.DefibrillatorStatusAlwaysOpen),
            Status.Unknown => new(defibrillator, OpeningImportance.Unknown, localization.DefibrillatorStatusUnknown),
            Status.ClosingSoon => new(defibrillator, OpeningImportance.Warning, localization.DefibrillatorStatusClosingSoon),
            Status.OpenAtTime => new(defibrillator, OpeningImportance.Open, $"{localization.DefibrillatorStatusOpenAtTime} {hours}"),
            Status.ClosedOpensSoon => new(defibrillator, OpeningImportance.Warning, localization.DefibrillatorStatusClosedOpensSoon),
            _ => new(defibrillator, OpeningImportance.Closed, localization.DefibrillatorStatusClosed),
        };
    }

    /// <summary>
    /// Open when always open or open now, Schedule when the hours are unknown, otherwise Closed
    /// (inactive, or closed now); matches the colour of <see cref="GetOpeningHours"/>.
    /// </summary>
    public static OpenStatus IsOpen(this Defibrillator defibrillator)
    {
        return GetStatus(defibrillator, DateTime.Now).Status switch
        {
            Status.AlwaysOpen or Status.OpenAtTime or Status.ClosingSoon => OpenStatus.Open,
            Status.Unknown => OpenStatus.Schedule,
            _ => OpenStatus.Closed,
        };
    }

    private static (Status Status, string Hours) GetStatus(Defibrillator defibrillator, DateTime now)
    {
        if (!defibrillator.IsActive)
        {
            return (Status.NotActive, "");
        }

        if (defibrillator.AlwaysOpen)
        {
            return (Status.AlwaysOpen, "");
        }

        if (defibrillator.OpeningHours is not { Length: 7 } openingHours)
        {
            return (Status.Unknown, "");
        }

        // Monday is entry 0.
        var today = ((int)now.DayOfWeek + 6) % 7;
        var minute = now.TimeOfDay.TotalMinutes;

        // Yesterday's, today's and tomorrow's hours in minutes from today's midnight, in time
        // order, so that hours running past midnight are seen from both days.
        var periods = new List<(int Start, int End, string Text)>(3);
        for (var day = -1; day <= 1; day++)
        {
            var text = openingHours[(today + day + 7) % 7];
            if (TryParsePeriod(text, out var start, out var end))
            {
                periods.Add((day * MinutesPerDay + start, day * MinutesPerDay + end, text!.Trim()));
            }
        }

        foreach (var period in periods)
        {
            if (minute < period.Start || minute >= period.End)
            {
                continue;
            }

            // Hours that continue straight into the next period (e.g. 00:00-24:00 every day) do not close.
            var closing = period.End;
            foreach (var next in periods)
            {
                if (next.Start <= closing && next.End > closing)
                {
                    closing = next.End;
                }
            }

            return (closing - minute <= SoonMinutes ? Status.ClosingSoon : Status.OpenAtTime, period.Text);
        }

        var opensSoon = periods.Any(period => period.Start > minute && period.Start - minute <= SoonMinutes);
        return (opensSoon ? Status.ClosedOpensSoon : Status.Closed, "");
    }

    /// <summary>
    /// Reads "HH:mm-HH:mm" into minutes from midnight; an end at or before the start is on the next
    /// day. False for a blank or malformed entry, which counts as closed.
    /// </summary>
    private static bool TryParsePeriod(string? text, out int start, out int end)
    {
        start = end = 0;
        var parts = text?.Split('-');
        if (parts is not { Length: 2 } || !TryParseTime(parts[0], out start) || !TryParseTime(parts[1], out end))
        {
            return false;
        }

        if (end <= start)
        {
            end += MinutesPerDay;
        }

        return true;
    }

    private static bool TryParseTime(string text, out int minutes)
    {
        minutes = 0;
        var parts = text.Trim().Split(':');
        if (parts.Length != 2 ||
            !int.TryParse(parts[0], out var hour) ||
            !int.TryParse(parts[1], out var minute) ||
            hour is < 0 or > 24 || minute is < 0 or > 59 || (hour == 24 && minute != 0))
        {
            return false;
        }

        minutes = hour * 60 + minute;
        return true;
    }

    private enum Status
    {
        NotActive,
        AlwaysOpen,
        Unknown,
        ClosingSoon,
        OpenAtTime,
        ClosedOpensSoon,
        Closed,
    }
}
