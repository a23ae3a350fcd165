using UnityEngine;

/// <summary>The hint shown while swapping blocks: how many swaps are left.</summary>
public class SwapTip : MonoBehaviour
{
    public UILabel countLabel;

    private int _limitCount;

    public int LimitCount
    {
        get { return _limitCount; }
        set
        {
            _limitCount = value;
            if (countLabel != null)
                countLabel.text = value.ToString();
        }
    }
}
