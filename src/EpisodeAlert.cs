/*
 * Builds modal NGUI popup dialogs from prefab templates in Resources and parents them all under
 * one shared alert panel, which is created once under the UI root and kept in static fields. The
 * static factories load a template, copy title, message, size and cost data onto the new instance,
 * then leave it inactive. The caller must then call Show or ShowUnlock, which activates the
 * instance, sizes it, sets render depths and runs the opening coroutine. Start copies the stored
 * fields into the labels. Close runs the closing coroutine, which disables the shared panel once
 * no active alert is left. An optional auto-confirm deadline drives a once-per-second countdown
 * that clicks the confirm button when it expires.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EpisodeAlert: MonoBehaviour {
	public enum Layout {
		HORIZONTAL,
		VERTICAL
	}

	public static string ConfirmButtonTemplate = "EpisodeAlert-Button-Confirm"; 
	public static string CancelButtonTemplate = "EpisodeAlert-Button-Cancel"; 
	/// <summary>
	/// Used both as the name of the shared panel GameObject and as the name of uiPanel.
	/// </summary>
	private static string panelName = "EpisodeAlert-Panel";
	/// <summary>
	/// These three statics are shared by every alert; CreatePanel fills them once and later factory
	/// calls reuse them.
	/// </summary>
	public static GameObject uiPanelObj;
	public static UIPanel uiPanel;
	public static UIPanel uiAPIPanel;

	public UISprite titleBadge;
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel headingLabel;
	public List<UILabel> conditionLabels;
	public List<UILabel> conditionProgressLabels;
	public List<UISprite> conditionTicks;
	public List<UISprite> consitionMasks;
	public UILabel costLabel;
	public UIGrid table;
	public UIWidget blackBG;
	public UISprite border;
	public UIButton buttonConfirm;
	public UIButton buttonCancel;
	public UIScrollModule scrollModule;
	[SerializeField] protected UIWidget pageBoard;
	public BoxCollider touchBlocker;

	public Layout layout;
	public Vector2 lastScreenSize;

	public string title;
	public string message;
	public UIPanel panel;
	public int width;
	public int height;
	/// <summary>
	/// Base depth used by Reorder and ShowUnlock when they assign widget depths.
	/// </summary>
	public int startDepth=800;
	public Vector2 padding = new Vector2(0,0);

	public AssetIconModule m_AssetIcon;
	public string consume;
	public int cost;
	public string before;
	public string after;
	public RewardIconController rewardIcon;
	public ImageFromFile itemIcon;

	public BoxCollider panelBox;
	/// <summary>
	/// Set by Show or ShowUnlock and invoked once the opening animation's wait has elapsed.
	/// </summary>
	private EventDelegate.Callback _onPopupFinished;

	/// <summary>
	/// Absolute Time.time deadline for auto-confirm; zero means auto-confirm is off.
	/// </summary>
	private float autoConfirmTime = 0;

	/// <summary>
	/// Adds a 4096x4096 collider when none is assigned, so a blocker always exists before it is
	/// enabled or disabled.
	/// </summary>
	public void TouchBlocker(bool enable){
		if(touchBlocker == null){
			touchBlocker = gameObject.AddComponent<BoxCollider>();
			touchBlocker.size = new Vector3(4096,4096,1);
		}
		if (touchBlocker != null) {
			touchBlocker.enabled = enable;
		}
	}

	/// <summary>
	/// GetComponentsInChildren without includeInactive returns only active alerts, so hidden ones
	/// are not closed here.
	/// </summary>
	public static void CloseAll(bool destroyOnClose = false){
		if(uiPanelObj != null){
			foreach(EpisodeAlert i in uiPanelObj.GetComponentsInChildren<EpisodeAlert>()){
				i.Close (destroyOnClose,false);
			}
		}
	}

	/// <summary>
	/// Returns null when no UIRoot is found. The template argument overrides the default prefab
	/// path. The returned alert is inactive and fully transparent until the caller shows it.
	/// </summary>
	public static EpisodeAlert create(string title, string message="", Layout layout =Layout.HORIZONTAL, int width = 550, int height = 400, string template = null) {
		string template2 = "Prefabs/Pages UI/Epsiode/EpisodeAlert";
		if(layout == Layout.VERTICAL){
			template2 = "Prefabs/Pages UI/Epsiode/EpisodeAlert";
		}

		if(template != null) {
			template2 = template;
		}

		UIRoot uiRoot = GetUIRoot ();
		if (uiRoot != null) {
			if (uiPanel == null) {
				uiPanel = CreatePanel (uiRoot);
			}
			if  (uiPanel != null ) {
				uiPanel.enabled = true;
				uiPanel.name = panelName;
				// The depth and sorting order of 10300 keep the alert panel above ordinary UI but
				// below uiAPIPanel at 11000.
				uiPanel.depth = 10300;
				uiPanel.sortingOrder = 10300;

				// This calls the private static Instantiate below, which loads the prefab by path
				// and wires up the background references, not Unity's Object.Instantiate.
				EpisodeAlert alert = Instantiate (template2, uiPanel);
                alert.transform.Reset();
                alert.GetComponent<UIWidget>().alpha = 0;

				alert.title = title;
				alert.message =message;
				alert.layout = layout;
				alert.panel = uiPanel;
				alert.width = width;
				alert.height = height;

				Utility.UpgradeBundleAtlas(alert.transform, true);
				
				// Falls back to the prefab's own BoxCollider, which is the same collider that
				// Block resizes.
				if(alert.touchBlocker == null)
					alert.touchBlocker = alert.GetComponent<BoxCollider>();

				
				// The title badge is shown only when a non-empty title is given.
				if( alert.titleBadge != null){
					alert.titleBadge.gameObject.SetActive(!string.IsNullOrEmpty(title));
				}

				alert.Hide();
				alert.Block();
				return alert;
			}
		} else {
			Debug.Log("EpisodeAlert Warning! UIRoot script not found");
		}
		return null;
	}

	//Scroll view alert window
	public static EpisodeAlert CreateWithScrollView(string title, string message = "", Layout layout = Layout.HORIZONTAL, int width = 550, int height = 700, string template = null)
	{
		// Follows the same steps as create, with a scroll-view template name as the default and no
		// touchBlocker fallback.
		string sType = "EpisodeAlert-ScrollView-Template";
		if (template != null) {
			sType = template;
		}
        UIRoot uiRoot = GetUIRoot();
		if (uiRoot != null)
		{
			if (uiPanel == null)
			{
				uiPanel = CreatePanel(uiRoot);
			}
			if (uiPanel != null)
			{
				uiPanel.enabled = true;
				uiPanel.name = panelName;
				uiPanel.depth = 10300;
				uiPanel.sortingOrder = 10300;

				EpisodeAlert epAlert = Instantiate(sType, uiPanel);
				epAlert.transform.Reset();
				epAlert.GetComponent<UIWidget>().alpha = 0;

				epAlert.title = title;
				epAlert.message = message;
				epAlert.layout = layout;
				epAlert.panel = uiPanel;
				epAlert.width = width;
				epAlert.height = height;

				Utility.UpgradeBundleAtlas(epAlert.transform, true);

				if (epAlert.titleBadge != null)
				{
					epAlert.titleBadge.gameObject.SetActive(!string.IsNullOrEmpty(title));
				}

				epAlert.Hide();
				epAlert.Block();
				return epAlert;
			}
		}
		else
		{
			Debug.Log("EpisodeAlert Warning! UIRoot script not found");
		}
		return null;
	}

	/// <summary>
	/// For Item assets, returns null without building a dialog when the player owns the item with a
	/// quantity of 0 or less. When the item is found, its icon path replaces the generic asset
	/// icon. Example: an item with quantity 3 and an icon path shows itemIcon and hides
	/// m_AssetIcon. Any other asset type, or an item missing from itemDict, uses m_AssetIcon.
	/// </summary>
	public static EpisodeAlert createConfirm(string title, RewardType assetType, int cost, string message, string assetID){
		string imgPath = string.Empty;
		if(assetType == RewardType.Item){
			var playerInfo = MainGameController.RunningGame.playerInfo;
			if(playerInfo.itemDict.ContainsKey(assetID)){
				var item = playerInfo.itemDict[assetID];
				if(item.ItemQTY <= 0)
					return null;
				else{
					imgPath = item.ItemIconPath;
				}
			}
		}
        
        
		EpisodeAlert alert = create (title, message, Layout.HORIZONTAL,550,338,"EpisodeAlert-Confirm-Template");
		if (alert != null) {
			if(alert.m_AssetIcon != null){
				bool renderCommon = string.IsNullOrEmpty(imgPath);
				alert.m_AssetIcon.gameObject.SetActive(renderCommon);
				if(renderCommon){
					alert.m_AssetIcon.AssetType = assetType;
					alert.m_AssetIcon.AssetID = assetID;
				}
			}
			
			if(!string.IsNullOrEmpty(imgPath)){
				alert.itemIcon.gameObject.SetActive(true);
				alert.itemIcon.filePath = imgPath;
				alert.itemIcon.LoadTex();
			}
			alert.cost = cost;
			// Start does not read consume; only cost is rendered into costLabel there.
			alert.consume = Localization.Get("consume")+": ";
			return alert;
		}
		return null;
	}

	/// <summary>
	/// Prefers the scene controller's root and searches the scene only when that controller is
	/// absent.
	/// </summary>
	public static UIRoot GetUIRoot() {
		if (MainSceneController.Instance != null) {
			return MainSceneController.Instance.uiRoot;
		} else {
			return FindObjectOfType (typeof(UIRoot)) as UIRoot;	
		}
	}
	
	/// <summary>
	/// before is shown as plain text. after is coloured: a value of 5 gives "5" in light green, 0
	/// gives "0" in light red, and -2 is clamped to "0" in light red.
	/// </summary>
	public static EpisodeAlert createUnlock(string title, RewardData costData, string message, int before, int after) {
		EpisodeAlert alert = create (title, message, Layout.HORIZONTAL, 562, 426, "EpisodeAlert-Unlock-Template");
		if (alert != null) {
			if( alert.rewardIcon != null ){
				alert.rewardIcon.SetupRewardData(costData);
				alert.rewardIcon.setDepth(240);
			}
			alert.before =  before + "";
			alert.after = Converter.ColorString(after<0?"0":after.ToString(), after>0?EColor.LIGHT_GREEN:EColor.LIGHT_RED);
			return alert;
		}
		return null;
	}

	/// <summary>
	/// Logs and returns null when the Resources path does not load as a GameObject.
	/// </summary>
	public T Add<T>(string template) where T:Component{
		GameObject go = Resources.Load (template) as GameObject;
		if (go == null) {
			Debug.Log ("! NGUI-Alert Warning cannot load: "+template);
		} else {
			return Add<T> (go);
		}
		return default(T);
	}
	
	/// <summary>
	/// Puts the instance into the table grid with a cell width of 230 and raises its render order
	/// by 230. Setting z to -100 places it in front of the dialog body. The component is looked up
	/// only on the instance root.
	/// </summary>
	public T Add<T>(GameObject go) where T:Component{
		GameObject instance = NGUITools.AddChild (table.gameObject, go);
		table.cellWidth = 230;

		UIWidget widget = instance.GetComponent<UIWidget>();
			if(widget != null) {
				Utility.AddRenderOrder(widget.gameObject, 230, true);
				widget.transform.localPosition = new Vector3(widget.transform.localPosition.x, widget.transform.localPosition.y, -100);
			}
		return instance.GetComponent<T>();
	}

	/// <summary>
	/// Activates the alert while it is still transparent.
	/// </summary>
	public void Preload(){
		GetComponent<UIWidget> ().alpha = 0;
		NGUITools.SetActive (gameObject, true);
	}

	/// <summary>
	/// Grows the alert's own collider to cover the screen, so touches behind the dialog are caught.
	/// </summary>
	public void Block(){
		GetComponent<BoxCollider> ().size = new Vector3 (4096, 4096, -1);
	}
	
	public void Hide(){
		NGUITools.SetActive (gameObject, false);
	}

	/// <summary>
	/// Takes the first UISprite under the panel as the dimmed background and expects that sprite to
	/// have a BoxCollider, which is then stored as panelBox for opening and closing.
	/// </summary>
	private static EpisodeAlert Instantiate(string alertTemplate, UIPanel panel) {
		GameObject template = Resources.Load (alertTemplate) as GameObject;
		var bg = panel.GetComponentInChildren<UISprite> ();
		GameObject instance = NGUITools.AddChild (panel.gameObject, template);
		var alert = instance.GetComponent<EpisodeAlert>();
		alert.blackBG = bg;
		alert.panelBox = bg.GetComponent<BoxCollider> ();

		return instance.GetComponent<EpisodeAlert>();
	}

	/// <summary>
	/// Builds the panel object only once. It also adds a separate child panel at depth 11000 so
	/// that content placed there draws above the alerts.
	/// </summary>
	private static UIPanel CreatePanel(UIRoot root) {
		if (uiPanelObj == null) {
			GameObject templatePanel = Resources.Load ("UIAlert-Panel") as GameObject;
			uiPanelObj = NGUITools.AddChild (root.gameObject, templatePanel);
			templatePanel.transform.localPosition = Vector3.zero;
			uiPanelObj.name = panelName;

			uiAPIPanel = new GameObject().AddComponent<UIPanel>();
			uiAPIPanel.transform.parent = uiPanelObj.transform;
			if(uiAPIPanel.transform.parent != null)
			{
				// Copying the parent's layer lets the same UI camera render the new panel.
				uiAPIPanel.gameObject.layer = uiAPIPanel.transform.parent.gameObject.layer;
			}
			uiAPIPanel.transform.localPosition = Vector3.zero;
			uiAPIPanel.transform.localScale = Vector3.one;
			uiAPIPanel.sortingOrder = uiAPIPanel.depth = 11000;
		}
		return uiPanelObj.GetComponent<UIPanel>();
	}

	/// <summary>
	/// Only the condition labels are re-aligned.
	/// </summary>
	public void SetLabelAlignment(NGUIText.Alignment alignment){
		foreach(UILabel i in conditionLabels){
			i.alignment = alignment;
		}
	}

	public void SetAnchors() {
        GetComponent<UIWidget>().SetAnchor(panel.gameObject);
	}
	
	/// <summary>
	/// Vertical layout stretches each grid child to the container width, inset by padding.x on both
	/// sides; for example, padding.x of 20 gives left +20 and right -20. The anchors are
	/// recalculated only when the container size differs from lastScreenSize.
	/// </summary>
	public virtual void Resize() {
		GetComponent<UIWidget> ().width = width;
		GetComponent<UIWidget> ().height = height;
		int paddingX = (int) padding.x;
		UIWidget container = NGUITools.FindInParents<UIWidget> (table.gameObject);
		
		if (table.GetChildList().Count > 0) {
			Vector2 size = new Vector2 (container.width, container.height);
			if (size != lastScreenSize) {
				lastScreenSize = size;
				if (layout == Layout.HORIZONTAL) {
					table.GetChildList ().ForEach ((child) => {
					});
				} else {
					table.GetChildList ().ForEach ((child) => {
						UIWidget widget = child.GetComponent<UIWidget> ();
						widget.leftAnchor.target = container.transform;
						widget.leftAnchor.absolute = (int)paddingX;
						widget.rightAnchor.target = container.transform;
						widget.rightAnchor.absolute = -(int)paddingX;
					});
				}
			}
		}
	}

	/// <summary>
	/// Start runs after the factory has set the fields, so the labels receive the final title,
	/// message and cost. A cost of 0 shows the localized free text. Any other cost turns light red
	/// when the player lacks enough of the asset. Without an asset icon, the player is treated as
	/// having enough.
	/// </summary>
	public void Start () {
		resetStandardFonts ();
		if(titleLabel != null){
			titleLabel.text = title;
		}
		if (messageLabel != null) {
			messageLabel.text = message;
		}
		if(costLabel != null){
			bool enoughAsset = true;
			if(m_AssetIcon != null){
				enoughAsset = MainGameController.RunningGame.playerInfo.HasEnoughAsset(m_AssetIcon.AssetType, m_AssetIcon.AssetID, cost);
			}
			if(cost ==0){
				costLabel.text = Converter.ColorString(Localization.Get("freeDraw"), EColor.REGULAR_TEXT);
			}else{
				costLabel.text = Converter.ColorString(cost.ToString(), enoughAsset?EColor.REGULAR_TEXT:EColor.LIGHT_RED);
			}
		}
	}
	
	protected virtual void resetStandardFonts(){
		var textObjs = GetComponentsInChildren<UILabel>(true);
	}

	public void Close(bool destroyOnClose = false, bool manulClose = false){
		// Unity's bool conversion is false for a destroyed object, so no coroutine is started on
		// it.
		if (this) {
			StartCoroutine (closePopup (destroyOnClose,manulClose));
		}
	}
	
	/// <summary>
	/// The shift is startDepth minus the widget's current depth; a startDepth of 800 and a depth of
	/// 10 raise the render order by 790.
	/// </summary>
	public virtual void Reorder () {
		Utility.AddRenderOrder (this.gameObject, startDepth - this.GetComponent<UIWidget> ().depth, true);
	}
	
	public void Show(Vector2 position = new Vector2 (), EventDelegate.Callback onPopupFinished = null) {
        transform.localPosition = Vector3.zero;
        // StartCoroutine needs an active GameObject, so activation must come before openPopup
        // starts.
        NGUITools.SetActive(gameObject, true);

		Resize ();
		Reorder ();
		_onPopupFinished = onPopupFinished;
		StartCoroutine (openPopup ());
	}

	public void ShowUnlock(Vector2 position = new Vector2 (), EventDelegate.Callback onPopupFinished = null) {
        transform.position = Vector3.zero;
        NGUITools.SetActive(gameObject, true);

		Resize ();
		
		// The depth grows by 50 for each active alert, including this one. For example, with two
		// active alerts the body gets 900, and each button's widgets get 901, 902 and so on, with
		// the count restarting for every button.
		int deepth = startDepth + panel.GetComponentsInChildren<EpisodeAlert> ().Length * 50;
		GetComponent<UISprite>().depth = deepth;
		UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton> (true);
		for (int i=0, imax = buttons.Length; i<imax; ++ i)
		{
			UIWidget[] wts = buttons[i].gameObject.GetComponentsInChildren<UIWidget> (true);
			for (int j=0, jmax = wts.Length; j<jmax; ++ j) wts[j].depth = deepth + j + 1;
		}

		_onPopupFinished = onPopupFinished;
		StartCoroutine (openPopup ());
	}

	/// <summary>
	/// Enables the shared panel and the background collider, then scales pageBoard from 0.01 to 1
	/// over 0.18 seconds. After the same 0.18 seconds it starts the countdown if a deadline is set
	/// and fires the callback.
	/// </summary>
	public virtual IEnumerator openPopup(){
		panel.enabled = true;
		panelBox.enabled = true;
		SoundManger.PlaySound(SoundManger.SoundEffectType.popup_show_normal);
		if(pageBoard != null){
			pageBoard.transform.localScale = new Vector3 (.01f, .01f, 1);
			CommonMethod.scaleTo(pageBoard.gameObject, Vector3.one, 0.18f, 0, UITweener.Style.Once, UITweener.Method.EaseIn);
		}

		yield return new WaitForSeconds (0.18f);
		
		if(autoConfirmTime>0){
			StartCoroutine(ConfirmCountDown());
		}
		if(_onPopupFinished != null)
			_onPopupFinished();
		}

	/// <summary>
	/// Deactivates the alert after 0.05 seconds, partway through the 0.08-second shrink. When no
	/// active alert remains under the panel afterwards, the panel and the background collider are
	/// disabled.
	/// </summary>
	protected virtual IEnumerator closePopup(bool destroyOnClose = false, bool manulClose = false){
		SoundManger.PlaySound(SoundManger.SoundEffectType.popup_close);
		if (pageBoard != null) {
			CommonMethod.scaleTo (pageBoard.gameObject, new Vector3 (0.01f, 0.01f, 1), 0.08f, 0, UITweener.Style.Once, UITweener.Method.EaseIn);
		}
		yield return new WaitForSeconds (0.05f);
		NGUITools.SetActive (this.gameObject, false);

		if (panel.GetComponentsInChildren<EpisodeAlert> ().Length == 0) {
			panel.enabled = false;
			panelBox.enabled = false;
		}
		if (destroyOnClose) {
			GameObject.Destroy (this.gameObject);
		} 
	}

	/// <summary>
	/// Stores now plus the given number of seconds; the countdown only starts if this is called
	/// before openPopup finishes waiting.
	/// </summary>
	public void AddAutoConfirm(int time){
		autoConfirmTime = Time.time + time;
	}

	/// <summary>
	/// Each pass appends the remaining whole seconds, rounded up, to the message. Example: with 4.3
	/// seconds left it shows 5, then waits one second and calls itself again. Once Time.time
	/// reaches the deadline, it clicks confirm and clears the deadline.
	/// </summary>
	IEnumerator ConfirmCountDown(){
		if(autoConfirmTime>0){
			messageLabel.text = message + "\n" + Localization.Format("alertAutoConfirmMessage",Mathf.CeilToInt(autoConfirmTime-Time.time));
			if(Time.time>=autoConfirmTime){
				buttonConfirm.ClickIt();
				autoConfirmTime = 0;
			}else{
				yield return new WaitForSeconds(1);
				yield return StartCoroutine(ConfirmCountDown());
			}
		}else
			yield return null;
	}

}
