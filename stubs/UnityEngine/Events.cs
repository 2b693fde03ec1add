// Stand-in for Unity's UnityEngine.Events: UnityEvent with runtime listeners, invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { (calls ??= new List<UnityAction>()).Add(call); }
        /// <summary>
        /// Unity also has RemoveListener to drop a single listener; this stub can only clear them
        /// all.
        /// </summary>
        public void RemoveAllListeners() { calls?.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in (calls ?? new List<UnityAction>()).ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { (calls ??= new List<UnityAction<T0>>()).Add(call); }
        public void RemoveAllListeners() { calls?.Clear(); }

        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> call in (calls ?? new List<UnityAction<T0>>()).ToArray())
            {
                call(arg);
            }
        }
    }
}
