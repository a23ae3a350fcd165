/*
 * Runs a rotating banner carousel. Add creates one banner under the wrap content and one dot under
 * pointsTrans for each setting, and Clear destroys them all. FixedUpdate scrolls to the next
 * banner once loopSec has passed since timeShow, but only with two or more banners and while none
 * is held. When the scroll settles, the wrap's centering callback (UiSetup) marks the centered
 * banner as current and lights its dot. Show(int) jumps straight to a banner instead. Every switch
 * updates marqueeShow and timeShow, and a press pauses rotation until its release restarts the
 * timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Datamodel;

public class MainPageEventMarquee : MonoBehaviour
{
    public List<EventMarquee> marquees = new List<EventMarquee>();
    public List<UISprite> points = new List<UISprite>();
    public Transform bannerTrans;
    public Transform pointsTrans;
    public UIGrid pointsGrid;
    public UIWrapContent bannerWrap;
    public UICenterOnChild wrapUiCenter;
    public UIScrollView bannerScrollView;

    /// <summary>
    /// Index of the banner now shown; -1 until the first switch, so the first Show(int) plays no
    /// move-out tween.
    /// </summary>
    private int marqueeShow = -1;
    /// <summary>
    /// Time.time of the last switch, release or enable; auto-advance counts loopSec from here.
    /// </summary>
    private float timeShow;

    [Header("- Config -")]
    public float loopSec = 5f;

    // Prefab
    [Header("- Prefab -")]
    public GameObject prefab;
    public GameObject prefabPoint;

    /// <summary>
    /// Set by a banner's onPress and cleared by its onRelease, so holding a banner stops
    /// FixedUpdate from advancing.
    /// </summary>
    bool isPress = false;

    void Awake()
    {
        // Every scroll that settles on a child, auto-advance included, ends in UiSetup.
        wrapUiCenter.onCenter = UiSetup;

        timeShow = Time.time;
        isPress = false;
    }

    void FixedUpdate()
    {
        // With loopSec 5 and timeShow 10.0, this passes from Time.time 15.0; Show(false) resets
        // timeShow, so the next advance comes about 5 seconds later.
        if (!isPress && marquees.Count >= 2 && (Time.time - timeShow).CompareTo(loopSec) >= 0)
        {
            Show(false);
        }
    }

    public void Clear()
    {
        foreach (EventMarquee marquee in marquees)
        {
            marquee.gameObject.SetActive(false);
            marquee.transform.parent = null;
            Destroy(marquee.gameObject);
        }
        marquees.Clear();

        foreach (UISprite sprite in points)
        {
            sprite.gameObject.SetActive(false);
            sprite.transform.parent = null;
            Destroy(sprite.gameObject);
        }
        points.Clear();
    }

    /// <summary>
    /// Banners and dots are added in pairs, so marquees[i] and points[i] stay matched; the third
    /// banner gets "3" appended to its name.
    /// </summary>
    public void Add(BattleBannerSetting item)
    {
        GameObject obj = Instantiate(prefab);
        obj.SetActive(true);
        obj.transform.parent = bannerWrap.transform;
        obj.transform.Reset();

        EventMarquee marquee = obj.GetComponent<EventMarquee>();
        marquee.data = item;
        marquee.loader.LoadTex(item.imgPath);
        marquee.onPress = delegate() {
            isPress = true;
        };
        marquee.onRelease = delegate() {
            isPress = false;
            timeShow = Time.time;
        };

        marquees.Add(marquee);
        obj.name += marquees.Count.ToString();

        obj = Instantiate(prefabPoint);
        obj.SetActive(true);
        obj.transform.parent = pointsTrans;
        obj.transform.Reset();

        UISprite point = obj.GetComponent<UISprite>();
        point.spriteName = "Dot_Off";
        points.Add(point);

        isPress = false;
    }

    /// <summary>
    /// An out-of-range i falls back to 0. Every banner is hidden first, and the old one is
    /// reactivated only to play MoveOut when withTween is set. Banner i is then reset to its local
    /// origin and shown at depth 10 and full alpha.
    /// </summary>
    public void Show(int i, bool withTween = true)
    {
        if (marquees.Count > 0)
        {
            if (i < 0 || i >= marquees.Count)
                i = 0;

            foreach (EventMarquee marquee in marquees)
            {
                marquee.enabled = false;
                marquee.gameObject.SetActive(false);
            }
            foreach (UISprite sprite in points)
            {
                sprite.spriteName = "Dot_Off";
            }

            if (withTween && marqueeShow >= 0 && marqueeShow < marquees.Count)
            {
                EventMarquee now = marquees[marqueeShow];
                now.gameObject.SetActive(true);
                now.MoveOut();
            }

            EventMarquee next = marquees[i];
            next.transform.Reset();
            next.gameObject.SetActive(true);
            next.image.depth = 10;
            next.image.alpha = 1;
            next.enabled = next.box.enabled = true;
            next.UpdateTimer();
            points[i].spriteName = "Dot_On";
            marqueeShow = i;

            // Start time.
            timeShow = Time.time;
        }
    }

    // 用滑動的方式切換到 next or last。
    // isLeft => true: 往左邊滑動，所以 Next tween 往左移動，回到中間。
    // isLeft => false: 往右邊滑動，所以 Last tween 往右移動，回到中間。
    public void Show(bool isLeft)
    {
        // Only starts the scroll; the index, dot and timer change later in UiSetup.
        bannerScrollView.ScrollToNext(isLeft);

        // Start time.
        timeShow = Time.time;
    }

    /// <summary>
    /// Matches the centered object by reference, and an unknown object maps to 0. Re-centering the
    /// current banner returns early and keeps the timer. Unlike Show(int), it leaves banners active
    /// and their transforms alone.
    /// </summary>
    public void UiSetup(GameObject centeredObject)
    {
        if (marquees.Count > 0)
        {
            int i = 0;
            for (int n = 0; n < marquees.Count; n++)
            {
                if (centeredObject == marquees[n].gameObject)
                {
                    i = n;
                    break;
                }
            }

            if (marqueeShow == i)
                return;

            if (i < 0 || i >= marquees.Count)
                i = 0;

            foreach (EventMarquee marquee in marquees)
            {
                marquee.enabled = false;
            }
            foreach (UISprite sprite in points)
            {
                sprite.spriteName = "Dot_Off";
            }

            EventMarquee next = marquees[i];
            next.image.depth = 10;
            next.image.alpha = 1;
            next.enabled = next.box.enabled = true;
            next.UpdateTimer();
            points[i].spriteName = "Dot_On";
            marqueeShow = i;

            // Start time.
            timeShow = Time.time;
        }
    }

    void OnEnable()
    {
        // Restarts the countdown so the carousel does not advance as soon as it reappears.
        timeShow = Time.time;
    }
}
