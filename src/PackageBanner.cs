/*
 * Drives an NGUI banner for one MallPackageSetting. Setup fills the purchase-limit label, picks
 * which boards show and starts the banner image load. Update then refreshes the countdown every
 * frame and can scale the banner by its horizontal position. A tap opens the detail popup, and the
 * shared Utility.IS_CLICKED flag blocks repeat taps until the popup is shown. Update skips the
 * countdown while packageSetting is null, so Setup must run before any time appears.
 */
using System;
using Beebyte.Obfuscator;
using UnityEngine;

public class PackageBanner : MonoBehaviour
{
    public UITexture bannerTexture;

    public MallPackageSetting packageSetting;

    public GameObject packageDetailPrefab;

    public Action onPurchaseSuccess;

    public ImageLoader imageLoader;

    public UILabel timeLeftLabel;

    public UISprite timeLeftBoard;

    public UILabel buyLeftLabel;

    public UIWidget buyLeftBoard;

    public bool scaleByPosition;

    public bool isFrontbanner;

    /// <summary>
    /// Latches once the remaining time reaches zero and stops further label updates until Setup
    /// clears it.
    /// </summary>
    private bool isEnd;

    /// <summary>
    /// True for weekly or monthly bundles without an end. The countdown then targets the next
    /// calendar reset instead of the bundle's end.
    /// </summary>
    private bool showReset;

    private void Awake()
    {
        // Read once here, so the scaleByPosition argument to Setup does not toggle the button
        // scale effect again.
        GetComponent<UIButtonScale>().enabled = !scaleByPosition;
    }

    public void Setup(MallPackageSetting packageSetting, Action onPurchaseSuccess = null, bool scaleByPosition = false)
    {
        isEnd = false;
        showReset = false;
        this.packageSetting = packageSetting;
        this.onPurchaseSuccess = onPurchaseSuccess;
        this.scaleByPosition = scaleByPosition;
        // The time board shows only for bundles that have a timeslot and an end.
        timeLeftBoard.gameObject.SetActive(packageSetting.timeslot.Count > 0 && packageSetting.HasEnd());
        buyLeftBoard.gameObject.SetActive(packageSetting.purchaseLimit > 0);
        // activeSelf follows only the board's own state, so the buy-left text is written even while
        // a parent is inactive.
        if (buyLeftBoard.gameObject.activeSelf)
        {
            PurchasedPackage purchasedPackage = packageSetting.FindPurchaseRecord();
            string text = string.Empty;
            if (packageSetting.HasEnd())
            {
                PlayerData.Timeslot.Period next = packageSetting.GetNext(false);
                if (next != null && next.type == PlayerData.Timeslot.PeriodType.EVERYDAY)
                {
                    text += Localization.Get("Today");
                }
            }
            else
            {
                // For bundles without an end, this overrides the board state set above: only
                // weekly and monthly bundles show the timer.
                showReset = (packageSetting.packageType == MallPackageSetting.PackageType.Monthly || packageSetting.packageType == MallPackageSetting.PackageType.Weekly);
                timeLeftBoard.gameObject.SetActive(showReset);
            }

            // Passes the bought count (0 without a record) and the limit, for example 1 and 3,
            // after an optional "Today" prefix for everyday periods.
            text += Localization.Format("purchaseLimitLeft", purchasedPackage != null ? purchasedPackage.purchaseCount : 0, packageSetting.purchaseLimit);
            buyLeftLabel.text = text;
        }

        // Skips null, empty and the literal text "null".
        if (packageSetting.bannerPath != null && packageSetting.bannerPath != string.Empty && packageSetting.bannerPath != "null")
        {
            imageLoader.LoadImage(packageSetting.bannerPath);
        }
    }

    /// <summary>
    /// Returns midnight of the next Monday, one to seven days ahead. For a Wednesday, (7 + 0 - 3) %
    /// 7 = 4, plus 1 gives 5 days. A Monday gives 6 + 1 = 7.
    /// </summary>
    public DateTime StartOfNextWeek(DateTime dt)
    {
        var dayOfWeek = (7 + ((int)DayOfWeek.Sunday - (int)dt.DayOfWeek)) % 7;
        dayOfWeek++;
        return dt.AddDays(dayOfWeek).Date;
    }

    /// <summary>
    /// Returns midnight on the first day of the following month, so any day in January gives
    /// February 1.
    /// </summary>
    public DateTime StartOfNextMonth(DateTime dt)
    {
        return new DateTime(dt.Year, dt.Month, 1).AddMonths(1);
    }

    private void Update()
    {
        if (scaleByPosition)
        {
            // The offset from center is scaled by 568, and the scale falls linearly from 1 to 0.7,
            // reaching 0.7 at 300 or beyond. For x = 0.25: 142 gives 1 - 0.3 * 0.473 ≈ 0.858.
            var scaleFrame = (int)Math.Abs(transform.position.x * 568);
            var scale = 1 - 0.3f * (Math.Min(scaleFrame, 300) / 300f);
            transform.localScale = new Vector3(scale, scale, scale);

            // Above 0.9 the banner's depths rise so it draws over its neighbors. Each depth change
            // happens once per crossing because isFrontbanner tracks the state.
            if (scale > 0.9f && !isFrontbanner)
            {
                bannerTexture.depth = 5;
                timeLeftBoard.depth = 6;
                timeLeftLabel.depth = 7;
                isFrontbanner = true;
            }
            else if (scale < 0.9f && isFrontbanner)
            {
                bannerTexture.depth = 2;
                timeLeftBoard.depth = 3;
                timeLeftLabel.depth = 4;
                isFrontbanner = false;
            }
        }

        if (!isEnd && packageSetting != null)
        {
            var rTime = packageSetting.GetRemainTime(false);
            if (rTime.CompareTo(TimeSpan.Zero) > 0)
            {
                if (showReset)
                {
                    // The reset countdown uses local DateTime.Now, while the end check above uses
                    // GetRemainTime.
                    DateTime next;
                    if (packageSetting.packageType == MallPackageSetting.PackageType.Weekly)
                    {
                        next = StartOfNextWeek(DateTime.Now);
                    }
                    else
                    {
                        next = StartOfNextMonth(DateTime.Now);
                    }

                    var diff = next - DateTime.Now;
                    var leftTime = diff.TotalSeconds;
                    timeLeftLabel.text = Localization.Format("purchasTimeLeft", Utility.TimeLeftString((long)leftTime));
                }
                else
                {
                    // The cast to long drops fractional seconds.
                    timeLeftLabel.text = Localization.Format("purchasTimeLeft", Utility.TimeLeftString((long)rTime.TotalSeconds));
                }
            }
            else
            {
                timeLeftLabel.text = Localization.Get("ended");
                isEnd = true;
            }
        }
    }

    public void ShowPackageDetail()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // The sound plays even when a tap is blocked. DelayShowPackageDetail and OpenPackage clear
        // the flag.
        if (Utility.IS_CLICKED)
        {
            return;
        }

        Utility.IS_CLICKED = true;
        if (!scaleByPosition)
        {
            Invoke("DelayShowPackageDetail", 0.2f);
        }
        else
        {
            DelayShowPackageDetail();
        }
    }

    /// <summary>
    /// Keeps the method name stable, which the string passed to Invoke relies on.
    /// </summary>
    [SkipRename]
    public void DelayShowPackageDetail()
    {
        GameObject gameObject = CommonMethod.ShowPopUpPage(packageDetailPrefab, false);
        if (ShopController.instance != null)
        {
            // When a ShopController exists, the popup is also stored on it and replaces any
            // earlier one.
            ShopController.instance.packagePopup = gameObject.GetComponent<PackageDetailPopup>();
            ShopController.instance.packagePopup.SetData(packageSetting, onPurchaseSuccess);
        }
        else
        {
            gameObject.GetComponent<PackageDetailPopup>().SetData(packageSetting, onPurchaseSuccess);
        }

        Utility.IS_CLICKED = false;
        UserActivityStream.Instance.OnViewPackage.OnNext(packageSetting.name);
    }

    /// <summary>
    /// Returns without doing anything when the prefab is null. Otherwise it does the same work as
    /// DelayShowPackageDetail, including clearing IS_CLICKED, without needing a banner instance.
    /// </summary>
    public static void OpenPackage(GameObject _prefabToInatance, MallPackageSetting _packageSetting, Action onPurchaseSuccess)
    {
        if (_prefabToInatance == null)
        {
            return;
        }

        GameObject gameObject = CommonMethod.ShowPopUpPage(_prefabToInatance, false);
        if (ShopController.instance != null)
        {
            ShopController.instance.packagePopup = gameObject.GetComponent<PackageDetailPopup>();
            ShopController.instance.packagePopup.SetData(_packageSetting, onPurchaseSuccess);
        }
        else
        {
            gameObject.GetComponent<PackageDetailPopup>().SetData(_packageSetting, onPurchaseSuccess);
        }

        Utility.IS_CLICKED = false;
        UserActivityStream.Instance.OnViewPackage.OnNext(_packageSetting.name);
    }
}
