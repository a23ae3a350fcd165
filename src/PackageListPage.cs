using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's package list, also opened from an event banner: one PackageBanner per mall package
/// that is on sale now (normal, weekly and monthly ones in their display window, and the
/// first-purchase offer until it is bought), in id order. The player's package records are fetched
/// first, and again after a purchase, so the buy-left counts are current.
/// </summary>
public class PackageListPage : PageControllerBase
{
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject packageBannerPrefab;
    public GameObject packageDetailPrefab;
    public GameObject emptyTip;

    readonly List<PackageBanner> banners = new List<PackageBanner>();

    public override void pageSignature()
    {
        signature = PageSignature.PackageListPage;
    }

    public override void Start()
    {
        base.Start();
        Refresh();
    }

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();
        Title = Localization.Get("package");
    }

    public void Refresh()
    {
        Utility.showLoadingIndicator(false, 0.5f);
        MainGameController.GetUserPackageRecord(() =>
        {
            Utility.hideHalfLoadingIndicator();
            Build();
        }, () =>
        {
            Utility.hideHalfLoadingIndicator();
            Build();
        });
    }

    void Build()
    {
        if (this == null)
        {
            return;
        }
        foreach (PackageBanner banner in banners)
        {
            if (banner != null)
            {
                Destroy(banner.gameObject);
            }
        }
        banners.Clear();

        List<int> ids = new List<int>(ServerSettingManager.Instance.dict_MallPackageSetting.Keys);
        ids.Sort();
        foreach (int id in ids)
        {
            MallPackageSetting package = ServerSettingManager.Instance.dict_MallPackageSetting[id];
            if (!OnSale(package))
            {
                continue;
            }
            GameObject go = Instantiate(packageBannerPrefab);
            go.transform.parent = grid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            PackageBanner banner = go.GetComponent<PackageBanner>();
            if (packageDetailPrefab != null)
            {
                banner.packageDetailPrefab = packageDetailPrefab;
            }
            banner.Setup(package, Refresh);
            banners.Add(banner);
        }
        grid.Reposition();
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
        if (emptyTip != null)
        {
            emptyTip.SetActive(banners.Count == 0);
        }
    }

    /// <summary>Whether package is on sale now (the shop's package tab lists the same).</summary>
    internal static bool OnSale(MallPackageSetting package)
    {
        if (package == null)
        {
            return false;
        }
        switch (package.packageType)
        {
            case MallPackageSetting.PackageType.Normal:
            case MallPackageSetting.PackageType.Weekly:
            case MallPackageSetting.PackageType.Monthly:
                break;
            case MallPackageSetting.PackageType.FristPurchase:
                if (package.FindPurchaseRecord() != null)
                {
                    return false;
                }
                break;
            default:
                return false;
        }
        if (package.timeslot.Count == 0 && package.displayTimeslot.Count == 0)
        {
            return true;
        }
        PlayerData.Timeslot.Period period = package.GetNext(true);
        return period != null && period.inTime(0);
    }
}
