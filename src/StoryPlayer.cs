/*
 * Plays a JSON list of story messages as a staged scene. Show reads the messages, applies the
 * camera layout and starts Play, which fades the panel in and then runs one per-message coroutine
 * at a time. Each message can change the music and background (holding while a movie background
 * plays), show the speaker name, text and voice, and place or swap a portrait on the left, middle
 * or right stand using in/out effect ids. The stepNext flag is the only link between taps and the
 * running coroutine. StoryEnd runs once per Show: it fires the callback and starts Recycle, which
 * fades out, destroys the actors and stage children, and deactivates the object.
 */
#region using 和 using static

using System;
using System.Collections;
using System.Collections.Generic;
using system = System;

using UnityEngine;

using Beebyte.Obfuscator;

using SimpleJSON;

using LP;

#endregion

public class StoryPlayer : MonoBehaviour
{
	#region 巢狀類別、結構或列舉 (nested class, structure, enum)

	public enum Stand
	{
		LEFT, MIDDLE, RIGHT
	}

	#endregion

	#region 欄位、屬性 (Fileds 和 Propertys)

	/// <summary>
	/// Cached so NameToStand does not call typeof on every IsDefined and Parse call.
	/// </summary>
	private static Type standType = typeof(Stand);

	/// <summary>
	/// Set true when playback starts in Show and false only after Recycle's fade reaches zero, so
	/// it stays true during the closing fade.
	/// </summary>
	public static bool isShow = false;

	/// <summary>
	/// Fixed LEFT, MIDDLE, RIGHT order used whenever every occupied stand is visited.
	/// </summary>
	private readonly Stand[] allStand = new Stand[] { Stand.LEFT, Stand.MIDDLE, Stand.RIGHT };

	/// <summary>劇情文字</summary>
	private JSONArray json;

	/// <summary>劇情結束後要作的事情</summary>
	private System.Action after;

	/// <summary>劇情丟到的 coroutine</summary>
	private Coroutine co;

	/// <summary>單幕劇情結束</summary>
	private bool stepNext;

	/// <summary>
	/// Its alpha is the fade level that Alpha reads and writes.
	/// </summary>
	public UIPanel panel;

	/// <summary>目前有沒有劇情顯示</summary>
	public bool hasStory = false;

	/// <summary>
	/// Stored by Show; when true, Alpha leaves the NavBar black mask alone and the bottom black
	/// strip stays hidden.
	/// </summary>
	private bool inBattle;

	/// <summary>
	/// Guards StoryEnd so the callback and Recycle run at most once per Show, even if Skip is
	/// tapped after the last message.
	/// </summary>
	private bool storyEnd;

	private bool hasChangeMusic;

	#region UI

	/// <summary>劇情黑幕</summary>
	public GameObject goMask;

	/// <summary>劇情 UI</summary>
	public GameObject goUI;

	/// <summary>隊伍舞台</summary>
	public GameObject goStage;

	/// <summary>舞台遮幕</summary>
	public GameObject goCurtain;

	/// <summary>底下黑色區塊</summary>
	public UIWidget black;

	[Header("- 舞台 -")]
	/// <summary>舞台燈幕擺設</summary>
	public StoryStage stage;

	public Camera camPlayer;

	/// <summary>舞台攝影機</summary>
	public Camera camStage;

	/// <summary>舞台幕</summary>
	public Camera camCurtain;

	/// <summary>
	/// The actor holding each stand, or null; a MIDDLE placement clears left and right.
	/// </summary>
	protected StoryActor left;

	protected StoryActor middle;

	protected StoryActor right;

	#region 舞台角色
	/// <summary>
	/// Its movie, while set and not ended, keeps Skip hidden and makes StoryNext ignore taps.
	/// </summary>
	[Header("- UI -")]
	/// <summary>劇情背景</summary>
	public StoryBackground storyBG;

	/// <summary>對話框</summary>
	public StoryMsgBox msgBox;

	/// <summary>對白資訊</summary>
	public StoryMessage message;

	/// <summary>劇情對話捲軸</summary>
	public UIButton BtnAuto, BtnLog;

	/// <summary>跳過按鍵</summary>
	public UIButton BtnSkip;

	/// <summary>準備戰鬥，舞台規模要擴大時用的遮頭用黑色 Cover</summary>
	public UIWidget cover;

	/// <summary>
	/// Reset to transparent on every Show.
	/// </summary>
	public UISprite white;

	#endregion
	#endregion
	#region 劇情用的清單

	/// <summary>關閉時要結果的物件</summary>
	public List<GameObject> disableList = new List<GameObject>();

	/// <summary>演員檔案館</summary>
	public Dictionary<string, StoryActor> actors = new Dictionary<string, StoryActor>();

	#endregion
	[Header("- Prefabs -")]
	public GameObject prefabActor;

	public List<GameObject> prefabInEffects;

	public List<GameObject> prefabOutEffects;

	/// <summary>
	/// Indexed by effect id in GetEffect and handed to every Ride call.
	/// </summary>
	public List<GameObject> prefabEffects;

	#endregion

	#region 方法 (Methods)

	/// <summary>
	/// Case-insensitive, so "left" and "Left" both give LEFT and "center" gives MIDDLE; any other
	/// name falls back to LEFT.
	/// </summary>
	public static StoryPlayer.Stand NameToStand(string stand)
	{
		stand = stand.ToUpper();
		if (system.Enum.IsDefined(standType, stand)) {
			return (StoryPlayer.Stand)system.Enum.Parse(standType, stand);
		} else if (stand.Equals("CENTER")) {
			return StoryPlayer.Stand.MIDDLE;
		}
		return StoryPlayer.Stand.LEFT;
	}

	/// <summary>
	/// Portraits are parented to the floor anchor; false picks the matching ceiling anchor instead.
	/// </summary>
	public Transform GetStand(StoryPlayer.Stand stand, bool onFloor = true)
	{
		switch (stand) {
			case StoryPlayer.Stand.LEFT:   return onFloor ? stage.floorLeft     : stage.ceilingLeft;
			case StoryPlayer.Stand.MIDDLE: return onFloor ? stage.floorMiddle   : stage.ceilingMiddle;
			case StoryPlayer.Stand.RIGHT:  return onFloor ? stage.floorRight    : stage.ceilingRight;
			default: return null;
		}
	}

	public StoryActor GetActorOnStage(StoryPlayer.Stand stand)
	{
		switch (stand) {
			case StoryPlayer.Stand.LEFT:   return left;
			case StoryPlayer.Stand.MIDDLE: return middle;
			case StoryPlayer.Stand.RIGHT:  return right;
			default: return null;
		}
	}

	public void SetActorOnStage(StoryPlayer.Stand stand, StoryActor actor)
	{
		switch (stand) {
			case StoryPlayer.Stand.LEFT:   left = actor;   break;
			case StoryPlayer.Stand.MIDDLE: middle = actor; break;
			case StoryPlayer.Stand.RIGHT:  right = actor;  break;
		}
	}

	public GameObject GetEffect(int id)
	{
		// Ids at or past the end give null, e.g. id 5 with five prefabs.
		if (id < prefabEffects.Count) {
			return prefabEffects[id];
		}
		return null;
	}

	#endregion

	#region 屬性 (Properties)

	/// <summary>
	/// Fade level for the whole story panel, animated by Play and Recycle.
	/// </summary>
	private float Alpha {
		get { return panel.alpha; }
		set
		{
			panel.alpha = value;

			foreach (UITexture tex in panel.GetComponentsInChildren<UITexture>()) {
				// Textures are only ever lowered: one at 0.3 stays at 0.3 when value is 1, so
				// textures that are already dim keep their own alpha.
				tex.alpha = Mathf.Min(tex.alpha, value);
			}

			if (!inBattle && NavBar.Instance != null) {
				// Outside battle the shared mask follows at 65%, e.g. Alpha 0.5 gives 0.325.
				NavBar.Instance.blackMask.alpha = value * 0.65f;
			}
		}
	}

	#endregion

	#region 衍生方法

	/// <summary>
	/// Show overwrites the callback only when its own fn is non-null, so a callback set here
	/// survives a Show called without one.
	/// </summary>
	public void SetAfter(System.Action fn)
	{
		after = fn;
	}

	public void Show(JSONNode story, bool inBattle = false, System.Action fn = null)
	{
		json = null;

		if (fn != null) after = fn;

		if (story["messages"] != null) {
			// messages may be a JSON array or a string holding JSON; when it is not an array, the
			// string value is parsed.
			json = story["messages"].AsArray ?? JSON.Parse(story["messages"].Value).AsArray;
		}

		// With no messages the object is hidden and StoryEnd runs at once, so the callback still
		// fires.
		hasStory = json != null && json.Count > 0;
		gameObject.SetActive(hasStory);

		this.inBattle = inBattle;
		storyEnd = false;
		hasChangeMusic = false;
		white.alpha = 0;

		if (!hasStory) {
			StoryEnd();
			return;
		}

		// The battle layout is applied on every Show, whatever inBattle is; ConfigForMenu sets the
		// other layout.
		ConfigForBattle();

		if (black != null) black.gameObject.SetActive(!inBattle);

		// Stops any previous playback so two Play coroutines never share stepNext.
		if (co != null) StopCoroutine(co);
		isShow = true;

		if (MainSceneController.Instance != null) {
			// Back stays blocked until StoryEnd releases it.
			MainSceneController.Instance.blockBackButton = true;
		}

		co = StartCoroutine(Play(json));
	}

	public void ConfigForBattle()
	{

		// Screens wider than 640:1136 take the first branch, e.g. 768x1024 (0.75).
		if (((float) Screen.width / Screen.height).CompareTo(640f / 1136) > 0) {
			camStage.orthographicSize = 536f / 1136f;
			camStage.rect = new Rect(0, 600f / 1136f, 1f, 1f);
			camStage.transform.localPosition = new Vector3(0, 300, 0);
		} else {
			// Half the extra height beyond 1136 units, as a viewport fraction, when the width is
			// scaled to 640; for 1080x2340: (1386.7 - 1136) / 2340 * 0.5 ≈ 0.054, so the rect
			// starts near 0.474 instead of 0.528.
			float height = ((640f / Screen.width) * Screen.height - 1136) / Screen.height * 0.5f;
			camStage.orthographicSize = 536f / 1136f;
			camStage.rect = new Rect(0, 600f / 1136f - height, 1f, 536f / 1136f);
			camStage.transform.localPosition = new Vector3(0, 300, 0);
		}

		// The curtain camera copies the stage camera so the curtain covers exactly the stage view.
		camCurtain.orthographicSize = camStage.orthographicSize;
		camCurtain.rect = camStage.rect;
		camCurtain.transform.localPosition = camStage.transform.localPosition;

		stage.panel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
		stage.panel.clipOffset = new Vector2(0, -300);
		stage.panel.baseClipRegion = new Vector4(0, 600, 640, 536);
		stage.bg.transform.localPosition = new Vector3(0, -70, 0);

		msgBox.dialog.bottomAnchor.Set(0.5f, 436);
		msgBox.dialog.topAnchor.Set(0.5f, 438);
		msgBox.dialog.UpdateAnchors();

		// The cover is hidden in this layout and shown in the menu layout.
		cover.gameObject.SetActive(false);
	}

	public void ConfigForMenu()
	{
		camStage.orthographicSize = 628f / 1136f;
		camStage.rect = new Rect(0, 508f / 1136f, 1f, 628f / 1136f);
		camStage.transform.localPosition = new Vector3(0, 254, 0);

		camCurtain.orthographicSize = camStage.orthographicSize;
		camCurtain.rect = camStage.rect;
		camCurtain.transform.localPosition = camStage.transform.localPosition;

		stage.panel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
		stage.panel.clipOffset = new Vector2(0, -254);
		stage.panel.baseClipRegion = new Vector4(0, 508, 640, 628);
		stage.bg.transform.localPosition = new Vector3(0, -70, 0);

		msgBox.dialog.bottomAnchor.Set(0.5f, 326);
		msgBox.dialog.topAnchor.Set(0.5f, 328);
		msgBox.dialog.UpdateAnchors();

		cover.gameObject.SetActive(true);
	}

	private IEnumerator Play(JSONArray story)
	{
		var eof = new WaitForEndOfFrame();
		Alpha = 0;
		// Layers are set before the fade so each camera renders only its own part.
		NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("Story Player"));
		NGUITools.SetLayer(goMask, LayerMask.NameToLayer("Black Mask"));
		NGUITools.SetLayer(goUI, LayerMask.NameToLayer("Story Player"));
		NGUITools.SetLayer(goStage, LayerMask.NameToLayer("Story Stage"));
		NGUITools.SetLayer(goCurtain, LayerMask.NameToLayer("Story Curtain"));

		// Half a second of delay, then a 0.5s fade in which InverseLerp maps elapsed time to 0..1.
		yield return new WaitForSeconds(0.5f);

		float s = Time.time;
		float e = s + 0.5f;

		while (Time.time.CompareTo(e) < 0) {
			Alpha = Mathf.InverseLerp(s, e, Time.time);
			yield return eof;
		}

		// The last frame of the loop can stop short of 1, so the value is set exactly.
		Alpha = 1f;

		// Each message runs to completion, including its wait for a tap, before the next one
		// starts.
		foreach (JSONNode json in story) {
			yield return StartCoroutine(Play(json));
		}

		yield return null;
		// Cleared first, so StoryEnd does not stop the coroutine that is calling it.
		co = null;
		StoryEnd();
	}

	/// <summary>
	/// Plays one message: background and music, text and voice, portrait placement, then the wait
	/// for a tap.
	/// </summary>
	private IEnumerator Play(JSONNode story)
	{
		StoryPlayer.Stand stand = NameToStand(story["story_character_position"]);
		JSONNode node = story["character"];
		bool hasActor = (node != null && node.Count > 0);
		string id = string.Empty, name = string.Empty;
		StoryActor actor = null, temp = null;
		bool sameActor = false;

		stepNext = false;
		List<int> effectsIn = new List<int>();
		List<int> effectsOut = new List<int>();
		List<int> effects = new List<int>();

		// Effect id lists: in and out override the actor's entry and exit effects, and effect is
		// applied to the background, the dialog and the actor.
		if (story["in"] != null && story["in"].Count > 0) {
			effectsIn.AddRange(story["in"].AsArray.AsInt());
		}

		if (story["out"] != null && story["out"].Count > 0) {
			effectsOut.AddRange(story["out"].AsArray.AsInt());
		}

		if (story["effect"] != null && story["effect"].Count > 0) {
			effects.AddUnqiue(story["effect"].AsArray.AsInt());
		}

		if (story["bg_music"] != null) {
			string music = story["bg_music"].Value;

			if (!string.IsNullOrEmpty(music)) {
				SoundManger.PlayBackgroundMusic(music);
				hasChangeMusic = true;
			}
		}

		if (story["bg_img"] != null) {
			string bg = story["bg_img"].Value;

			if (!string.IsNullOrEmpty(bg)) {
				// Checked before ChangeBG starts, so the movie branch below is chosen from the
				// requested name.
				bool hasMovieBG = storyBG.hasMovieBG(bg);

				storyBG.StartCoroutine(storyBG.ChangeBG(bg, effects));

				// A movie background clears the text, sends every actor off, hides Skip, forgets
				// the stands after 0.7s and then holds until the movie ends.
				if (hasMovieBG) {
					message.LeaveEffect();
					message.Show(string.Empty, string.Empty);

					foreach (Stand logo in allStand) {
						temp = GetActorOnStage(logo);
						if (temp != null) temp.StartCoroutine(temp.Leave());
					}

					BtnSkip.gameObject.SetActive(false);
					yield return new WaitForSeconds(0.7f);

					stepNext = false;
					left = null;
					right = null;
					middle = null;
					while (storyBG.movie != null && !storyBG.movie.isEnd) yield return null;
				}
			}
		}

		// Skip comes back only once no movie is playing.
		BtnSkip.gameObject.SetActive(storyBG.movie == null || storyBG.movie.isEnd);

		if (storyBG != null && storyBG.gameObject.activeInHierarchy) {
			StartCoroutine(storyBG.Ride(prefabEffects, effects));
		}
		
		string msg = MessageReplace(story["message"].Value);

		message.LeaveEffect();
		name = node["name"] != null ? MessageReplace(node["name"].Value) : string.Empty;
		message.Show(name, msg);

		if (msgBox != null && msgBox.gameObject.activeInHierarchy) {
			StartCoroutine(msgBox.Ride(prefabEffects, effects));
		}

		if (message != null && message.gameObject.activeInHierarchy) {
			StartCoroutine(message.Ride(prefabEffects, effects));
		}

		// With no carrier on the message, a default ride effect is started so the text still
		// animates.
		if (message.carrier == null) {
			StoryTween tween = message.RideEffect(36);
			tween.SetMessage(message);
			tween.PlayForward();
		}

		if (SoundManger.Instance.voiceSource != null) {
			// A line's voice is always stopped on the next message; the literal "null" means no
			// voice.
			SoundManger.Instance.StopVoice();

			if (story["message_audio"] != null) {
				string voice = story["message_audio"].Value;

				if (voice != "null") {
					SoundManger.Instance.PlayVoice(voice, false);
				}
			}
		}

		#region 設定場上演員

		if (hasActor) {
			id = node["frontend_name"].Value;
			// A character node needs a non-empty frontend_name before any portrait is placed.
			hasActor &= (string.IsNullOrEmpty(id) == false);
		}

		if (hasActor) {
			temp = GetActorOnStage(stand);

			// A different actor on the target stand is sent off, or hidden at once when stepNext
			// is set.
			if (temp != null && !temp.id.Equals(id)) {
				if (stepNext) temp.gameObject.SetActive(false);
				if (temp.gameObject.activeInHierarchy) temp.StartCoroutine(temp.Leave());
				SetActorOnStage(stand, null);
			}

			if (stand == Stand.MIDDLE) {
				// A middle entrance sets the side actors' exits to the same ids used below as the
				// LEFT (1) and RIGHT (6) defaults.
				if (left != null) {
					left.outEffect.Clear();
					left.outEffect.Add(1);
				}

				if (right != null) {
					right.outEffect.Clear();
					right.outEffect.Add(6);
				}
			}

			// Portraits are reused by frontend_name through the actors cache.
			if (actors.ContainsKey(id)) {
				actor = actors[id];
			}

			bool hasNewActor = false;

			if (actor == null) {
				GameObject obj = null;

				obj = GameObject.Instantiate<GameObject>(prefabActor);
				// Placed far off-screen until it is parented to a stand below.
				obj.transform.localPosition = new Vector3(0, 50000, 0);
				actor = obj.GetComponent<StoryActor>();
				actor.id = id;
				
				if (actor.stand != StoryPlayer.Stand.MIDDLE) actors[id] = actor;
				hasNewActor = true;
			}

			actor.gameObject.SetActive(true);
			actor.name = MessageReplace(node["name"].Value);
			actor.stand = stand;

			if (actor.stand == Stand.MIDDLE && effectsIn.Contains(14)) {
				actor.body.alpha = 0;
			}

			actor.Makeup(node["frontend_name"].Value);
			// The speaker is drawn above everyone else: depths 3/4 here, while the loop below
			// gives stand holders 1/2.
			actor.body.depth = 3;
			actor.white.depth = 4;

			// True when the same id stays on the target stand, which skips the entry animation
			// below.
			sameActor = temp != null && actor != null && temp.id == actor.id;

			foreach (Stand logo in allStand) {
				temp = GetActorOnStage(logo);

				if (temp != null) {
					if (temp.gameObject.activeInHierarchy) {
						// The first argument marks the target stand; the second is true only for a
						// middle entrance, except for the middle stand when its actor stays; the
						// delay is 0.2s unless stepNext is set.
						temp.StartCoroutine(temp.NextStep(stand == logo, (!sameActor || logo != Stand.MIDDLE) && (stand == Stand.MIDDLE), stepNext ? 0f : 0.2f));
					}

					temp.body.depth = 1;
					temp.white.depth = 2;
				}
			}

			// 沒同樣的演員也沒有 new actor 時
			if (!sameActor && !hasNewActor) {
				actor.LeaveEffect();
				if (actor.gameObject.activeInHierarchy) actor.StartCoroutine(actor.NextStep(true, false, 0f));
				actor.inEffect.Clear();
				actor.outEffect.Clear();
			}

			#region 舞台行為處理

			// The portrait is parented to its floor anchor and its local transform is reset, so it
			// takes the stand's position.
			actor.transform.SetParent(GetStand(stand));
			actor.transform.Reset();
			actor.carrier = null;

			if (effectsIn.Count > 0) {
				actor.inEffect.Clear();
				actor.inEffect.AddRange(effectsIn);
			}

			if (effectsOut.Count > 0) {
				actor.outEffect.Clear();
				actor.outEffect.AddRange(effectsOut);
			}

			// Without given effects, the defaults depend on the stand: 1 for LEFT, 14 for MIDDLE,
			// 6 for RIGHT.
			if (actor.inEffect.Count <= 0) {
				switch (stand) {
					case Stand.LEFT:    actor.inEffect.Add(1); break;
					case Stand.MIDDLE:  actor.inEffect.Add(14); break;
					case Stand.RIGHT:   actor.inEffect.Add(6); break;
				}
			}

			if (actor.outEffect.Count <= 0) {
				switch (stand) {
					case Stand.LEFT:    actor.outEffect.Add(1); break;
					case Stand.MIDDLE:  actor.outEffect.Add(14); break;
					case Stand.RIGHT:   actor.outEffect.Add(6); break;
				}
			}

			// Every rail car except the target stand's gets true.
			stage.railcarL.Drive(stand != Stand.LEFT);
			stage.railcarM.Drive(stand != Stand.MIDDLE);
			stage.railcarR.Drive(stand != Stand.RIGHT);

			if (stepNext) {
				stage.railcarL.Finish();
				stage.railcarM.Finish();
				stage.railcarR.Finish();
			}
			#endregion

			// The middle actor takes the whole stage: left and right are forgotten after their
			// NextStep calls above.
			if (stand == Stand.MIDDLE) {
				left = null;
				right = null;
			}

			if (!sameActor) {
				actor.inEffect.Sort();
				// The entry side comes from the smallest in-effect id: 1-3 enter from LEFT, 4-6
				// from the target stand, others from actor.stand; e.g. [6, 2] sorts to [2, 6] and
				// gives LEFT.
				int start = actor.inEffect.First(0);

				if (start == 1 || start == 2 || start == 3) {
					actor.entrySide = Stand.LEFT;
				} else if (start == 4 || start == 5 || start == 6) {
					actor.entrySide = stand;
				} else {
					actor.entrySide = actor.stand;
				}

				// Right-hand portraits are mirrored to face the centre.
				if (actor.stand == Stand.RIGHT) {
					actor.body.flip = UIBasicSprite.Flip.Horizontally;
				} else {
					actor.body.flip = UIBasicSprite.Flip.Nothing;
				}

				actor.widget.alpha -= 0.001f;
				actor.StartCoroutine(actor.Entry(stepNext));
			}

			if (actor != null && actor.gameObject.activeInHierarchy) {
				actor.StartCoroutine(actor.Ride(prefabEffects, effects));
			}

			SetActorOnStage(stand, actor);
		}

		#endregion

		var tm = Time.time;

		// A tap within the first 0.3s cuts this wait short and quick-finishes the tweens; stepNext is cleared afterwards,
		// so that tap never ends the message.
		while (!stepNext && (Time.time - tm).CompareTo(0.3f) < 0) {
			yield return null;
		}

		if (stepNext) {
			List<StoryTween> tweens = new List<StoryTween>();
			tweens.AddRange(msgBox.gameObject.GetComponentsInChildren<StoryTween>());
			tweens.AddRange(stage.gameObject.GetComponentsInChildren<StoryTween>());

			foreach (StoryTween tween in tweens) {
				tween.QuickFinish();

				if (tween is bgTransition) {
					(tween as bgTransition).Step2();
					tween.QuickFinish();
				}
			}
		}

		stepNext = false;

		// After a further 0.15s, any tap made during the delay is discarded, and only a fresh
		// StoryNext ends the message.
		yield return new WaitForSeconds(0.15f);
		stepNext = false;
		while (!stepNext) yield return null;
	}

	public void StoryNext()
	{
		// While a movie is still playing, taps are dropped rather than queued.
		if (storyBG.movie != null) {
			if (storyBG.movie.isEnd) stepNext = true;
		} else {
			stepNext = true;
		}
	}

	/// <summary>
	/// Releases the back button, runs the callback once and clears it, stops sound, then starts
	/// Recycle.
	/// </summary>
	private void StoryEnd()
	{
		if (storyEnd) return;

		storyEnd = true;

		if (MainSceneController.Instance != null) {
			MainSceneController.Instance.blockBackButton = false;
		}

		if (after != null) after();
		after = null;

		SoundManger.Instance.StopSource();

		// An inactive object, as in an empty story, cannot start coroutines, so Recycle is
		// skipped.
		if (gameObject.activeInHierarchy) {
			// Stops the playback coroutine when called from Skip while a message is waiting.
			if (co != null) StopCoroutine(co);
			co = StartCoroutine(Recycle());
		}
	}

	public void OnClick_Auto()
	{
	}

	public void OnClick_Log()
	{
	}

	public void OnClick_Skip()
	{
		StoryEnd();
	}

	public static string MessageReplace(string msg)
	{
		if (string.IsNullOrEmpty(msg)) return string.Empty;

		// Every "$name" becomes the running player's name; null or empty input returns an empty
		// string.
		msg = msg.Replace("$name", MainGameController.RunningGame.playerInfo.PlayerName);

		return msg;
	}

	#region Co Routine

	/// <summary>
	/// Fades out over 0.5s, then clears the background, the text, the stands, the cached actors and
	/// the stage anchors.
	/// </summary>
	private IEnumerator Recycle()
	{
		var eof = new WaitForEndOfFrame();
		var s01 = new WaitForSeconds(0.1f);
		var s   = Time.time;
		var e   = s + 0.5f;

		while (Time.time.CompareTo(e) < 0) {
			Alpha = 1f - Mathf.InverseLerp(s, e, Time.time);
			yield return eof;
		}

		Alpha = 0;
		isShow = false;

		storyBG.LeaveEffect();
		storyBG.UnloadBG();

		message.LeaveEffect();
		message.Show(string.Empty, string.Empty);

		left = middle = right = null;

		foreach (GameObject obj in disableList) {
			obj.SetActive(false);
		}

		// The loop yields between actors, so it walks a copy of the keys and rechecks each key
		// before use.
		var keys = new List<string>(actors.Keys);
		foreach (string id in keys) {
			if (!actors.ContainsKey(id)) {
				continue;
			}

			StoryActor actor = actors[id];

			if (actor != null) {
				actor.loader.Unload();
				actor.body.mainTexture = null;
				actor.white.mainTexture = null;

				// 0.1s per actor between unloading and destroying, so four cached actors take
				// about 0.4s.
				yield return s01;

				if (actor.gameObject != null) {
					Destroy(actor.gameObject);
				}
			}
		}
		actors.Clear();

		Utility.DestroyChildren(stage.floorLeft);
		Utility.DestroyChildren(stage.floorMiddle);
		Utility.DestroyChildren(stage.floorRight);
		Utility.DestroyChildren(stage.ceilingLeft);
		Utility.DestroyChildren(stage.ceilingMiddle);
		Utility.DestroyChildren(stage.ceilingRight);

		co = null;
		// Deactivates by name after 0.1s; the string must match the method below.
		Invoke("InActive", 0.1f);
	}

	/// <summary>
	/// SkipRename keeps this name unchanged, which the Invoke string in Recycle relies on.
	/// </summary>
	[SkipRename]
	void InActive()
	{
		gameObject.SetActive(false);
	}
	#endregion
	#endregion
}
