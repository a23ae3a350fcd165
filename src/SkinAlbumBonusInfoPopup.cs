/*
 * Fills the album bonus popup before it opens. The header shows the full-level skin count against
 * the total skin count. Each bonus description then fills the matching child of the grid, which
 * shows its threshold and is marked active when its index is below the current bonus tier.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SkinAlbumBonusInfoPopup : PopupPageContainer
{
    [SerializeField]
	private GameObject grid;

    [SerializeField]
    private UILabel maxLvSkinCountLabel;

	private SkinServicesAbstract skinServices = SkinServicesSingleton.Instance;

	protected override IEnumerator openPopup()
	{
		List<string> _bonuses = skinServices.GetSkinBonusesDescriptions();

		List<int> _conds = skinServices.GetBonuseCondition();

        int _activeCount = skinServices.GetSkinBonusActiveLevel();

        int _totalCount = skinServices.GetTotalSkinCount();
        int _maxLvCount = skinServices.GetMaxLvSkinCount();
        
        // E.g. 4 full-level skins out of 30 shows the localized label followed by ":4/30".
        maxLvSkinCountLabel.text = Localization.Get("skin_collection_amount") + ":" + _maxLvCount + "/" + _totalCount;

        for (int i = 0; i < _bonuses.Count; i++)
		{
			try
			{
                // Child i holds bonus i. If the grid has fewer children, GetChild throws and the
                // catch skips only that row.
                var _node = grid.transform.GetChild(i);
				// Gives 0 when there are fewer thresholds than descriptions.
				int _verCond = _conds.ElementAtOrDefault(i);
				if (_node != null)
				{
					string _msg = _bonuses.ElementAtOrDefault(i);

					// E.g. tier 2 marks rows 0 and 1 as active.
					bool _active = (i < _activeCount);

                    SkinAlbumBonusInfoPowerLabelAbstract label = _node.GetComponent<SkinAlbumBonusInfoPowerLabelAbstract>();

                    if (label != null)
                    {
                        label.SetDescription(Localization.Get(_msg));
                        label.SetIsActiveUI(_active);
                        label.SetActiveCount(_verCond);
					}

					_node.gameObject.SetActive(true);
				}
			}
			catch (Exception)
			{
			}
		}

		// This method is not an iterator, so all rows are filled when it is called, before the
		// base enumerator is returned.
		return base.openPopup();
	}


	private void ModifyBonusInfoNode(Transform _t, string _msg, bool _active)
	{
		UILabel _uiLabel = _t.GetComponentInChildren<UILabel>();
		UISprite _uiSprite = _t.GetComponentInChildren<UISprite>();
		try
		{
			_uiLabel.text = _msg;
			if (_active)
			{
				_uiSprite.fillAmount = 1f;
			}
			else
			{
				_uiSprite.fillAmount = 0f;
			}
		}
		catch (Exception)
		{
		}	
	}
}
