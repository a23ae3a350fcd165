/*
 * Draws one alert icon on its GameObject from a PromptType. It picks the size, atlas and sprite
 * and turns the attached tweens on or off.
 */
using UnityEngine;

public class Prompt : MonoBehaviour {

	[SerializeField]protected UIAtlas gernalAlertAtlas;
	[SerializeField]protected UIAtlas otherAlertAtlas;

	public PromptInspector.PromptType type;

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Turns the object on and stops every rotation and scale tween first, so no animation from the
	/// previous type carries over.
	/// </summary>
	public void setupPromptType(PromptInspector.PromptType type)
	{
		gameObject.SetActive(true);

		TweenRotation[] rots = GetComponents<TweenRotation>();
		for (int i = 0; i < rots.Length; i++)
		{
			rots[i].enabled = false;
		}
		TweenScale scaleTween = GetComponent<TweenScale>();
		if(scaleTween != null)
			scaleTween.enabled = false;

		this.type = type;
		UISprite sprite = GetComponent<UISprite>();

		switch(type)
		{
			// Types without a case leave the object active with its tweens stopped and the sprite
			// unchanged.
			default:
				return;

			case PromptInspector.PromptType.None:
				// None hides the icon.
				gameObject.SetActive(false);
				return;

			case PromptInspector.PromptType.Pet_CanStartUp:
			case PromptInspector.PromptType.God_CanStartUp:
				sprite.height = 28;
				sprite.width = 28;
                sprite.UpgradeBundleAtlas();
				sprite.UpdateVisibility(true, true);
				sprite.atlas = gernalAlertAtlas;
				sprite.spriteName = "UI_Notice_02";

				// The scale tween is enabled again only when the component exists.
				if (scaleTween != null)
				{
					scaleTween.enabled = true;
					return;
				}
				break;

			case PromptInspector.PromptType.Pet_CanSummon:
			case PromptInspector.PromptType.God_CanSummon:
				sprite.height = sprite.width = 28;
				sprite.UpgradeBundleAtlas();
				sprite.UpdateVisibility(true, true);
				sprite.atlas = gernalAlertAtlas;
				sprite.spriteName = "UI_Notice_02";

				if (scaleTween != null)
				{
					scaleTween.enabled = true;
					return;
				}
				break;

            case PromptInspector.PromptType.Pet_CanQualityUp:
			case PromptInspector.PromptType.God_CanLevelUp:
                sprite.UpgradeBundleAtlas();
				sprite.UpdateVisibility(true, true);
				sprite.height = 28;
				sprite.width = 28;
				sprite.atlas = gernalAlertAtlas;
				sprite.spriteName = "UI_Notice_01";

				if (scaleTween != null)
				{
					scaleTween.enabled = true;
					return;
				}
				break;
				
			// GeneralAlert is 32 pixels, anchored at its bottom-left corner, and animated by
			// rotation instead of scale.
			case PromptInspector.PromptType.GeneralAlert:
				sprite.height = sprite.width = 32;
				sprite.atlas = gernalAlertAtlas;
				GetComponent<UIWidget>().pivot = UIWidget.Pivot.BottomLeft;
				sprite.spriteName = "UI_Extension";
				
				for(int i = 0; i < rots.Length; i++)
				{
					rots[i].enabled = true;
				}

				break;
		}
	}
}
