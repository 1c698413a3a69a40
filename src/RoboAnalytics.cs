using UnityEngine;
using Welderix.Util;

/// <summary>
/// Added to the GameManager object. Records every AnalyticEventMessage sent through the router by
/// writing it to the log.
/// </summary>
public class RoboAnalytics : MonoBehaviour
{
    private MessageRouter.Handler _messageHandler;

    void Awake()
    {
        _messageHandler = new MessageRouter.Handler();
        _messageHandler.AddHandler<AnalyticEventMessage>(OnAnalyticEvent);
    }

    void OnDestroy()
    {
        if (_messageHandler != null) _messageHandler.RemoveAll();
    }

    private void OnAnalyticEvent(AnalyticEventMessage msg)
    {
        Debug.Log("Analytics: " + msg.Event);
    }
}
