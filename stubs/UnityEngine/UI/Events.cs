// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent / UnityEvent<T>,
// which keep runtime listeners and call them in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a clone starts with none (as in Unity).
        [System.NonSerialized] List<System.Delegate> listeners;

        protected List<System.Delegate> Listeners => listeners ??= new List<System.Delegate>();

        protected void Add(System.Delegate d)
        {
            if (d != null)
            {
                Listeners.Add(d);
            }
        }

        protected void Remove(System.Delegate d)
        {
            // Removes every registration of that delegate, as Unity does.
            Listeners.RemoveAll(l => l.Equals(d));
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected System.Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
