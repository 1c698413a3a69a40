using Robomodo.Util;

/// <summary>
/// Carries an AnalyticEvent through the MessageRouter to RoboAnalytics.
/// </summary>
public class AnalyticEventMessage : Message
{
    public readonly AnalyticEvent Event;

    public AnalyticEventMessage(Header h, AnalyticEvent analyticEvent) : base(h)
    {
        Event = analyticEvent;
    }
}
