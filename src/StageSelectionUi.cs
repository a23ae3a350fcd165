/*
 * Defines stage icons for the chapter map: a base type that holds the stage object, and a
 * chapter-one icon. The icon's Status setter toggles the lock, clear, cursor, leader and arrow
 * objects and the click collider. Locked and disabled hide the cursor and leader, show the lock
 * and turn the BoxCollider off. None and Cleared hide the lock and turn the collider on. None also
 * shows the arrow, while Cleared shows the clear image and hides the cursor and leader. The setter
 * needs a BoxCollider on the same object.
 */
using UnityEngine;

// 關卡選擇 Ui 的 Icon 基底類別。
// 可以有不同的 Icon 編排方式。
public class StageSelectionIconBase : MonoBehaviour
{
    public StageObject StageObj;
}

// 第 1 章節的 Stage Selection UI 用的 Icon 類別。
public class StageSelectionIcon : StageSelectionIconBase
{

    [SerializeField]
    protected UISprite _iconSprite;

    [SerializeField]
    protected UISprite _iconLight;

    public GameObject arrow;

    public ChapterDifficulty difficulty;

    protected GameObject _currentStageCursorPrefab;

    /// <summary>
    /// Writing this field directly skips all of the setter's object changes.
    /// </summary>
    public StageSelectionStatus _status;

    public GameObject _currentStageCursorObj;

    public GameObject mapLeader;

    public GameObject unlockTips;

    public StageDropTips dropTips;

    public GameObject missionTab;

    public UISprite missionCrown;
    public UILabel missionCount;

    [SerializeField]
    private GameObject lockImg;
    [SerializeField]
    private GameObject clearImg;

    public GameObject missionProgressController;

    public ImageFromFile companionTipsLoader;

    public StageSelectionStatus Status
    {
        get
        {
            return this._status;
        }
        // Any status other than the four handled ones is only stored.
        set
        {
            this._status = value;
            if (value == StageSelectionStatus.StatusDisabled || value == StageSelectionStatus.StatusLocked)
            {
                if (_currentStageCursorObj != null)
                {
                    _currentStageCursorObj.SetActive(false);
                }
                if (this.mapLeader != null)
                {
                    this.mapLeader.SetActive(false);
                }
                if (this.lockImg != null)
                {
                    this.lockImg.SetActive(true);
                }
                if (this.clearImg != null)
                {
                    this.clearImg.SetActive(false);
                }
                this.GetComponent<BoxCollider>().enabled = false;// 關卡icon無法點擊
            }
            else if (value == StageSelectionStatus.StatusNone)
            {
                if (this.lockImg != null)
                {
                    this.lockImg.SetActive(false);
                }
                if (this.clearImg != null)
                {
                    this.clearImg.SetActive(false);
                }
                if (this.arrow != null)
                {
                    this.arrow.SetActive(true);
                }

                this.GetComponent<BoxCollider>().enabled = true;
            }
            else if (value == StageSelectionStatus.StatusCleared)
            {
                if (_currentStageCursorObj != null)
                {
                    _currentStageCursorObj.SetActive(false);
                }
                if (this.mapLeader != null)
                {
                    this.mapLeader.SetActive(false);
                }
                if (this.lockImg != null)
                {
                    this.lockImg.SetActive(false);
                }

                // All three branches show clearImg, so the result does not depend on difficulty.
                if (difficulty == ChapterDifficulty.Normal)
                {
                    if (this.clearImg != null)
                    {
                        this.clearImg.SetActive(true);
                    }
                }
                else if (difficulty == ChapterDifficulty.Hard)
                {
                    if (this.clearImg != null)
                    {
                        this.clearImg.SetActive(true);
                    }
                }
                else
                {
                    if (this.clearImg != null)
                    {
                        this.clearImg.SetActive(true);
                    }
                }

                this.GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Sets both sprites to native size, then halves them, using the base sprite's size for the
    /// light too. A 200x120 sprite ends at 100x60, and odd sizes round down through the int cast.
    /// </summary>
    public void ChangeIconSprite(string spriteName)
    {
        this._iconSprite.spriteName = spriteName;
        this._iconSprite.MakePixelPerfect();
        Vector2 size = this._iconSprite.localSize;
        this._iconSprite.SetDimensions((int)(size.x * 0.5f), (int)(size.y * 0.5f));

        this._iconLight.spriteName = spriteName;
        this._iconLight.MakePixelPerfect();
        this._iconLight.SetDimensions((int)(size.x * 0.5f), (int)(size.y * 0.5f));
    }

    /// <summary>
    /// Only stores the difficulty; it takes effect when Status is next set to Cleared.
    /// </summary>
    public void SetDifficulty(ChapterDifficulty currentDifficulty)
    {
        this.difficulty = currentDifficulty;
    }

    public void SetCompanionTips(string companionID)
    {
        // Without a loader the call does nothing.
        if (companionTipsLoader != null)
        {
            // The id fills both placeholders, so id 12 loads /pets/Pet12/12_StageBoss.png.
            companionTipsLoader.LoadTex(string.Format("/pets/Pet{0}/{0}_StageBoss.png", companionID));
            companionTipsLoader.GetComponent<UITexture>().MakePixelPerfect();
            companionTipsLoader.gameObject.SetActive(true);
        }
    }
}
