// Stand-in for Utage's AdvEngine: a scenario started by label has no data here, so it "plays" for a
// second and then reports its end through the OnClear event the game listens to.
using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
    [System.Serializable]
    public class AdvEvent : UnityEvent<AdvEngine> { }

    public class AdvEngine : MonoBehaviour
    {
        public AdvEvent OnClear = new AdvEvent();
        string label;
        float left;

        public void JumpScenario(string label)
        {
            this.label = label;
            left = 1f;
        }

        void Update()
        {
            if (label == null || (left -= Time.deltaTime) > 0) return;
            label = null;
            OnClear.Invoke(this);
        }
    }
}
