/*
 * Builds and drives a paged picker of preset chat messages and emoji. On Start, getTemplate
 * creates grids of buttons under two centering objects: pages of six preset messages, and either
 * pages of 21 emoji or, in battle mode, one vertical column holding every emoji. A clicked button
 * forwards its text through OnSendMessage unless isDrag is set, which happens while a scroll view
 * is dragged or a page animation runs. Paging changes the page index of the current mode, centers
 * the matching grid, scales it up and the others down, then updateBtn shows or hides the arrows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChatTemplateDisplayController : MonoBehaviour
{
    public delegate void SendTemplateDelegate(string msg);

    /// <summary>
    /// Invoked by cellClicked with the clicked button's text; when nothing is subscribed, a click
    /// only plays the sound.
    /// </summary>
    public SendTemplateDelegate OnSendMessage;

    /// <summary>
    /// Filled in getTemplate in template order, so a button's position matches the template ID it
    /// was given.
    /// </summary>
    protected List<ChatTemplateDisplayButton> chatCellList = new List<ChatTemplateDisplayButton>();


    protected List<ChatTemplateDisplayButton> emojiCellList = new List<ChatTemplateDisplayButton>();
    /// <summary>
    /// Chooses which grid list, page index and centering object the paging methods act on.
    /// </summary>
    public enum TemplateMode
    {
        PresetMsg,
        Emoji
    }

    protected TemplateMode mode = TemplateMode.PresetMsg;

    /// <summary>
    /// In battle mode both containers stay visible together, message pages sit half the emoji
    /// container's height higher, and emoji form a single column instead of pages.
    /// </summary>
    public bool isBattleMode = false;
    [SerializeField]
    private UIWidget container;
    [SerializeField]
    private UIWidget emojiContainer;
    public UIWidget bottom;
    [SerializeField]
    private GameObject btn_next;
    [SerializeField]
    private GameObject btn_pre;

    [SerializeField]
    protected List<UIGrid> gridList;
    [SerializeField]
    protected List<UIGrid> emojiGridList;

    [SerializeField]
    private UIScrollView battleEmojiScrollView;
    [SerializeField]
    private UIScrollView presetMsgScrollView;
    [SerializeField]
    private UIScrollView normalEmojiScrollView;

    [SerializeField]
    private UICenterOnChild msgScrollGrid;
    [SerializeField]
    private UICenterOnChild emojiScrollGrid;
    [SerializeField]
    private GameObject ChartTamplateButtonPrefab;
    [SerializeField]
    private GameObject EmojiTamplateButtonPrefab;
    [SerializeField]
    private UILabel lb_templateAlert;

    public UIAtlas emojiAtlas;
    /// <summary>
    /// Two buttons per row, so a page of six is three rows.
    /// </summary>
    private const int pageTemplateCount = 6;
    /// <summary>
    /// Seven per row, so a page of 21 is three rows.
    /// </summary>
    private int pageTemplateCountEmoji = 21;

    /// <summary>
    /// Incremented once per grid created in getTemplate and used by updateBtn as the number of
    /// pages.
    /// </summary>
    private int pageCountMsg = 0;
    private int pageCountEmoji = 0;

    /// <summary>
    /// Zero-based page indexes, changed by nextPage, prePage and updateByCenterOnChird.
    /// </summary>
    private int curMsgPage = 0;
    private int curEmojiPage = 0;


    /// <summary>
    /// Scale for the centered page; scaleSmall below is for every other page.
    /// </summary>
    private Vector3 scaleBig = Vector3.one;
    private Vector3 scaleSmall = new Vector3(0.8f, 0.8f, 0.6f);

    /// <summary>
    /// While true, cellClicked, nextPage and prePage return at once.
    /// </summary>
    public bool isDrag;


    // Use this for initialization
    void Start()
    {
        // Grids are built before page indexes are reset and drag callbacks are attached.
        getTemplate();

        curMsgPage = 0;
        curEmojiPage = 0;

        RegScrollViewDrag(battleEmojiScrollView);
        RegScrollViewDrag(presetMsgScrollView);
        RegScrollViewDrag(normalEmojiScrollView);
    }

    private void RegScrollViewDrag(UIScrollView view)
    {
        if(view != null)
        {
            // Drag start sets isDrag and the scroll view coming to rest clears it, so releasing a
            // drag does not count as a click.
            view.onDragStarted = OnDragStart;
            view.onStoppedMoving = OnDragFinished;
        }
    }

    private void OnDragStart()
    {
        isDrag = true;
    }

    private void OnDragFinished()
    {
        isDrag = false;
    }

    public void showTemplate(TemplateMode mode)
    {
        this.mode = mode;
        // Outside battle mode only one container is visible, and the alert label shows only with
        // preset messages.
        if(!isBattleMode)
        {
            if(mode == TemplateMode.Emoji)
            {
                emojiContainer.alpha = 1;
                lb_templateAlert.gameObject.SetActive(false);
                container.alpha = 0;
            }
            else if(mode == TemplateMode.PresetMsg)
            {
                emojiContainer.alpha = 0;
                lb_templateAlert.gameObject.SetActive(true);
                container.alpha = 1;
            }
        }
        else
        {
            emojiContainer.alpha = 1;
            container.alpha = 1;
        }
        updateBtn();
    }

    public void updateBtn()
    {
        // In battle mode the count is always the message page count, because emoji are a single
        // column rather than pages.
        int pageCount = 0;
        if(!isBattleMode)
        {
            if (mode == TemplateMode.Emoji)
            {
                pageCount = pageCountEmoji;
            }
            else if (mode == TemplateMode.PresetMsg)
            {
                pageCount = pageCountMsg;
            }
        }
        else
        {
            pageCount = pageCountMsg;
        }

        // With 18 templates there are 3 message pages: on page 0 only the next arrow shows, on
        // page 1 both show, on page 2 only the previous arrow shows.
        int curPage = mode == TemplateMode.PresetMsg ? curMsgPage : curEmojiPage;
        if (curPage > 0)
        {
            btn_pre.GetComponent<UIWidget>().alpha = 1;
        }
        else
        {
            btn_pre.GetComponent<UIWidget>().alpha = 0;
        }

        if (curPage < pageCount - 1)
        {
            btn_next.GetComponent<UIWidget>().alpha = 1;
        }
        else
        {
            btn_next.GetComponent<UIWidget>().alpha = 0;
        }
    }

    void getTemplate()
    {
        // Both containers stay hidden until showTemplate picks one.
        container.alpha = 0;
        emojiContainer.alpha = 0;
        int chartCount = 18;
        // A failed TryParse sets chartCount to 0, so the default is assigned again.
        if (!int.TryParse(Localization.Get("chat_template_count"), out chartCount))
        {
            chartCount = 18;
        }
        // Pages needed for the messages, rounded up: 18 gives 3 and 20 gives 4.
        int gridCount = (int)Mathf.Ceil(1.0f * chartCount / pageTemplateCount);


        msgScrollGrid.onCenter = updateByCenterOnChird;


        int index = 0;
        UIGrid grid = null;
        for (int i = 0; i < chartCount; i++)
        {

            // A new page grid starts at items 0, 6, 12 and so on; later buttons go into the most
            // recent grid.
            if(i % pageTemplateCount == 0)
            {
                grid = NGUITools.AddChild<UIGrid>(msgScrollGrid.gameObject);
                grid.name = "Grid " + index;
                if(!isBattleMode)
                {
                    // Each page sits one container width to the right of the previous one, so the
                    // pages line up for horizontal scrolling.
                    grid.transform.localPosition = new Vector3(index * container.width, 0, -70);
                }
                else
                {
                    grid.transform.localPosition = new Vector3(index * container.width, emojiContainer.height / 2, -70);
                }
                grid.transform.localScale = Vector3.one;
                grid.arrangement = UIGrid.Arrangement.Horizontal;
                grid.cellHeight = 70;
                grid.cellWidth = 281;
                grid.maxPerLine = 2;
                grid.sorting = UIGrid.Sorting.Alphabetic;
                grid.pivot = UIWidget.Pivot.Center;

                gridList.Add(grid);
                index++;


                pageCountMsg++;
            }
            // If the prefab lacks the component, that ID gets no button, but i still advances.
            ChatTemplateDisplayButton button = UnityEngine.Object.Instantiate(ChartTamplateButtonPrefab).GetComponent<ChatTemplateDisplayButton>();
            if (button != null)
            {
                button.transform.parent = grid.transform;
                Vector3 pos = button.transform.localPosition;
                pos.z = -1;
                button.transform.localPosition = pos;
                button.transform.localScale = Vector3.one;
                // Passing i as the template ID lets the button load its own text, and cellClicked
                // becomes its click handler.
                button.setTemplateID(i, cellClicked, TemplateMode.PresetMsg);
                // Zero padding keeps alphabetic sorting in numeric order: "TemplateCell 02" sorts
                // before "TemplateCell 10", while an unpadded "2" would sort after "10".
                button.name = "TemplateCell " + i.ToString("D2");
                
                chatCellList.Add(button);
            }
        }

        // The parent grid lays out the page grids, the scroll view is reset to match, and then
        // each page arranges its own buttons.
        msgScrollGrid.GetComponent<UIGrid>().Reposition();
        presetMsgScrollView.ResetPosition();

        foreach (UIGrid playerGrid in gridList)
        {
            playerGrid.Reposition();
        }

        // From here chartCount holds the number of sprites in the emoji atlas.
        chartCount = emojiAtlas.spriteList.Count;

        int endCount = gridCount * pageTemplateCountEmoji;

        if(emojiScrollGrid != null)
        {
            emojiScrollGrid.onCenter = updateByCenterOnChird;
        }
        index = 0;
        grid = null;
        if (!isBattleMode)
        {

            // Pads the emoji to whole pages: 45 sprites give 3 pages and 63 cells, and cells 45 to
            // 62 become inactive placeholders so the last page keeps the grid's shape.
            gridCount = (int)Mathf.Ceil(1.0f * chartCount / pageTemplateCountEmoji);
            endCount = gridCount * pageTemplateCountEmoji;
            for (int i = 0; i < endCount; i++)
            {

                if (i % pageTemplateCountEmoji == 0)
                {
                    grid = NGUITools.AddChild<UIGrid>(emojiScrollGrid.gameObject);
                    grid.name = "Grid " + index;
                    grid.transform.localPosition = new Vector3(index * emojiContainer.width, 0, -70);
                    grid.transform.localScale = Vector3.one;
                    grid.arrangement = UIGrid.Arrangement.Horizontal;
                    grid.cellHeight = 80;
                    grid.cellWidth = 80;
                    grid.maxPerLine = 7;
                    grid.sorting = UIGrid.Sorting.Alphabetic;
                    grid.pivot = UIWidget.Pivot.Center;

                    emojiGridList.Add(grid);
                    index++;

                    pageCountEmoji++;
                }
                ChatTemplateDisplayButton button = UnityEngine.Object.Instantiate(EmojiTamplateButtonPrefab).GetComponent<ChatTemplateDisplayButton>();
                if (button != null)
                {
                    button.transform.parent = grid.transform;
                    Vector3 pos = button.transform.localPosition;
                    pos.z = -1;
                    button.transform.localPosition = pos;
                    button.transform.localScale = Vector3.one;
                    if (i < chartCount)
                    {
                        button.gameObject.SetActive(true);
                        // The sprite's name is the key the button uses to show the emoji.
                        string key = emojiAtlas.spriteList[i].name;
                        button.SetEmoji(key, cellClicked);
                    }
                    else
                    {
                        button.gameObject.SetActive(false);
                    }
                    button.name = "EmojiTemplateCell " + i.ToString("D2");
                   
                    emojiCellList.Add(button);
                }
            }
        }
        else
        {
            // In battle mode one vertical grid holds every emoji and counts as a single page.
            grid = NGUITools.AddChild<UIGrid>(battleEmojiScrollView.gameObject);
            grid.name = "Grid " + index;
            grid.transform.localPosition = new Vector3(0, 0, -70);
            grid.transform.localScale = Vector3.one;
            grid.arrangement = UIGrid.Arrangement.Vertical;
            grid.cellHeight = 80;
            grid.cellWidth = 80;
            grid.maxPerLine = 1;
            grid.sorting = UIGrid.Sorting.Alphabetic;
            grid.pivot = UIWidget.Pivot.Center;

            emojiGridList.Add(grid);
            index++;

            pageCountEmoji++;

            for (int i = 0; i < chartCount; i++)
            {
                ChatTemplateDisplayButton button = UnityEngine.Object.Instantiate(EmojiTamplateButtonPrefab).GetComponent<ChatTemplateDisplayButton>();
                if (button != null)
                {
                    button.transform.parent = grid.transform;
                    Vector3 pos = button.transform.localPosition;
                    pos.z = -1;
                    button.transform.localPosition = pos;
                    button.transform.localScale = Vector3.one;

                    string key = emojiAtlas.spriteList[i].name;
                    button.SetEmoji(key, cellClicked);
                    button.name = "EmojiTemplateCell " + i.ToString("D2");
                    emojiCellList.Add(button);
                }
            }
        }

        // Runs after every button has been added, so each grid arranges its full set of children.
        foreach(UIGrid grid1 in emojiGridList)
        {
            grid1.Reposition();
        }

        if(emojiScrollGrid != null)
        {
            emojiScrollGrid.GetComponent<UIGrid>().Reposition();
        }

        if(battleEmojiScrollView != null)
        {
            battleEmojiScrollView.ResetPosition();
        }
        if(normalEmojiScrollView != null)
        {
            normalEmojiScrollView.ResetPosition();
        }
        // Centers and scales the starting page of the current mode.
        StartCoroutine(moveTo());
    }

    /// <summary>
    /// A click during a drag or a page animation is dropped, so it cannot send a message.
    /// </summary>
    public void cellClicked(ChatTemplateDisplayButton sender)
    {
        // check drag 
        if(isDrag)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.None);
        Utility.Trace("**** I Say: " + sender.Text);
        if (OnSendMessage != null)
        {
            OnSendMessage(sender.Text);
        }

    }

    /// <summary>
    /// The index is not clamped here; moveTo only recenters when the page falls inside the grid
    /// list, and updateBtn hides the arrow at either end.
    /// </summary>
    public void nextPage()
    {
        if (isDrag) return;
        if (mode == TemplateMode.PresetMsg)
        {
            curMsgPage++;
        }
        else if (mode == TemplateMode.Emoji)
        {
            curEmojiPage++;
        }
        StartCoroutine(moveTo());
    }

    public void prePage()
    {
        if (isDrag) return;
        if (mode == TemplateMode.PresetMsg)
        {
            curMsgPage--;
        }
        else if (mode == TemplateMode.Emoji)
        {
            curEmojiPage--;
        }
        StartCoroutine(moveTo());
    }

    /// <summary>
    /// Runs when a centering object settles on a child, whether after a drag or after CenterOn, and
    /// takes the page index from where the centered grid sits in the current mode's list.
    /// </summary>
    private void updateByCenterOnChird(GameObject centeredObject)
    {

        List<UIGrid> gridList = null; ;
        if (mode == TemplateMode.PresetMsg)
        {
            GameObject panelGrid = container.gameObject;
            gridList = this.gridList;
        }
        else if (mode == TemplateMode.Emoji)
        {
            GameObject panelGrid = emojiContainer.gameObject;
            gridList = this.emojiGridList;
        }
        // Ignores children that are not a page grid of the current mode, so the other mode's page
        // index is left unchanged.
        if (!gridList.Contains(centeredObject.GetComponent<UIGrid>()))
        {
            return;
        }
        for (int i = 0; i < gridList.Count; i++)
        {

            if (centeredObject == gridList[i].gameObject)
            {
                if (mode == TemplateMode.PresetMsg)
                {
                    curMsgPage = i;
                }
                else if (mode == TemplateMode.Emoji)
                {
                    curEmojiPage = i;
                }
                // The centered page is scaled up and every other page scaled down over 0.1
                // seconds.
                CommonMethod.scaleTo(gridList[i].gameObject, scaleBig, 0.1f, 0);
            }
            else
            {
                CommonMethod.scaleTo(gridList[i].gameObject, scaleSmall, 0.1f, 0);
            }
        }

        updateBtn();
    }

    /// <summary>
    /// Locks input by setting isDrag and disabling both arrow colliders, centers the target page,
    /// scales the pages over 0.15 seconds, then waits 0.5 seconds before unlocking and refreshing
    /// the arrows.
    /// </summary>
    private IEnumerator moveTo()
    {
        isDrag = true;
        btn_next.GetComponent<BoxCollider>().enabled = false;
        btn_pre.GetComponent<BoxCollider>().enabled = false;
        List<UIGrid> gridList = null;
        int page = 0;
        if (mode == TemplateMode.PresetMsg)
        {
            GameObject panelGrid = container.gameObject;
            gridList = this.gridList;
            page = curMsgPage;
        }
        else if (mode == TemplateMode.Emoji)
        {
            GameObject panelGrid = emojiContainer.gameObject;
            gridList = this.emojiGridList;

            page = curEmojiPage;
        }
        if (gridList != null)
        {
            if (page >= 0 && page < gridList.Count)
            {
                if (mode == TemplateMode.PresetMsg)
                {
                    msgScrollGrid.CenterOn(gridList[page].transform);
                }
                else if (mode == TemplateMode.Emoji)
                {
                    emojiScrollGrid.CenterOn(gridList[page].transform);
                }
            }
        }
        for (int i = 0; i < gridList.Count; i++)
        {
            UIGrid grid = gridList[i];

            if (i == page)
            {
                CommonMethod.scaleTo(grid.gameObject, scaleBig, 0.15f, 0);
            }
            else
            {
                CommonMethod.scaleTo(grid.gameObject, scaleSmall, 0.15f, 0);
            }
        }
        // The wait is longer than the scale animation, so input returns only after the page has
        // settled.
        yield return new WaitForSeconds(0.5f);
        btn_next.GetComponent<BoxCollider>().enabled = true;
        btn_pre.GetComponent<BoxCollider>().enabled = true;

        updateBtn();
        // Cleared last, so clicks stay blocked until the arrows have been updated.
        isDrag = false;
    }
}
