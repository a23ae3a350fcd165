using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The friend search tab; RefreshSuggestList loads players suggested as friends.
/// </summary>
public class SearchFdPanel : MonoBehaviour
{
    public JSONNode suggestList;

    public void RefreshSuggestList()
    {
        APIRequest.APICall(APIPath.SuggestFdList, "GET", new Hashtable(), response =>
        {
            suggestList = response["users"];
            foreach (JSONNode u in suggestList.Childs)
            {
                PlayerDataManager.Manager.AddPlayer(u);
            }
        });
    }
}
