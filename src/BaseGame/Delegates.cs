/*
 * Callback shapes of the framework; event and listener callbacks both receive the event id first,
 * then its arguments.
 */
using UnityEngine;

namespace BaseGame
{
    public delegate void UpdateCallback();

    public delegate void GUICallback();

    public delegate void TimerCallback(Timer timer, params object[] arguments);

    public delegate void EventCallback(int evt, params object[] arguments);

    public delegate void ListenerCallback(int evt, params object[] arguments);

    public delegate void ComponentEventCallback(ComponentEvent evt);
}
