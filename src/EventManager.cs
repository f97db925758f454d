using System.Collections.Generic;

/// <summary>
/// Named events: handlers registered under a name all run on Send.
/// </summary>
public class EventManager : Singleton<EventManager>
{
    public delegate void EventHandler(params object[] param);

    private Dictionary<string, List<EventHandler>> handlerDic = new Dictionary<string, List<EventHandler>>();

    public void Register(string name, EventHandler handler)
    {
        if (!handlerDic.ContainsKey(name))
        {
            handlerDic[name] = new List<EventHandler>();
        }
        handlerDic[name].Add(handler);
    }

    public void UnRegister(string name, EventHandler handler)
    {
        if (handlerDic.ContainsKey(name))
        {
            handlerDic[name].Remove(handler);
        }
    }

    /// <summary>
    /// Runs on a copy of the list, so a handler may unregister while it runs.
    /// </summary>
    public void Send(string name, params object[] param)
    {
        if (!handlerDic.ContainsKey(name))
        {
            return;
        }
        foreach (var handler in handlerDic[name].ToArray())
        {
            handler(param);
        }
    }
}
