/*
 * Page controller that sets its signature and, after base Start, its title; Update only forwards
 * to the base.
 */
using LitJson;

public class NormalShopPage : PageControllerBase
{
    public override void pageSignature()
    {
        signature = PageSignature.NormalShopPage;
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        this.title = "商城";
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
}
