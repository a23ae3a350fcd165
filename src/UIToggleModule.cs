using UniRx;
using UnityEngine;

/// <summary>
/// A check box whose state is a reactive value: the NGUI toggle and State follow each other.
/// </summary>
public class UIToggleModule : MonoBehaviour
{
    [SerializeField]
    protected UIToggle m_Toggle;

    private ReactiveProperty<bool> m_State;
    private bool m_Syncing;

    public ReactiveProperty<bool> State
    {
        get
        {
            if (m_State == null)
            {
                if (m_Toggle == null) m_Toggle = NGUITools.AddMissingComponent<UIToggle>(gameObject);
                m_State = new ReactiveProperty<bool>(m_Toggle.value);
                m_State.Subscribe(v => Sync(() => m_Toggle.value = v));
                EventDelegate.Add(m_Toggle.onChange, () => Sync(() => m_State.Value = m_Toggle.value));
            }
            return m_State;
        }
    }

    private void Sync(System.Action a)
    {
        if (m_Syncing) return;
        m_Syncing = true;
        try { a(); }
        finally { m_Syncing = false; }
    }
}
