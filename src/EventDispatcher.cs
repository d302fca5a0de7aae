/*
 * Keeps an ordered handler list per integer event id. DoEvent calls that id's handlers in the
 * order they were added, and ClearEvent drops every handler except those added with keep.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventDispatcher : MonoBehaviour
{
    public delegate void eventHandler(params object[] ob);

    class Listener
    {
        public eventHandler handler;
        public bool keep;//ClearEvent时保留
    }

    Dictionary<int, List<Listener>> events = new Dictionary<int, List<Listener>>();

    public void AddEvent(int id, eventHandler handler, bool keep = false)
    {
        if (!events.ContainsKey(id))
        {
            events.Add(id, new List<Listener>());
        }
        // There is no duplicate check, so adding one handler twice makes it run twice per DoEvent.
        events[id].Add(new Listener { handler = handler, keep = keep });
    }

    public void RemoveEvent(int id, eventHandler handler)
    {
        if (events.ContainsKey(id))
        {
            // Removes every registration of this handler under the id, whatever its keep flag.
            events[id].RemoveAll(l => l.handler == handler);
        }
    }

    public void RemoveEvent(int id)
    {
        events.Remove(id);
    }

    public void DoEvent(int id, params object[] ob)
    {
        if (events.ContainsKey(id))
        {
            //复制一份，回调中可以移除自己
            foreach (Listener l in events[id].ToArray())
            {
                l.handler(ob);
            }
        }
    }

    public void ClearEvent()
    {
        foreach (List<Listener> list in events.Values)
        {
            list.RemoveAll(l => !l.keep);
        }
    }
}
