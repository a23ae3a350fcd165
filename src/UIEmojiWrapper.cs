/*
 * Holds one hidden UISprite template in a scene object named "[Emoji]Wrapper" and hands out clones
 * of it to UIEmojiLabel. Init must receive a non-null atlas before GetEmoji returns anything.
 */
using UnityEngine;

public class UIEmojiWrapper : MonoBehaviour
{
    /// <summary>
    /// Searches the scene by name on every access and creates the object and component if missing,
    /// so no reference is cached.
    /// </summary>
    public static UIEmojiWrapper Instance
    {
        get
        {
            string strName = "[Emoji]Wrapper";
            GameObject gameObj = GameObject.Find(strName);
            if (gameObj == null)
            {
                gameObj = new GameObject(strName);
                gameObj.transform.parent = null;
                gameObj.transform.Reset();
            }
            UIEmojiWrapper instance = NGUITools.AddMissingComponent<UIEmojiWrapper>(gameObj);

            return instance;
        }
    }

    private UIAtlas atlas = null;
    private GameObject emojiPrefab = null;

    public void Init(UIAtlas atlas)
    {
        // A null atlas, or the one already held, changes nothing; a new atlas destroys the old
        // template and builds another.
        if (atlas != null && atlas != this.atlas)
        {
            this.atlas = atlas;
            if (emojiPrefab != null) Destroy(emojiPrefab);
            emojiPrefab = new GameObject();
            emojiPrefab.transform.parent = this.transform;
            emojiPrefab.transform.Reset();
            // The template is inactive, so its clones start inactive too.
            emojiPrefab.SetActive(false);
            emojiPrefab.name = "emojiPrefab";
            UISprite sp = emojiPrefab.AddComponent<UISprite>();
            if (sp != null)
            {
                sp.atlas = atlas;
                // A bottom-left pivot lets UIEmojiLabel place a sprite by its lower-left corner.
                sp.pivot = UIWidget.Pivot.BottomLeft;
            }
        }
    }

    public GameObject GetEmoji()
    {
        if (emojiPrefab != null)
        {
            return Instantiate(emojiPrefab);
        }
        // Returns null until Init has built a template.
        return null;
    }
}
