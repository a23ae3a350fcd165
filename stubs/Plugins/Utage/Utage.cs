// Stand-in for Utage's AdvEngine: only the OnClear event the game listens to; no scenario runs.
using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
    [System.Serializable]
    public class AdvEvent : UnityEvent<AdvEngine> { }

    public class AdvEngine : MonoBehaviour
    {
        public AdvEvent OnClear = new AdvEvent();
    }
}
