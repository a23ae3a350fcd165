/*
 * Builds a scrolling, centering row of category buttons from a data list and reports the category
 * of whichever button is centered. SetCatagoryList creates the buttons; the scroll view's drag
 * start hides the current-category marker and the centering callback shows it again and raises
 * OnCatChanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatalogMenu : MonoBehaviour
{
	public delegate void OnCategoryChangedDelegate(int CatID);

	private bool _firstInit = true;

	public OnCategoryChangedDelegate OnCatChanged;

	public UIScrollView m_ScrollView;

	public CatalogBtn m_MenuBtnPref;

	public GameObject m_CurrentCat;

	public UICenterOnChild m_CenterOnChild;

	public UIWrapContent wrapper;

	private void Start()
	{
		// Both callbacks are assigned rather than added, replacing any earlier handler.
		m_CenterOnChild.onCenter = OnCenterUpdate;
		m_ScrollView.onDragStarted = OnDragStart;
	}

	public void SetCatagoryList(List<CatalogData> DataList)
	{
		// Old buttons are removed first, so repeated calls do not stack entries.
		wrapper.RemoveAllChild();
		int num = 0;
		if (DataList != null)
		{
			foreach (CatalogData Data in DataList)
			{
				CatalogBtn obj = Object.Instantiate(m_MenuBtnPref);
				obj.gameObject.transform.parent = wrapper.transform;
				obj.gameObject.transform.localScale = Vector3.one;
				obj.gameObject.transform.localPosition = Vector3.zero;
				ImageFromFile component = obj.GetComponent<ImageFromFile>();
				component.filePath = Data.SpriteName;
				component.LoadTex();
				obj.GetComponent<CatalogBtn>().CatID = Data.CatID;
				// Suffix width is the digit count of the list size plus one, e.g. 12 entries give
				// width 3 and names ending _000 to _011, so the alphabetical sort below keeps list
				// order.
				obj.name = obj.name + "_" + num.ToString().PadLeft(DataList.Count.ToString().Length + 1, '0');
				num++;
			}
			// A two-entry list is built twice, giving four buttons named _00 to _03; both copies
			// report the same category ids.
			if (DataList.Count == 2)
			{
				foreach (CatalogData Data2 in DataList)
				{
					CatalogBtn obj2 = Object.Instantiate(m_MenuBtnPref);
					obj2.gameObject.transform.parent = wrapper.transform;
					obj2.gameObject.transform.localScale = Vector3.one;
					obj2.gameObject.transform.localPosition = Vector3.zero;
					ImageFromFile component2 = obj2.GetComponent<ImageFromFile>();
					component2.filePath = Data2.SpriteName;
					component2.LoadTex();
					obj2.GetComponent<CatalogBtn>().CatID = Data2.CatID;
					obj2.name = obj2.name + "_" + num.ToString().PadLeft(DataList.Count.ToString().Length + 1, '0');
					num++;
				}
			}
		}
		wrapper.SortAlphabetically();
		wrapper.GetComponent<UICenterOnChild>().Recenter();
		// WrapContent runs only from the second call on.
		if (!_firstInit)
		{
			wrapper.WrapContent();
		}
		_firstInit = false;
		// A single category cannot scroll; a null list or one with two or more entries leaves
		// scrolling on.
		if (DataList != null && DataList.Count == 1)
		{
			m_ScrollView.enabled = false;
		}
		else
		{
			m_ScrollView.enabled = true;
		}
	}

	public void ResetSliderSize()
	{
		m_ScrollView.UpdateChildSize();
	}

	private void OnDragStart()
	{
		m_CurrentCat.SetActive(false);
	}

	/// <summary>
	/// The centered object must carry a CatalogBtn, whose id is reported.
	/// </summary>
	private void OnCenterUpdate(GameObject centeredObject)
	{
		m_CurrentCat.SetActive(true);
		Utility.ResetRenderOrder(m_CurrentCat, 3, true);
		if (OnCatChanged != null && centeredObject != null)
		{
			OnCatChanged(centeredObject.GetComponent<CatalogBtn>().CatID);
		}
	}
}
