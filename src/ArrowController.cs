using UnityEngine;

/// <summary>
/// The previous/next arrows of the chapter map: each arrow shows only when there is a page that
/// way, and a tap reports the direction (left = previous) to OnArrowClickedDelegate.
/// </summary>
public class ArrowController : MonoBehaviour
{
    public delegate void ArrowClickDelegate(bool left);

    public ArrowClickDelegate OnArrowClickedDelegate;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public int TotalPages;
    public int CurrentPage;

    /// <summary>Shows the arrows for page (1-based) of TotalPages.</summary>
    public void SetButtonForMap(int page)
    {
        CurrentPage = page;
        if (leftArrow != null)
            leftArrow.SetActive(page > 1);
        if (rightArrow != null)
            rightArrow.SetActive(page < TotalPages);
    }

    public void OnClick_Left()
    {
        if (CurrentPage > 1 && OnArrowClickedDelegate != null)
            OnArrowClickedDelegate(true);
    }

    public void OnClick_Right()
    {
        if (CurrentPage < TotalPages && OnArrowClickedDelegate != null)
            OnArrowClickedDelegate(false);
    }
}
