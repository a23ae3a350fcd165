/*
 * Drives one glyph icon in the UI: the Setup overloads pick border and shape sprites from grade
 * and shape, show stars and a "+level" label, and set the selection and lock overlays.
 * SetupSelectCostMode reuses the shape-and-grade overload to show a required cost glyph with extra
 * overlays. A press starts a coroutine that shows a tooltip if the pointer is still held near
 * where it went down, and a release stops it and hides the tooltip.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlyphIcon : MonoBehaviour
{

	public UISprite shape;
	public UISprite board;
    public UISprite[] stars;
	public UIGrid starGrid;
	public UITexture selectLayer;
    public UISprite lockedSprite;
    public UISprite newNotice;
	public UISprite addCostSprite;
	public UILabel levelLabel;
	public GameObject blackMask;
    public UserGlyph glyph;
    public GlyphInfo glyphSetting;
	public GlyphCost glyphCost;

    public Action<GlyphIcon> onClick;
    private bool _isSelect;
    /// <summary>
    /// The setter touches the overlay only on a real change, so assigning the current value again
    /// leaves the layer as it is.
    /// </summary>
    public bool isSelect
    {
        get { return _isSelect; }
        set
        {
            if (_isSelect != value)
            {
                _isSelect = value;
                selectLayer.gameObject.SetActive(_isSelect);
            }
        }
    }

    private bool _isLocked;
    public bool isLocked
    {
        get { return _isLocked; }
        set
        {
            if (_isLocked != value)
            {
                _isLocked = value;
                lockedSprite.gameObject.SetActive(_isLocked);
            }
        }
    }

	/// <summary>
	/// The border is Lv6 for Medium, Lv10 for Grate and Lv3 for anything else, and the shape sprite
	/// name is built from the integer shape and grade. Stars and the level label are shown only for
	/// player-owned glyphs.
	/// </summary>
	public void Setup(GlyphInfo glyphSetting, bool isUserGlyph = false)
	{
		this.glyphSetting = glyphSetting;

        switch (glyphSetting.glyphGrade)
		{
			case GlyphGrade.Medium:
			board.spriteName = "CharacterIcon_Border_Lv6";
			break;
			case GlyphGrade.Grate:
			board.spriteName = "CharacterIcon_Border_Lv10";
			break;
			default:
			board.spriteName = "CharacterIcon_Border_Lv3";
			break;
		}

        shape.spriteName = string.Format("item_rune_type{0}_lv{1}", ((int)glyphSetting.shape).ToString(), ((int)glyphSetting.glyphGrade).ToString());

		starGrid.gameObject.SetActive(isUserGlyph);
		levelLabel.gameObject.SetActive(isUserGlyph);
	}

	public void Setup(GlyphShape shap, GlyphGrade grade, int star,int level)
	{
		switch (grade)
		{
			case GlyphGrade.Medium:
			board.spriteName = "CharacterIcon_Border_Lv6";
			break;
			case GlyphGrade.Grate:
			board.spriteName = "CharacterIcon_Border_Lv10";
			break;
			default:
			board.spriteName = "CharacterIcon_Border_Lv3";
			break;
		}

        shape.spriteName = string.Format("item_rune_type{0}_lv{1}", ((int)shap).ToString(), ((int)grade).ToString());
		// Stars below the star count are shown and parented under the grid, and the rest are
		// hidden and moved back to the icon, so Reposition lays out only the shown ones; with star
		// 3, the first three sprites go to the grid.
		for (int i = 0; i < this.stars.Length; i++)
		{
			stars[i].gameObject.SetActive(star > i);
			if (star > i)
			{
				stars[i].transform.parent = this.starGrid.transform;
			}
			else
			{
				stars[i].transform.parent = this.transform;
			}
		}

		starGrid.gameObject.SetActive(true);
		levelLabel.gameObject.SetActive(true);
		levelLabel.text = "+" + level;
        starGrid.Reposition();
	}

    /// <summary>
    /// The stored glyph is fetched again from the live table by id, and the setting overload runs
    /// before the stars, new marker, level and overlays are set.
    /// </summary>
    public void Setup(UserGlyph glyph, bool isSelect = false , bool isLocked = false)
    {
		this.glyph = InfoManagerOf<UserGlyph>.instance.Get(glyph.id);
        Setup(InfoManagerOf<GlyphInfo>.instance.Get(glyph.setting_id),true);
        switch (glyphSetting.glyphGrade)
		{
			case GlyphGrade.Medium:
			board.spriteName = "CharacterIcon_Border_Lv6";
			break;
			case GlyphGrade.Grate:
			board.spriteName = "CharacterIcon_Border_Lv10";
			break;
			default:
			board.spriteName = "CharacterIcon_Border_Lv3";
			break;
		}

        shape.spriteName = string.Format("item_rune_type{0}_lv{1}", ((int)glyphSetting.shape).ToString(),((int)glyphSetting.glyphGrade).ToString());
		
		for (int i = 0; i < this.stars.Length; i++)
        {
            stars[i].gameObject.SetActive(glyph.star > i);
			if (glyph.star > i)
			{
				stars[i].transform.parent = this.starGrid.transform;
			}
			else
			{
				stars[i].transform.parent = this.transform;
			}
        }
        starGrid.Reposition();

        if (newNotice != null)
        {
            newNotice.gameObject.SetActive(glyph.isNew());
        }

		levelLabel.text = "+" + glyph.level;
        this.isSelect = isSelect;
        this.isLocked = isLocked;
    }

	/// <summary>
	/// Shows a cost glyph of the given shape, taking grade and star from the cost, at level 0, with
	/// the add and mask overlays turned on; DisableSelectCost hides both overlays again.
	/// </summary>
	public void SetupSelectCostMode(GlyphShape shape,GlyphCost glyphCost)
	{
		this.glyphCost = glyphCost;
		this.Setup (shape, glyphCost.grade, glyphCost.star, 0);
		if (addCostSprite != null) {
			addCostSprite.gameObject.SetActive (true);
		}
		if (blackMask != null) {
			blackMask.gameObject.SetActive (true);
		}
	}
	public void DisableSelectCost()
	{
		if (addCostSprite != null) {
			addCostSprite.gameObject.SetActive (false);
		}
		if (blackMask != null) {
			blackMask.gameObject.SetActive (false);
		}
	}

    /// <summary>
    /// The click sound plays only when a handler is attached.
    /// </summary>
    public void IconOnClick()
    {
        if (this.onClick != null)
        {
			SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
            this.onClick(this);
        }
    }

	public Vector2 mousePosition = Vector2.zero;
		public Vector2 currentInputPos = Vector2.zero;
		public bool disablePopupTips = false;
		public bool canShowToolTip = false;
		public float pressTime = 0f;
		UICamera.MouseOrTouch touch;
		Coroutine showToolTips = null;

		/// <summary>
		/// Records the press position and touch so the tooltip coroutine can compare against them
		/// later.
		/// </summary>
		public void onPressed()
		{
        if (disablePopupTips)
        {
			return;
        }
			mousePosition = Input.mousePosition;

			touch = UICamera.currentTouch;
			showToolTips = StartCoroutine (showToolTip ());
		}

	IEnumerator showToolTip()
		{
			// WaitForSeconds(0) still suspends, so the check below runs on a later frame.
			yield return new WaitForSeconds (0f);
			this.enabled = true;

			bool temp = true;

				temp = Input.GetMouseButton (0);
				// When the button is up, the position is pushed far away so the distance test
				// fails and no tooltip shows. If the button is held within 30 pixels of the press
				// point, the tooltip shows the setting's name and description.
				currentInputPos = temp ? (Vector2)Input.mousePosition : new Vector2(10000f,10000f);
			
				temp &= Vector2.Distance (mousePosition, currentInputPos).CompareTo(30f)<= 0;

				if (temp) {
				string text = "";
				string title = "";
				int type = 1;
				var glyph = InfoManagerOf<GlyphInfo>.instance.Get(this.glyph.setting_id);
				text = glyph.name;
				title = glyph.description;
				
				ToolTip.showToolTip (touch.current.GetComponent<UIWidget>(), touch, text, type, title, 410, NGUIText.Alignment.Left, 0.4f);
				}
		}

		/// <summary>
		/// Stops a pending tooltip coroutine and hides any tooltip that is showing.
		/// </summary>
		public void onReleased()
		{
			if (showToolTips != null) 
			{
				StopCoroutine (showToolTips);
			}

			StopCoroutine (showToolTip ());
			
			if(ToolTip.sharedToolTip != null)
			{
				ToolTip.hiddenToolTip ();
			}
		}
}
