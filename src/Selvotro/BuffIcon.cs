/*
 * Shows a buff's skill icon and its stack count, both read from a BuffIconInfo. The count text
 * stays blank unless two or more stacks are held.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selvotro
{
    public class BuffIcon : MonoBehaviour
    {
        public BuffIconInfo iconInfo;
        public Image icon;
        public Text text;
        
        void Start()
        {
            icon.sprite = AssetsManager.CreateSkillIconSpriteWithIconId(iconInfo.iconID);
            text.text = iconInfo.stackCount > 1 ? iconInfo.stackCount.ToString() : string.Empty;

        }

        public void Initial()
        {
            icon.sprite = AssetsManager.CreateSkillIconSpriteWithIconId(iconInfo.iconID);
            text.text = iconInfo.stackCount > 1 ? iconInfo.stackCount.ToString() : string.Empty;
        }

        public void UpdateText()
        {
            text.text = iconInfo.stackCount > 1 ? iconInfo.stackCount.ToString() : string.Empty;
        }

        /// <summary>
        /// Clears isUsing on the info before the null check, so the entry is released even if this
        /// icon's object has already been destroyed. Unity's overloaded equality treats a destroyed
        /// object as null.
        /// </summary>
        public void RemoveMe()
        {
            iconInfo.isUsing = false;
            if (this != null && gameObject != null)
            {
                text.text = string.Empty;
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Data behind one BuffIcon. RemoveMe sets isUsing to false.
    /// </summary>
    public class BuffIconInfo
    {
        public string buffUid;
        public string iconID;
        public string petName;
        public bool isUsing;
        public int stackCount;
    }
}
