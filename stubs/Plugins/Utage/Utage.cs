// Stand-in for Utage's AdvEngine: a scenario started by label has no data here, so it "plays" for
// ScenarioSeconds and then reports its end through the OnClear event the game listens to.
using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
    [System.Serializable]
    public class AdvEvent : UnityEvent<AdvEngine> { }

    public class AdvEngine : MonoBehaviour
    {
        public static float ScenarioSeconds = 1f;
        public AdvEvent OnClear = new AdvEvent();
        public string CurrentLabel { get; private set; }
        float left;

        public void JumpScenario(string label)
        {
            CurrentLabel = label;
            left = ScenarioSeconds;
        }

        void Update()
        {
            if (CurrentLabel == null || (left -= Time.deltaTime) > 0) return;
            CurrentLabel = null;
            OnClear.Invoke(this);
        }
    }
}
