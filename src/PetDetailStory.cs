/*
 * Fills in a portrait, name and background story for either a pet or a companion, looked up by ID
 * in their config maps. The story button is shown only when a story exists. The story panel opens
 * and closes instantly through the click handlers. StoryIn and StoryOut slide it instead; both run
 * StoryMove and clear storyTween when done. isShow tracks visibility along both paths. The name
 * label layout depends on the configured language.
 */
using System.Collections;
using UnityEngine;

public class PetDetailStory : MonoBehaviour
{
	public enum storyType
	{
		Pet,
		Companion
	}

	public UISprite button;

	public UIPanel storyPanel;

	public UIWidget storyWidget;

	public UILabel storySerial;

	public UILabel storyText;

	public UIScrollView storyView;

	public UIScrollBar storyBar;

	public bool hasStory;

	public Coroutine storyTween;

	[SerializeField]
	private UITexture characterImage;

	[SerializeField]
	private UILabel characterName;

	[SerializeField]
	private UIWidget NameBg;

	public string storyFile = string.Empty;

	public string petSerial = string.Empty;

	public string petStory = string.Empty;

	public bool isShow;

	/// <summary>
	/// This is a format string with three placeholders, and it is virtual so a subclass can supply
	/// another path layout.
	/// </summary>
	protected virtual string StoryPath => "{0}/Assets/pets/Pet{1}/{2}";

	public virtual void Load(string petID, storyType type = storyType.Pet)
	{
		if (type == storyType.Pet)
		{
			PetConfigData petConfigData = GameEngine_Pet.PetConfigManager.instance.petConfigMap[petID];
			petSerial = petConfigData.grade;
			petStory = petConfigData.background;
			characterName.text = petConfigData.Name;
			characterImage.mainTexture = AssetsManager.CreatePetBigIconSpriteWithPetId(petConfigData.pet_id, -1, slient: true);
			Vector4 characterPos = Utility.GetCharacterPos(petConfigData.pet_id, Utility.EImageMode.Popup);
			// Shader offsets are set only when a portrait loaded. U is the height-to-width ratio,
			// so a 512-wide, 1024-high texture gives 2.
			if (characterImage.mainTexture != null)
			{
				characterImage.material.SetFloat("_MainOffsetX", characterPos.x);
				characterImage.material.SetFloat("_MainOffsetY", characterPos.y);
				characterImage.material.SetFloat("_MainOffsetU", (float)characterImage.mainTexture.height / (float)characterImage.mainTexture.width);
				characterImage.material.SetFloat("_MainOffsetV", 1f);
			}
			// Only null counts as having no story; an empty string still shows the button.
			hasStory = petStory != null;
			button.gameObject.SetActive(hasStory);
		}
		else
		{
			// Companions have no serial, so petSerial is cleared.
			CompanionSetting companionSetting = CompanionManager.Instance.CompanionSettings[petID];
			petSerial = string.Empty;
			petStory = companionSetting.intro;
			characterName.text = companionSetting.name;
			characterImage.mainTexture = AssetsManager.CreatePetBigIconSpriteWithPetId(companionSetting.id, -1, slient: true);
			Vector4 characterPos2 = Utility.GetCharacterPos(companionSetting.id, Utility.EImageMode.Popup);
			if (characterImage.mainTexture != null)
			{
				characterImage.material.SetFloat("_MainOffsetX", characterPos2.x);
				characterImage.material.SetFloat("_MainOffsetY", characterPos2.y);
				characterImage.material.SetFloat("_MainOffsetU", (float)characterImage.mainTexture.height / (float)characterImage.mainTexture.width);
				characterImage.material.SetFloat("_MainOffsetV", 1f);
			}
			hasStory = petStory != null;
			button.gameObject.SetActive(hasStory);
		}
		// For these languages the name runs in a narrow 28-wide column that grows in height, so it
		// stacks vertically. Other languages rotate the background 90 degrees and shrink the name
		// to fit a 200 by 28 box.
		if (Config.Language == "cn" || Config.Language == "zh" || Config.Language == "jp")
		{
			NameBg.transform.localRotation = Quaternion.Euler(Vector3.zero);
			NameBg.transform.localPosition = new Vector3(-293f, 362f, 0f);
			characterName.overflowMethod = UILabel.Overflow.ResizeHeight;
			characterName.SetRect(0f, 0f, 28f, 0f);
			characterName.transform.localPosition = new Vector3(-255f, 290f, 0f);
		}
		else
		{
			NameBg.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
			NameBg.transform.localPosition = new Vector3(-293f, -100f, 0f);
			characterName.overflowMethod = UILabel.Overflow.ShrinkContent;
			characterName.SetRect(0f, 0f, 200f, 28f);
			characterName.transform.localPosition = new Vector3(-155f, -50f, 0f);
		}
	}

	public void OnClick_PetStory()
	{
		storyPanel.gameObject.SetActive(true);
		// The scroll view's panel sorts one above the story panel so its text draws on top.
		storyPanel.sortingOrder = 215;
		storyView.panel.sortingOrder = 216;
		storySerial.text = petSerial;
		storyText.text = petStory;
		storyView.ResetPosition();
		// The scroll bar is reset along with the view so the story opens at its start.
		storyBar.value = 0f;
		isShow = true;
	}

	public void OnClick_CloseStory()
	{
		storyPanel.gameObject.SetActive(false);
		isShow = false;
	}

	/// <summary>
	/// Sets isShow before the slide begins. It does not activate storyPanel itself.
	/// </summary>
	public IEnumerator StoryIn()
	{
		isShow = true;
		yield return storyWidget.StartCoroutine(StoryMove(-420f, 0f));
		storyTween = null;
	}

	public IEnumerator StoryOut()
	{
		// The panel is deactivated only after the slide-out completes.
		yield return storyWidget.StartCoroutine(StoryMove(0f, -420f));
		storyPanel.gameObject.SetActive(false);
		storyTween = null;
		isShow = false;
	}

	/// <summary>
	/// Resumes from the widget's current height, so a slide reversed midway only takes the
	/// remaining time. Example: from -420 to 0 with y at -210, InverseLerp gives 0.5, elapsed is
	/// 0.09 of 0.18 seconds, and 0.09 seconds remain. Each step waits for the end of frame, and the
	/// last line snaps exactly to b.
	/// </summary>
	public IEnumerator StoryMove(float a, float b)
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		Transform trans = storyWidget.transform;
		float time = 0.18f;
		float elapsed = Mathf.InverseLerp(a, b, trans.localPosition.y) * time;
		float start = Time.time - elapsed;
		float target = start + time;
		float p;
		while (Time.time.CompareTo(target) < 0)
		{
			p = Mathf.InverseLerp(start, target, Time.time);
			float y = Mathf.LerpUnclamped(a, b, p);
			trans.localPosition = new Vector3(0f, y, 0f);
			object current = eof;
			yield return current;
		}
		trans.localPosition = new Vector3(0f, b, 0f);
	}
}
