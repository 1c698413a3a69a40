using System;

public static class RGUITools
{
    /// <summary>
    /// Formats a duration, rounded up to whole seconds. The long form names the two largest units
    /// ("2h 05m", "10m 00s", "45s"); the short form is a clock ("1:02:03", "4:05").
    /// </summary>
    public static string Timestamp(double seconds, bool longForm)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Ceiling(Math.Max(seconds, 0.0)));
        int hours = (int)t.TotalHours;

        if (longForm)
        {
            if (hours > 0) return string.Format("{0}h {1:00}m", hours, t.Minutes);
            if (t.Minutes > 0) return string.Format("{0}m {1:00}s", t.Minutes, t.Seconds);
            return string.Format("{0}s", t.Seconds);
        }

        if (hours > 0) return string.Format("{0}:{1:00}:{2:00}", hours, t.Minutes, t.Seconds);
        return string.Format("{0}:{1:00}", t.Minutes, t.Seconds);
    }
}
