using UnityEngine;

/// <summary>
/// A button with its caption: Btn is the NGUI button (enabled state, sprites, onClick), LabelString
/// the text of its label.
/// </summary>
public class UIButtonModule : MonoBehaviour
{
    [SerializeField]
    protected UIButton m_Button;
    [SerializeField]
    protected UILabel m_UILabel;

    public UIButton Btn
    {
        get
        {
            if (m_Button == null) m_Button = NGUITools.AddMissingComponent<UIButton>(gameObject);
            return m_Button;
        }
    }

    public string LabelString
    {
        get { return m_UILabel != null ? m_UILabel.text : ""; }
        set
        {
            if (m_UILabel == null) m_UILabel = GetComponentInChildren<UILabel>(true);
            if (m_UILabel != null) m_UILabel.text = value;
        }
    }
}
