/*
 * Shows one item with its owned count and lets the player choose how many of it to use, from zero
 * up to DisplayQTY. Clicking the icon or AddItem adds one, ReduceItem removes one, and holding the
 * add or reduce button makes Update step the count repeatedly, faster the longer it is held. Each
 * change goes through updateQTYLabel, which redraws the label, shows the reduce button only for a
 * positive selection, greys the icon when none are owned and reports the count through
 * OnItemQTYChanged unless told to skip.
 */
using UnityEngine;
using LitJson;

public class GuildBuildingMaterialCell : MonoBehaviour
{
    [SerializeField] ItemIconController itemController;//道具图标
    [SerializeField] UILabel lb_owmQty;//道具持有数
    [SerializeField] UIButton btn_reduceItem;

    [SerializeField] UIButton btn_addItem;

    /// <summary>
    /// Upper bound for the selection, set from the owned count passed to setupItem.
    /// </summary>
    public int DisplayQTY = 0;//道具可使用数
    /// <summary>
    /// Selected count; each path that changes it keeps it between zero and DisplayQTY.
    /// </summary>
    protected int _requestQTY = 0;
    public int RequestQTY
    {
        get
        {
            return _requestQTY;
        }
    }
    public ItemData ItemData;
    public ItemIconController ItemController
    {
        get
        {
            return this.itemController;
        }
    }
    /// <summary>
    /// Each call sets the selection back to zero, so a refresh after a donation starts from
    /// nothing, and the label update reports that zero to the listener.
    /// </summary>
    public void setupItem(ItemData item, int playerQTY = 0, bool fromResponse = false)
    {
        ItemData = item;
        itemController.setupItemData(item, RestorePageId.GuildBuilding, "");
        _requestQTY = 0;
        DisplayQTY = playerQTY;

        updateQTYLabel(false, fromResponse);
    }

    void updateQTYLabel(bool skipExpChangeChecking = false, bool fromResponse = false)
    {
        // With a selection the label reads selected/owned with the selected part colour-tagged,
        // e.g. 3 chosen of 10 owned shows 3/10; without one it shows only the owned count.
        if (_requestQTY > 0)
        {
            lb_owmQty.text = "[B6FF00FF]" + _requestQTY + "[-]" + "/" + DisplayQTY;
            btn_reduceItem.gameObject.SetActive(true);
        }
        else
        {
            lb_owmQty.text = "" + DisplayQTY;
            btn_reduceItem.gameObject.SetActive(false);
        }

        if (DisplayQTY > 0)
        {
            itemController.GetComponent<UI2DSprite>().color = Color.white;
        }
        else
        {
            itemController.GetComponent<UI2DSprite>().color = Color.grey;
        }

        // The page passes true when it steps the count back, so that correction is not reported to
        // it again.
        if (!skipExpChangeChecking)
        {
            if (OnItemQTYChanged != null)
            {
                OnItemQTYChanged(this, _requestQTY, skipExpChangeChecking, fromResponse);
            }
        }
    }

    public delegate void OnItemQTYChangedDelegate(GuildBuildingMaterialCell cell, int qty, bool skipExpChangeChecking, bool fromResponse);
    public OnItemQTYChangedDelegate OnItemQTYChanged;
#region "道具图标点击回调"

    public void ItemIconDidClick(ItemIconController itemIcon)
    {
        // 音效
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
        AddItem();
    }

#endregion

    public void AddItem(bool skipExpChangeChecking = false)
    {
        // At the maximum the count stays put, but the sound still plays and the listener is still
        // notified.
        if ((_requestQTY + 1) <= DisplayQTY)
            _requestQTY += 1;
        // 音效
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
        updateQTYLabel(skipExpChangeChecking);
    }

    public void ReduceItem(bool skipExpChangeChecking = false)
    {
        // Below zero the count is clamped back and no sound plays, though the label update and
        // notification still run.
        _requestQTY -= 1;
        if (_requestQTY < 0)
        {
            _requestQTY = 0;
        }
        else
        {
            // 音效
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
        }
        updateQTYLabel(skipExpChangeChecking);
    }

    /// <summary>
    /// Seconds between repeat steps while a button is held; lowered as the hold goes on and
    /// restored by resetOnPress.
    /// </summary>
    protected float onPressTimerLimit = 0.3333f;
    //按钮根据按压时长改变改变步长
    protected float onPressTimer = 0;
    protected int onPressLevelCount = 0;
    protected int onPressFlag = 0; //1:+1 按住按钮增加（添加此变量是因为按压调整时target有时会发生变化）  -1:-1
    /// <summary>
    /// A hold starts only if at least one step in that direction is possible; switching direction
    /// mid-hold first resets the timer, step count and speed.
    /// </summary>
    public void onPressedTargetLvButton(GameObject sender)
    {
        if (sender == btn_addItem.gameObject)
        {
            //增加格子
            if ((_requestQTY + 1) <= DisplayQTY)
            {
                if (onPressFlag == -1)
                    resetOnPress();
                onPressFlag = 1;
            }
        }
        else if (sender == btn_reduceItem.gameObject)
        {
            //删除格子
            if ((_requestQTY - 1) >= 0)
            {
                if (onPressFlag == 1)
                    resetOnPress();
                onPressFlag = -1;
            }
        }
    }

    void Update()
    {
        if (onPressFlag != 0)
        {
            onPressTimer += Time.deltaTime;
            if (onPressTimer >= onPressTimerLimit)
            {
                onPressTimer = 0;
                // The interval shrinks with the steps this hold has made: the first step comes
                // after 0.3333 s, then more than 2 steps gives 0.1 s, more than 4 gives 0.05 s,
                // more than 20 gives 0.025 s and more than 40 gives 0.005 s.
                if (System.Math.Abs(onPressLevelCount) > 2)
                {
                    onPressTimerLimit = 0.1f;
                }
                if (System.Math.Abs(onPressLevelCount) > 4)
                {
                    onPressTimerLimit = 0.05f;
                }
                if (System.Math.Abs(onPressLevelCount) > 20)
                {
                    onPressTimerLimit = 0.025f;
                }
                if (System.Math.Abs(onPressLevelCount) > 40)
                {
                    onPressTimerLimit = 0.005f;
                }

                onPressLevelCount += onPressFlag;

                _requestQTY += onPressFlag;
                bool outRage = false;
                // Passing either bound clamps the count, ends the hold and skips the sound, but
                // the label and listener are still updated.
                if (_requestQTY > DisplayQTY)
                {
                    _requestQTY = DisplayQTY;
                    resetOnPress();
                    outRage = true;
                }
                if (_requestQTY < 0)
                {
                    _requestQTY = 0;
                    resetOnPress();
                    outRage = true;
                }

                if(!outRage)
                {
                    // 音效
                    SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
                }
                updateQTYLabel();
            }
        }
    }

    /// <summary>
    /// Any release ends the hold, whichever button sent it.
    /// </summary>
    public void onReleaseTargetLvButton(GameObject sender)
    {
        resetOnPress();
    }

    protected void resetOnPress()
    {
        onPressFlag = 0;
        onPressTimer = 0;
        onPressLevelCount = 0;
        onPressTimerLimit = 0.3333f;
    }
}
