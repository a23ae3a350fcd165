/*
 * Base behaviour for the scrolling friend lists. Awake caches the UIScrollModule on the same
 * object. Start, which runs after Awake, starts the pool coroutine that fills _displayCells cells
 * through FdCellUpdate. Each cell's change callback leads through OnDetailPageDelegate into
 * reloadFdListUI, which subclasses override along with loadFdList.
 */
using System.Collections.Generic;
using UnityEngine;

public class FdListBase : MonoBehaviour
{
	public virtual void Awake()
	{
		this._scrollModule = base.GetComponent<UIScrollModule>();
	}

	public virtual void Start()
	{
		base.StartCoroutine(this._scrollModule.initPool(this._displayCells, new UIScrollModule.OnCellUpdate(this.FdCellUpdate), 1, 2));
	}

	/// <summary>
	/// Opens the detail popup in Friend mode for the tapped cell's player, but only if the loaded
	/// prefab carries an FdDetailPage.
	/// </summary>
	public void OnFdListCellTapped(FriendSelectionBase sender)
	{
		GameObject friendPage = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/PageControllers/FriendPage/FDDetailPanel") as GameObject, false);
		if (friendPage.GetComponent<FdDetailPage>() != null)
		{
			friendPage.GetComponent<FdDetailPage>().importTeamateData(sender.teamateData, FdDetailPage.DetailPageMode.Friend);
		}
	}

	public void OnDetailPageDelegate()
	{
		this.reloadFdListUI();
	}

	protected virtual void reloadFdListUI()
	{
	}

	protected virtual void FdCellUpdate(GameObject go, object data)
	{
		TeamateData teamdateData = (TeamateData)data;
		FriendSelectionBase item = go.GetComponent<FriendSelectionBase>();
		item.SelectionType = FriendSelectionBase.PlayerSelectionType.FriendManage;
		item.OnTeamdateChanged = new FriendSelectionBase.OnTeamdateChangedDelegate(this.OnDetailPageDelegate);
		item.importTeamateData(teamdateData);
	}

	protected virtual void loadFdList()
	{
	}

	[SerializeField]
	protected UIGrid _fdListGrid;

	[SerializeField]
	protected GameObject _fdSelecionBasePerfab;

	protected List<FriendSelectionBase> _friendList;

	protected UIScrollModule _scrollModule;

	/// <summary>
	/// Cell count passed to initPool in Start. A subclass can change it in Awake before Start reads
	/// it, as FdReuestPanel does with 8.
	/// </summary>
	protected int _displayCells = 5;
}
