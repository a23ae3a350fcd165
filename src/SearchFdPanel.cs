using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The friend search tab: players suggested as friends (RefreshSuggestList), or those whose name
/// matches the typed keyword (SearchFriend), a row each; a tapped row opens the player's detail,
/// from which a friend request is sent.
/// </summary>
public class SearchFdPanel : MonoBehaviour
{
    public JSONNode suggestList;
    public UIInput keywordInput;
    public UIGrid grid;
    public GameObject cellPrefab;

    public void RefreshSuggestList()
    {
        Load(APIPath.SuggestFdList, new Hashtable());
    }

    public void SearchFriend()
    {
        string keyword = keywordInput.value.Trim();
        if (keyword.Length == 0)
        {
            RefreshSuggestList();
            return;
        }
        Hashtable param = new Hashtable();
        param.Add("name", keyword);
        Load(APIPath.SearchFriend, param);
    }

    void Load(string route, Hashtable param)
    {
        APIRequest.APICall(route, NetworkHandler.HTTP_METHOD_GET, param, response =>
        {
            suggestList = response["users"];
            Utility.DestroyChildren(grid.transform);
            foreach (JSONNode u in suggestList.Childs)
            {
                FriendSelectionBase cell = Instantiate(cellPrefab).GetComponent<FriendSelectionBase>();
                cell.transform.parent = grid.transform;
                cell.transform.localScale = Vector3.one;
                cell.importTeamateData(PlayerDataManager.Manager.AddPlayer(u));
            }
            grid.Reposition();
        });
    }

    public void OnCellTapped(FriendSelectionBase cell)
    {
        GameObject page = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/PageControllers/FriendPage/FDDetailPanel") as GameObject, false);
        page.GetComponent<FdDetailPage>().importTeamateData(cell.teamateData, FdDetailPage.DetailPageMode.Search);
    }
}
