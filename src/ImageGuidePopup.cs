/*
 * Shows a paged image guide read from numbered files in a folder under the persistent assets
 * directory. Callers set the labels, folder and file pattern through the setters before Start
 * runs, because Start reads them once. Start counts the matching files, builds one dot per page
 * under the grid and loads page 1. Prev and Next move the 1-based currentPage and wrap at both
 * ends, and LoadContent lights the matching dot, loads that file and updates the buttons.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using UniRx;

// fetch image from file
public class ImageGuidePopup : ImageGuidePopupAbstract
{
	public ImageFromFile contentLoader;
	public UIGrid dotsGrid;
	public GameObject dotPrefab;
	public UISprite[] dots;
	public UILabel labelPrev;
	public UIButton btnPrev;
	public UILabel labelNext;
	public UIButton btnNext;
	public int totalPage;
	public bool allowLoop;

    private string titleLabelText;
    private string prevLabelText;
    private string nextLabelText;
    private string dirName;
    private string filesSearchPattern;
    /// <summary>
    /// Pages are 1-based: page n uses dot n-1 and the file numbered n.
    /// </summary>
    private int currentPage = 1;

	protected override void Start()
    {
        base.Start();

        if(!string.IsNullOrEmpty(this.titleLabelText))
        {
            this.TitleLabel.text = this.titleLabelText;
        }
        else
        {
            this.TitleLabel.text = Localization.Get("EventDescriptionTitle");
        }

        if(!string.IsNullOrEmpty(this.prevLabelText))
        {
            this.labelPrev.text = this.prevLabelText;
        }
        else
        {
            this.labelPrev.text = Localization.Get("battle_guide_prev");
        }

        if(!string.IsNullOrEmpty(this.nextLabelText))
        {
            this.labelNext.text = this.nextLabelText;
        }
        else
        {
            this.labelNext.text = Localization.Get("battle_guide_next");
        }
		
		string directoryPath = string.Format("{0}/{1}", Config.PersistentAssetsDirectory, dirName);

		DirectoryInfo directorySelected = new DirectoryInfo (directoryPath);

		// When the folder is missing, no dots are built, nothing loads and totalPage keeps its
		// Inspector value.
		if (directorySelected.Exists) {
			FileInfo[] arrFilesInfo = directorySelected.GetFiles(this.filesSearchPattern);

			// The page count equals the number of matching files, so the files must be numbered 01
			// through that count for every page to load.
			totalPage = arrFilesInfo.Length;
			

			// init dots
			for(int i = 0; i < totalPage; i++) {
				GameObject dotObj = GameObject.Instantiate<GameObject>(dotPrefab);
				dotObj.name = "Dot" + (char)(i + 1);
				dotObj.transform.parent = dotsGrid.transform;
				
				// set default size to 1, because settings were broken when change instance.
				dotObj.transform.localScale = new Vector3(1f, 1f, 1f);
				dotObj.SetActive(true);
			}
			
			dotsGrid.Reposition();
			
			dots = dotsGrid.GetComponentsInChildren<UISprite>();
			// end of init dots
			
			LoadContent(); // load content by current page
		}
	}

    protected override void LoadContent()
    {
        // With no files totalPage is 0, so page 1 fails this check and nothing is drawn.
        if (currentPage <= totalPage) {
			for(int i = 0; i < totalPage; i++) {
				dots[i].spriteName = (i == currentPage - 1) ? "Dot_On" : "Dot_Off";
			}

			try
			{
                // Replaces the pattern's * with the page number padded to two digits. For example,
                // pattern page*.png on page 3 gives page03.png, which is loaded as
                // /dirName/page03.png.
                string fileName = string.Format(filesSearchPattern.Replace("*", "{0}"), currentPage.ToString("00"));
                string path = string.Format("/{0}/{1}", dirName, fileName);

                contentLoader.LoadTex(path);
			}
			catch(Exception) {
				
					Debug.LogError("image guide popup load content exception");
				
			}
        
            // With allowLoop false, page 1 disables Prev and the last page disables Next. The
            // click handlers still wrap, so these flags are all that stops looping.
            btnPrev.isEnabled = allowLoop || (currentPage > 1);
            btnNext.isEnabled = allowLoop || (currentPage < totalPage);
        }
    }

    public override void OnClick_Prev() 
    {
		if(currentPage > 1) {
			currentPage--;
		} else {
			currentPage =totalPage;
		}
        LoadContent();
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
    }

    public override void OnClick_Next()
    {
        if(currentPage < totalPage) {
			currentPage++;
		} else {
			currentPage = 1;
		}
        LoadContent();
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
    }

    public override void SetTitleLabelText(string _text){
        this.titleLabelText = _text;
    }

    public override void SetPreLabelText(string _text){
        this.prevLabelText = _text;
    }

    public override void SetNextLabelText(string _text){
        this.nextLabelText = _text;
    }

    public override void SetDirName (string _text) {
        this.dirName = _text;
    }

    public override void SetFilesSearchPattern(string _text){
        this.filesSearchPattern = _text;
    }
}
