// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction; called members only).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners in the order added; Invoke calls the ones present when it starts. Listeners added by code
    /// are not copied by Instantiate, as in Unity.
    /// </summary>
    [System.Serializable]
    public abstract class UnityEventBase
    {
        private protected readonly List<System.Delegate> m_Calls = new List<System.Delegate>();
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);

        public void Invoke()
        {
            foreach (System.Delegate call in m_Calls.ToArray()) ((UnityAction)call)();
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (System.Delegate call in m_Calls.ToArray()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
