using UnityEngine;

/// <summary>
/// The tutorial blocker over the pages: while shown it dims the screen and lets only the
/// highlighted target be tapped, with a finger pointing at it. PagesManager hides it whenever the
/// page stack pops.
/// </summary>
public class BlockPageController : MonoBehaviour
{
    public UIWidget mask;
    public FingerController finger;

    public bool IsShowing()
    {
        return gameObject.activeSelf;
    }

    public void Hide()
    {
        if (finger != null)
        {
            finger.Hide();
        }
        gameObject.SetActive(false);
    }
}
