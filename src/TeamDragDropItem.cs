/*
 * Lets an NGUI widget be picked up by pressing and holding, then dragged and dropped, reporting
 * each stage through three callbacks. OnPress records the touch and a deadline, Update starts the
 * drag once the deadline passes with the touch still over the box collider, and OnDrag cancels the
 * pending hold if the finger moves more than 20 units first. StartDragging asks
 * OnTeamItemDragStart for approval, then drags this object or, with cloneOnDrag, a copy that takes
 * over the touch and reports back through originItem. OnDragEnd leads to StopDragging and
 * OnDragDropRelease, which either reparents this item or destroys the copy.
 */
using System;
using System.Collections;
using UnityEngine;
using Beebyte.Obfuscator;

public class TeamDragDropItem : MonoBehaviour
{
    /// <summary>
    /// Returning false, or having no subscriber, stops the drag from starting; with cloneOnDrag the
    /// copy is then destroyed.
    /// </summary>
    public delegate bool OnTeamItemDragStartDelegate(TeamDragDropItem item);
    public delegate void OnTeamItemDragMoveDelegate(TeamDragDropItem item, Vector3 dragedItemPos);
    public delegate void OnTeamItemDragEndDelegate(TeamDragDropItem item, Vector3 releaseItemPos);

    /// <summary>
    /// When the dragged object is a copy, the original's callbacks are called with the original as
    /// the item argument.
    /// </summary>
    public OnTeamItemDragStartDelegate OnTeamItemDragStart;
    public OnTeamItemDragMoveDelegate OnTeamItemDragMove;
    public OnTeamItemDragEndDelegate OnTeamItemDragEnd;

    /// <summary>
    /// Press and hold the mouse for a short while to initiate a drag.
    /// </summary>

    public float pressAndHoldDelay = 1f;

    /// <summary>
    /// Only PressAndHold is tested in this class; with any other value Update never calls
    /// StartDragging.
    /// </summary>
    public enum Restriction
    {
        /// <summary>
        /// The item will not be restricted
        /// </summary>
        None,
        Horizontal,
        Vertical,
        /// <summary>
        /// The item will only be draggable after pressing on it for a short period of time first.
        /// </summary>
        PressAndHold,
    }

    public Restriction restriction;
    /// <summary>
    /// When true the original stays in place and a copy, stored in clone, is what moves.
    /// </summary>
    public bool cloneOnDrag = false;
    /// <summary>
    /// A non-null value blocks another copy; once the copy destroys itself, Unity's overloaded null
    /// check makes this compare equal to null.
    /// </summary>
    public GameObject clone;

    [System.NonSerialized] protected Transform mTrans;
    [System.NonSerialized] protected Transform mParent;
    [System.NonSerialized] protected Collider mCollider;
    [System.NonSerialized] protected Collider2D mCollider2D;
    [System.NonSerialized] protected BoxCollider mBoxCollider;
    [System.NonSerialized] protected UIButton mButton;
    [System.NonSerialized] protected UIRoot mRoot;
    [System.NonSerialized] protected UIGrid mGrid;
    [System.NonSerialized] protected UITable mTable;
    /// <summary>
    /// Holds the time a hold turns into a drag, press time plus pressAndHoldDelay, not the time the
    /// drag began.
    /// </summary>
    [System.NonSerialized] protected float mDragStartTime = 0f;
    [System.NonSerialized] protected UIDragScrollView mDragScrollView;
    [System.NonSerialized] protected bool mPressed = false;
    [System.NonSerialized] protected bool mDragging = false;
    /// <summary>
    /// The touch that began the press; OnDrag and OnDragEnd act only when it is the current touch,
    /// so other fingers are ignored.
    /// </summary>
    [System.NonSerialized] protected UICamera.MouseOrTouch mTouch;

    /// <summary>
    /// Movement accumulated while pressed; cancels the press once it grows too large.
    /// </summary>
    private Vector2 totalDelta = Vector2.zero;
    public TeamDragDropItem originItem;
    public bool interactable = true;
    /// <summary>
    /// Cache the transform and components.
    /// </summary>

    protected virtual void Start()
    {
        // StartDragging also calls this directly on a fresh copy, since OnDragDropStart needs
        // mTrans and the colliders before Unity would run Start.
        mTrans = transform;
        mCollider = gameObject.GetComponent<Collider>();
        mCollider2D = gameObject.GetComponent<Collider2D>();
        mBoxCollider = gameObject.GetComponent<BoxCollider>();
        mButton = GetComponent<UIButton>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    /// <summary>
    /// Record the press so that holding it can start a drag.
    /// </summary>
    [SkipRename]
    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable) return;

        if (isPressed)
        {
            mTouch = UICamera.currentTouch;
            // Example: a press at time 10 with the default delay of 1 gives a deadline of 11, and
            // Update tries to start the drag on the first frame after that.
            mDragStartTime = RealTime.time + pressAndHoldDelay;
            mPressed = true;
            totalDelta = Vector2.zero;
        }
        else
        {
            mPressed = false;
            mTouch = null;
        }
    }

    protected virtual void Update()
    {
        if (restriction == Restriction.PressAndHold)
        {
            // Once the deadline has passed, the touch must still be over the item for the drag to
            // start.
            if (mPressed && !mDragging && mDragStartTime < RealTime.time)
            {
                if (mRoot == null)
                {
                    mRoot = NGUITools.FindInParents<UIRoot>(transform.parent);
                }
                // Touch position and item centre are both scaled by pixelSizeAdjustment to match
                // the collider's units. Example: centre (400, 300), adjustment 1 and a 100 by 80
                // collider give x 350 to 450 and y 260 to 340, so a touch at (420, 310) starts the
                // drag.
                Vector3 mousePos = (Vector3)mTouch.pos * mRoot.pixelSizeAdjustment;
                Vector3 bornPos = UICamera.currentCamera.WorldToViewportPoint(transform.position);
                Vector3 screenPos = UICamera.currentCamera.ViewportToScreenPoint(bornPos);
                Vector3 centerPos = new Vector3(screenPos.x * mRoot.pixelSizeAdjustment, screenPos.y * mRoot.pixelSizeAdjustment, 0);  // 中心点
                Rect itemArea = new Rect(centerPos.x - mBoxCollider.size.x / 2, centerPos.y - mBoxCollider.size.y / 2, mBoxCollider.size.x, mBoxCollider.size.y);

                if (itemArea.Contains(mousePos))
                {
                    StartDragging();
                }
                else
                {
                    // The finger left the item before the deadline, so the hold is dropped and a
                    // new press is needed.
                    mPressed = false;
                }
            }
        }
    }

    /// <summary>
    /// Start the dragging operation.
    /// </summary>
    protected virtual void StartDragging()
    {
        if (!interactable) return;
        if (mDragging == false)
        {
            if (cloneOnDrag)
            {
                if (clone != null)
                {
                    return;
                }
                mPressed = false;
                // Instantiate the duplicate
                clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
                BoxCollider bc = clone.GetComponent<BoxCollider>();
                // The copy sits under the finger, so its collider is switched off to keep it from
                // taking events.
                bc.enabled = false;

                // The copy exists before the callback is asked; if it refuses, the copy is
                // destroyed and clone reset.
                if (OnTeamItemDragStart != null && OnTeamItemDragStart(this))
                {
                    clone.transform.localPosition = transform.localPosition;
                    clone.transform.localRotation = transform.localRotation;
                    clone.transform.localScale = transform.localScale;

                    UIButtonColor buttonColor = clone.GetComponent<UIButtonColor>();
                    if (buttonColor != null)
                    {
                        buttonColor.defaultColor = GetComponent<UIButtonColor>().defaultColor;
                    }

                    // Moves NGUI's record of the touch to the copy so later drag and drag-end
                    // events reach it; skipped if the touch no longer presses this object.
                    if (mTouch != null && mTouch.pressed == gameObject)
                    {
                        mTouch.current = clone;
                        mTouch.pressed = clone;
                        mTouch.dragged = clone;
                        mTouch.last = clone;
                    }

                    // The copy shares mTouch and is marked pressed and dragging, so its OnDrag
                    // moves it from the next event.
                    TeamDragDropItem itemClone = clone.GetComponent<TeamDragDropItem>();
                    itemClone.originItem = this;
                    UIWidget originWidget = GetComponent<UIWidget>();
                    itemClone.mTouch = mTouch;
                    itemClone.mPressed = true;
                    totalDelta = Vector2.zero;
                    itemClone.mDragging = true;                    
                    itemClone.Start();
                    itemClone.OnDragDropStart();

                    MainSceneController.Instance.blockBackButton = true;                    
                    if (UICamera.currentTouch == null)
                    {
                        UICamera.currentTouch = mTouch;
                    }
                    mTouch = null;
                    OnPress(false);
                }
                else
                {
                    Destroy(clone);
                    clone = null;
                }
            }
            else if (OnTeamItemDragStart != null && OnTeamItemDragStart(this))
            {
                mDragging = true;
                OnDragDropStart();
            }
        }
    }

    /// <summary>
    /// Drag the object along the plane.
    /// </summary>
    protected virtual void OnDrag(Vector2 delta)
    {
        if (mPressed && !mDragging)
        {
            // Example: deltas (12, 0) then (0, 17) total (12, 17), length about 20.8, which
            // exceeds 20 and cancels the hold before its deadline.
            totalDelta += delta;
            // 如果使用移動距離判斷，對不大會動的螢幕來說會有無法拉取而直接點的問題
            if (Mathf.Abs(Mathf.Sqrt(totalDelta.x * totalDelta.x + totalDelta.y * totalDelta.y)) > 20)
            {
                mPressed = false;
                totalDelta = Vector2.zero;
            }
        }
        else // 只要不是拖曳中就歸零
        {
            totalDelta = Vector2.zero;
        }

        if (!interactable)
        {
            return;
        }

        // mRoot was found in Update or OnDragDropStart; the delta is scaled into the root's units
        // before moving.
        if (mDragging && enabled && mTouch == UICamera.currentTouch)
        {
            OnDragDropMove(delta * mRoot.pixelSizeAdjustment);
        }
    }

    /// <summary>
    /// End the drag operation.
    /// </summary>
    protected virtual void OnDragEnd()
    {
        if (!interactable)
        {
            return;
        }

        if (mDragging && enabled && mTouch == UICamera.currentTouch)
        {
            // Passes the copy if this item holds one, otherwise its own object, as the surface
            // searched for a container.
            StopDragging(clone != null ? clone : gameObject);
        }
    }

    /// <summary>
    /// The back button is unblocked even if no drag was running, and a null go skips the release,
    /// leaving parent and colliders as they are.
    /// </summary>
    public void StopDragging(GameObject go)
    {
        if (mDragging)
        {
            mDragging = false;
        }

        MainSceneController.Instance.blockBackButton = false;
        if (go != null)
        {
            OnDragDropRelease(go);
        }
    }

    /// <summary>
    /// Start the drag event and perform the dragging.
    /// </summary>
    protected virtual void OnDragDropStart()
    {
        Utility.AddRenderOrder(gameObject, 20, true);
        StartCoroutine(playDragUpAnimation(gameObject));
        // Disable the drag scroll view
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = false;
        }

        // Disable the collider so that it doesn't intercept events
        if (mButton != null)
        {
            // Only the first component found in this order is turned off; OnDragDropRelease uses
            // the same order, so the same one comes back.
            mButton.isEnabled = false;
        }
        else if (mCollider != null)
        {
            mCollider.enabled = false;
        }
        else if (mCollider2D != null)
        {
            mCollider2D.enabled = false;
        }
        else if (mBoxCollider != null)
        {
            mBoxCollider.enabled = false;
        }

        // The parent before reparenting is kept so OnDragDropRelease can return the item there
        // when no container is found.
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);

        // Re-parent the item
        if (UIDragDropRoot.root != null)
        {
            mTrans.parent = UIDragDropRoot.root;
        }

        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;

        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null)
        {
            tp.enabled = false;
        }

        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null)
        {
            sp.enabled = false;
        }

        NGUITools.MarkParentAsChanged(gameObject);

        if (mTable != null)
        {
            mTable.repositionNow = true;
        }
        if (mGrid != null)
        {
            mGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Drag the object along the surface below it.
    /// </summary>
    protected virtual void OnDragDropMove(Vector2 delta)
    {
        mTrans.localPosition += (Vector3)delta;

        if (!cloneOnDrag)
        {
            if (OnTeamItemDragMove != null)
            {
                OnTeamItemDragMove(this, transform.localPosition);
            }
        }
        else
        {
            if (originItem.OnTeamItemDragMove != null)
            {
                originItem.OnTeamItemDragMove(originItem, transform.localPosition);
            }
        }
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        // The item itself was dragged: it reports its release, turns its input back on and is
        // reparented.
        if (!cloneOnDrag)
        {
            if (OnTeamItemDragEnd != null)
            {
                OnTeamItemDragEnd(this, transform.localPosition);
            }

            if (mButton != null)
            {
                mButton.isEnabled = true;
            }
            else if (mCollider != null)
            {
                mCollider.enabled = true;
            }
            else if (mCollider2D != null)
            {
                mCollider2D.enabled = true;
            }
            else if (mBoxCollider != null)
            {
                mBoxCollider.enabled = true;
            }

            // The search runs from surface up through its parents; a null or destroyed surface
            // counts as none. The item goes to reparentTarget or the container, else back to the
            // saved parent.
            UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;

            if (container != null)
            {
                mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
                Vector3 pos = mTrans.localPosition;
                pos.z = 0f;
                mTrans.localPosition = pos;
            }
            else
            {
                mTrans.parent = mParent;
            }

            // The new parent becomes the one restored on the next drag, and its grid and table are
            // looked up for the reposition below.
            mParent = mTrans.parent;
            mGrid = NGUITools.FindInParents<UIGrid>(mParent);
            mTable = NGUITools.FindInParents<UITable>(mParent);

            if (mDragScrollView != null)
            {
                StartCoroutine(EnableDragScrollView());
            }   

            NGUITools.MarkParentAsChanged(gameObject);

            if (mTable != null)
            {
                mTable.repositionNow = true;
            }

            if (mGrid != null)
            {
                mGrid.repositionNow = true;
            }
            OnDragDropEnd();
        }
        else
        {
            // Copy path: the copy resets its scale from the lift animation, reports its final
            // position to the original, then destroys itself.
            if (originItem != null)
            {
                transform.localScale = Vector3.one;
                UIWidget originWidget = originItem.GetComponent<UIWidget>();
                if (originItem.OnTeamItemDragEnd != null)
                {
                    originItem.OnTeamItemDragEnd(originItem, transform.localPosition);
                }
                Destroy(gameObject);
            }
        }
    }

    protected virtual void OnDragDropEnd()
    {
    }
    protected IEnumerator EnableDragScrollView()
    {
        yield return new WaitForEndOfFrame();
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = true;
        }
    }

    protected IEnumerator playDragUpAnimation(GameObject go)
    {
        // Scales x and y to 1.2 over 0.1 s, to 1.1 over 0.05 s, then to 1.15 over 0.02 s, each
        // step after the previous wait.
        SoundManger.PlaySound(SoundManger.SoundEffectType.popup_show_normal);
        float val = 1.2f;
        float dur = 0.1f;

        CommonMethod.scaleTo(go, new Vector3(val, val, 0), dur, 0, UITweener.Style.Once, UITweener.Method.Linear);

        yield return new WaitForSeconds(dur);
        val = 1.1f;
        dur = 0.05f;

        CommonMethod.scaleTo(go, new Vector3(val, val, 0), dur, 0, UITweener.Style.Once, UITweener.Method.Linear);

        yield return new WaitForSeconds(dur);
        val = 1.15f;
        dur = 0.02f;

        CommonMethod.scaleTo(go, new Vector3(val, val, 0), dur, 0, UITweener.Style.Once, UITweener.Method.Linear);
    }
}
