/*
 * Shows a paged how-to guide made from numbered banner images in the persistent sidestory folder,
 * with one indicator dot per page. Start counts the matching files, spawns the dots and loads the
 * first page. The prev and next handlers move currentPage, wrapping at both ends, then call
 * LoadContent, which lights the current dot, loads that page's image and sets which buttons are
 * enabled.
 */
using System.IO;
using UnityEngine;

public class EventGuidePopup : PopupPageContainer
{
	public ImageFromFile contentLoader;

	public UIGrid dotsGrid;

	public GameObject dotPrefab;

	public UISprite[] dots;

	public UILabel labelPrev;

	public UIButton btnPrev;

	public UILabel labelNext;

	public UIButton btnNext;

	/// <summary>
	/// One-based page index; LoadContent uses currentPage - 1 as the dot index.
	/// </summary>
	private int currentPage = 1;

	private int totalPage;

	public bool allowLoop;

	public int eventId = -1;

	protected override void Start()
	{
		base.Start();
		TitleLabel.text = Localization.Get("EventDescriptionTitle");
		labelPrev.text = Localization.Get("battle_guide_prev");
		labelNext.text = Localization.Get("battle_guide_next");
		// If the folder is missing, totalPage stays 0, no dots are made and no page is loaded.
		DirectoryInfo directoryInfo = new DirectoryInfo(Config.PersistentAssetsDirectory + "/sidestory");
		if (directoryInfo.Exists)
		{
			totalPage = directoryInfo.GetFiles("Petevent_howto_banner_fix_*.png").Length;
			for (int i = 0; i < totalPage; i++)
			{
				GameObject gameObject = Object.Instantiate(dotPrefab);
				gameObject.name = "Dot" + (char)(i + 1);
				gameObject.transform.parent = dotsGrid.transform;
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				gameObject.SetActive(value: true);
			}
			dotsGrid.Reposition();
			dots = dotsGrid.GetComponentsInChildren<UISprite>();
			LoadContent();
		}
	}

	public void LoadContent()
	{
		if (currentPage <= totalPage)
		{
			for (int i = 0; i < totalPage; i++)
			{
				dots[i].spriteName = ((i == currentPage - 1) ? "Dot_On" : "Dot_Off");
			}
			// Pages are loaded by two-digit number, so page 3 loads "..._03.png"; the counted
			// files must be numbered 01 to totalPage.
			contentLoader.LoadTex("/sidestory/Petevent_howto_banner_fix_" + currentPage.ToString("00") + ".png");
			// Without allowLoop, Prev is disabled on page 1 and Next on the last page.
			btnPrev.isEnabled = allowLoop || currentPage > 1;
			btnNext.isEnabled = allowLoop || currentPage < totalPage;
		}
	}

	public void OnClick_Prev()
	{
		if (currentPage > 1)
		{
			currentPage--;
		}
		else
		{
			currentPage = totalPage;
		}
		LoadContent();
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
	}

	public void OnClick_Next()
	{
		if (currentPage < totalPage)
		{
			currentPage++;
		}
		else
		{
			currentPage = 1;
		}
		LoadContent();
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
	}
}
