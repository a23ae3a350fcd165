/*
 * Lists guilds from the FindGuilds API, either a recommended set or the matches for a typed name,
 * and rebuilds the scroll grid with one GuildCell per result. Start loads the unfiltered list, and
 * the refresh and search buttons call getGuildList again. Those buttons share lastRefresh and
 * lastSearch, which hold repeat requests to one per five seconds unless the keyword changes. Each
 * response resets GuildDataManager's pending and guild data before refilling them, and
 * NoSearchResult then shows or hides a lazily created empty-list label.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JoinGuildPage : MonoBehaviour {

	[SerializeField]
	protected UIGrid _guildListGrid;

	[SerializeField]
	protected GameObject _guildCellPerfab;

	[SerializeField]
	protected UIInput _keywordInput;

	[SerializeField]
	protected UILabel _titleLabel;

	/// <summary>
	/// Not serialized; NoSearchResult creates it on the first empty result and reuses it after
	/// that.
	/// </summary>
	protected UILabel lb_noguild;

	protected List<GuildCell> _guildList = new List<GuildCell>();

	/// <summary>
	/// Time.time of the last button-driven request; the load in Start does not set it, so it starts
	/// at 0.
	/// </summary>
	public float lastRefresh;

	public string lastSearch = string.Empty;

	// Use this for initialization
	void Start () {
		getGuildList ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void RefreshGuildList(){
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// Runs only when more than five seconds have passed: lastRefresh 10 and Time.time 14 gives
		// 4, so the press is ignored. Clearing lastSearch means a later search for the old keyword
		// counts as a change.
		if((Time.time - lastRefresh).CompareTo(5) > 0){
			lastRefresh = Time.time;
			lastSearch = _keywordInput.value = string.Empty;
			getGuildList ();
		}
	}

	public void SearchGuildList(){
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// A changed keyword skips the wait, while repeating the same keyword is held to the
		// five-second limit. An empty input reaches getGuildList as the empty string and loads the
		// recommended list.
		if((lastSearch != _keywordInput.value) || ((Time.time - lastRefresh).CompareTo(5) > 0)){
			lastRefresh = Time.time;
			lastSearch = _keywordInput.value;
			getGuildList (lastSearch);
		}
	}

	protected void getGuildList(string keyword = null){
		Utility.showLoadingIndicator (false, 0.5f);
		APIRequest apiRequest;

		// A null or empty keyword sends no guild_name parameter, so the unfiltered list comes
		// back.
		if(keyword != null && keyword.Length > 0){
			Hashtable param = new Hashtable();
			param.Add ("guild_name", keyword);
			apiRequest = new APIRequest (APIPath.FindGuilds, NetworkHandler.HTTP_METHOD_GET, param);
		} else {
		  	apiRequest = new APIRequest (APIPath.FindGuilds, NetworkHandler.HTTP_METHOD_GET);
		}
		APIRequester.Instance.SendAPIRequestWithResponse (apiRequest, delegate(JSONNode responseJSONNode) {
			Utility.hideHalfLoadingIndicator ();
			// Each response replaces the pending applications wholesale, even when it carries no
			// guild_list.
			GuildDataManager.Manager.ClearPendingList();
			if(responseJSONNode["pending_guild_ids"] != null){
				foreach(JSONNode jsonNode in responseJSONNode["pending_guild_ids"].AsArray){
					GuildDataManager.Manager.AddPendingGuild(jsonNode["guild_id"].Value);
				}	
			}
			// Without guild_list, the grid, the title and the empty-list label are left as they
			// were.
			if(responseJSONNode["guild_list"] != null){
				// Clear guild grid
				for(var i = 0; i < _guildListGrid.gameObject.transform.childCount; i++){
					Destroy ((_guildListGrid.gameObject.transform.GetChild(i)).gameObject);
				}
				_guildListGrid.enabled = true;
				_guildListGrid.Reposition ();
				_guildList.Clear ();
				GuildDataManager.Manager.ClearGuildData();

				// Add prefab
				if (_guildCellPerfab != null) {
					int selectedNo = 0;
					foreach (JSONNode guildDataNode in responseJSONNode["guild_list"].AsArray) {
						GuildCell guild = (Instantiate (_guildCellPerfab) as GameObject).GetComponent<GuildCell> ();
						// The manager stores the node, and its return value feeds the cell.
						guild.ImportGuildData (GuildDataManager.Manager.ImportGuildData(guildDataNode));
						guild.transform.parent = _guildListGrid.transform;
						guild.transform.localScale = _guildListGrid.transform.localScale;
						guild.transform.localPosition = Vector3.zero;
						_guildList.Add (guild);
						selectedNo++;
					}

					// Added after the cells so that it sits last in the grid once repositioned.
					Utility.InsertGridBottomInsetObject (_guildListGrid);

					_guildListGrid.enabled = true;
					_guildListGrid.Reposition ();
					// Scrolls the grid's parent panel back to its starting offset.
					SpringPanel.Begin ((_guildListGrid.transform.parent).gameObject, new Vector3 (0, -13, 0), 10f);
				}

				if(keyword != null && keyword.Length > 0){
					_titleLabel.text = Localization.Get ("searchGuildResult");
				} else {
					_titleLabel.text = Localization.Get ("recommendedGuild");
				}
				NoSearchResult();
			}
		}, delegate(WWW www, APIError apiError) {
			Utility.hideHalfLoadingIndicator ();
			// On failure the existing list stays, and the label follows its current count.
			NoSearchResult();
		});
	}

	private void NoSearchResult(){
		if (_guildList == null)
			return;
		// A count of 0 shows and styles the label each time, so a later empty result reapplies the
		// same look.
		if(_guildList.Count == 0){
			if(lb_noguild == null)
				lb_noguild = NGUITools.AddWidget<UILabel>(base.gameObject);
			lb_noguild.gameObject.SetActive(true);
			lb_noguild.transform.localPosition = new Vector3(0f, -180f, 0f);
			lb_noguild.applyGradient = false;
			lb_noguild.effectStyle =  UILabel.Effect.Outline;
			lb_noguild.width = 450;
			lb_noguild.height = 80;
			lb_noguild.trueTypeFont = AssetsManager.GetFontFromCache("MElleHK-Medium");
			lb_noguild.fontSize = 30;
			lb_noguild.text = Localization.Get("no_guild");
			lb_noguild.alpha = 0.8f;
		} else {
			if (_guildList.Count != 0 && lb_noguild != null) {
				lb_noguild.gameObject.SetActive(false);
			}
		}
	}
}
