// Stand-in for the UI framework's RalvoRo.CommonUI.UIMessageCenter (host): named messages between view models,
// views and the player. Handlers get the message name and its data.
using System;
using System.Collections.Generic;

namespace RalvoRo.CommonUI
{
    public static class UIMessageCenter
    {
        private static readonly Dictionary<string, List<Action<string, object>>> handlers = new Dictionary<string, List<Action<string, object>>>();

        public static void Register(string name, Action<string, object> handler)
        {
            if (!handlers.TryGetValue(name, out var list))
            {
                handlers[name] = list = new List<Action<string, object>>();
            }
            list.Add(handler);
        }

        public static void UnRegister(string name, Action<string, object> handler)
        {
            if (handlers.TryGetValue(name, out var list))
            {
                list.Remove(handler);
            }
        }

        public static void Send(string name, object data)
        {
            if (handlers.TryGetValue(name, out var list))
            {
                // a handler may (un)register while the message is sent
                foreach (var handler in list.ToArray())
                {
                    handler(name, data);
                }
            }
        }

        /// <summary>Host's part: forgets every handler (a new session).</summary>
        public static void Clear()
        {
            handlers.Clear();
        }
    }
}
