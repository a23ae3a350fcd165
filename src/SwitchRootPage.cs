/*
 * Page controller that sets its signature, enables the NavBar blocker in Awake before base setup,
 * and disables it in didDisappear after base teardown.
 */
using System;

public class SwitchRootPage : PageControllerBase
{
    public Action didAppearCallBack;

    public override void pageSignature()
    {
        signature = PageSignature.SwitchRootPage;
    }

    public override void Awake()
    {
        NavBar.Instance.EnableBlocker();
        base.Awake();
    }

    public override void didAppear()
    {
        base.didAppear();
        // The callback is optional, and null skips it.
        if(didAppearCallBack!=null)
        {
            didAppearCallBack();
        }
    }

    public override void didDisappear()
    {
        base.didDisappear();
        NavBar.Instance.DisableBlocker();
    }
}
