// Stand-in for the UnibusEvent library: a static event bus keyed by tag and payload type, and BindUntilDestroy.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnibusEvent
{
    public static class Unibus
    {
        // The no-payload form is keyed with a null type.
        static readonly Dictionary<(string, Type), List<Delegate>> s_handlers = new Dictionary<(string, Type), List<Delegate>>();

        public static void Subscribe(string tag, OnEvent onEvent) => Add(tag, null, onEvent);

        public static void Subscribe<T>(string tag, OnEvent<T> onEvent) => Add(tag, typeof(T), onEvent);

        public static void Unsubscribe(string tag, OnEvent onEvent) => Remove(tag, null, onEvent);

        public static void Unsubscribe<T>(string tag, OnEvent<T> onEvent) => Remove(tag, typeof(T), onEvent);

        public static void Dispatch(string tag)
        {
            foreach (OnEvent onEvent in Handlers(tag, null))
            {
                onEvent();
            }
        }

        public static void Dispatch<T>(string tag, T action)
        {
            foreach (OnEvent<T> onEvent in Handlers(tag, typeof(T)))
            {
                onEvent(action);
            }
        }

        /// <summary>Host side: forgets every subscription.</summary>
        public static void Clear() => s_handlers.Clear();

        static void Add(string tag, Type type, Delegate handler)
        {
            if (!s_handlers.TryGetValue((tag, type), out List<Delegate> handlers))
            {
                s_handlers[(tag, type)] = handlers = new List<Delegate>();
            }
            handlers.Add(handler);
        }

        static void Remove(string tag, Type type, Delegate handler)
        {
            if (s_handlers.TryGetValue((tag, type), out List<Delegate> handlers))
            {
                handlers.Remove(handler);
            }
        }

        // A copy, so a handler may subscribe or unsubscribe while the event is dispatched.
        static Delegate[] Handlers(string tag, Type type)
        {
            return s_handlers.TryGetValue((tag, type), out List<Delegate> handlers) ? handlers.ToArray() : Array.Empty<Delegate>();
        }
    }
}

public static class UnibusBindings
{
    public static void BindUntilDestroy(this MonoBehaviour mb, string tag, UnibusEvent.OnEvent onEvent)
    {
        UnibusEvent.Unibus.Subscribe(tag, onEvent);
        mb.Destroyed += () => UnibusEvent.Unibus.Unsubscribe(tag, onEvent);
    }

    public static void BindUntilDestroy<T>(this MonoBehaviour mb, string tag, UnibusEvent.OnEvent<T> onEvent)
    {
        UnibusEvent.Unibus.Subscribe(tag, onEvent);
        mb.Destroyed += () => UnibusEvent.Unibus.Unsubscribe(tag, onEvent);
    }
}
