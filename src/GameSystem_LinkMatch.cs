/*
 * Runs the link-match board of a puzzle battle. Each frame Update does state housekeeping and then
 * calls updateTouchBoard, which either hands the turn to the auto or bot path or reads the
 * pointer, pushing touched blocks onto _stackBlock and resolving them on release through
 * DestroySelectedBlocks. Destroyed special blocks are armed into _triggerredSpecialBlocks. After
 * every drop-down, checkComboDestroyAfterDelay calls comboDestroy to chain them, then applies
 * healing, buffs, move counts and coop sync. selectedBlockMode and _stackBlock drive
 * displayAvailableBlocks, which enables or dims every tile. Auto play
 * (turnOnAutoMachineAfterDelay, AutoThinkAgain, autoBattleResult, blocksAutoConnect) and no-move
 * detection (CheckAnyMove) share the AutoPlay component's best path.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

public class GameSystem_LinkMatch : CoreGameSystem
{
	/// <summary>
	/// After the base first-round setup, link-game modes seed the board with the mode's
	/// StartBonusBlocks count of special blocks, so the player starts with some specials already on
	/// the board.
	/// </summary>
	protected internal override void StepFirstRound()
	{
		base.StepFirstRound();

		if (Mode is BattleMode_LinkGame)
		{
			this.generateBonusSpecialItems(modeLinkGame.StartBonusBlocks);
		}
	}

	//Auto Battle
	public bool firstAutoFlag = false;
	public bool couldAutoBattle = false;
	[Header("Auto Battle")]
	public ButtonAuto buttonAuto;
	public ButtonAuto buttonSemiAuto;
	public UIButton btn_autoBattle;
	public UIWidget autoBattleBlocker;
	public UIWidget autoBattleLabel;
	public UILabel autoBattleLabelMessage;

	/// <summary>
	/// Search component that Start adds outside PVP. Its best list is the path that auto play and
	/// the coop bot feed into the stack, and a null best is how CheckAnyMove detects a board with
	/// no move.
	/// </summary>
	protected AutoPlay autoPlay;
	/// <summary>
	/// True while blocksAutoConnect is entering a path into the stack. It keeps updateTouchBoard
	/// from starting another auto turn and makes NeedDisablePause block pausing.
	/// </summary>
	protected bool isAutoPlaying;
	/// <summary>
	/// Current input mode, changed only through AutoBattleSwitch. autoMode also casts ready skills
	/// before linking, while semiAutoMode only links blocks.
	/// </summary>
	protected PlayMode playMode;
	/// <summary>
	/// GetNextPlayMode cycles by integer value modulo playerModeCnt, so playerModeCnt must stay
	/// last; it is a count, not a selectable mode.
	/// </summary>
	public enum PlayMode
	{
		manualMode,
		autoMode,
		semiAutoMode,
		playerModeCnt,
	}
	/// <summary>
	/// Seconds turnOnAutoMachineAfterDelay waits before searching, on the first auto move after
	/// switching, at normal auto speed, or in coop.
	/// </summary>
	private const float AI_Delay = 1.5f;

	/// <summary>
	/// Handles for the auto chain, kept so AutoBattleHandBreak can stop it. A non-null coAutoBattle
	/// also marks an auto turn in progress and keeps updateTouchBoard from starting a second one.
	/// </summary>
	protected Coroutine coAutoBattle;
	protected Coroutine coAutoBattleResult;
	protected Coroutine coAutoConnectBlocks;


	//Player touches screen
	[Header("Block Prefab Links")]
	public GameObject _ColorSwitcher_BlockPrefab;
	public GameObject _1LineDestroy_BlockPrefab;
	public GameObject _2LineDestroy_BlockPrefab;
	public GameObject _3LineDestroy_BlockPrefab;
	public GameObject _Heal1_BlockPrefab;

	public GameObject _Bomb1_BlockPrefab;
	public GameObject _Thunder1_BlockPrefab;

	/// <summary>
	/// _isTounching marks a held pointer and _isTounchingBoard marks a press that began on the
	/// board, which the release branch needs before it resolves a link. _isLongPressed is set by
	/// onPetLongpressed, and _isTouchTerminated limits the swap skill to one cell per press. The
	/// release branch resets all four.
	/// </summary>
	protected bool _isTounching = false;
	protected bool _isTounchingBoard = false;
	protected bool _isLongPressed = false;
	protected bool _isTouchTerminated = false;
	/// <summary>
	/// Set when a long press opens the detail popup. While it is true, the selecting-skill branch
	/// treats the held pointer as the press that opened the popup and does not close the popup
	/// until the pointer is released.
	/// </summary>
	public bool infoPopupTouched;
	public Transform storageEffect;
	/// <summary>
	/// World point of the last off-board press made with an empty stack. Zero means none, and the
	/// release branch reads it to choose an enemy target.
	/// </summary>
	private Vector3 _lastTouchPosOutsideBoard = Vector3.zero;
	private List<GameObject> _stackDot = new List<GameObject>();
	private List<GameObject> _stackLine = new List<GameObject>();

	/// <summary>
	/// Pending delayed cancel, started when the pointer leaves the board during a link. Touching
	/// the board again stops it, so a brief slip off the board keeps the chain.
	/// </summary>
	private IEnumerator _cancelConnectCoroutine;

	public UIPanel thunderPanel;

	/// <summary>
	/// After the base start, routes the strategy ball's callbacks to this class and clears the auto
	/// flags. Outside PVP it adds an AutoPlay component on the mode object that shares this board's
	/// blocks, so the search sees the live tiles.
	/// </summary>
	protected override IEnumerator Start()
	{
		yield return base.Start();

		if (godball != null)
		{
			godball.core = this;
			godball.OnTriggerPrimarySkill = OnTriggerPrimarySkill;
			godball.OnTap = OnTapStrategyBall;
			godball.OnCancelTrigger = OnCancelTriggerStrategyBall;
			godball.CanSelect = StragteyballCanSelect;
		}

		isAutoBattleMode = false;
		hasAutoBattleFlag = false;
		couldskip = true;
		if (autoPlay == null && !IsPVP)
		{
			autoPlay = Mode.gameObject.AddComponent<AutoPlay>();
			autoPlay.core = this;
			autoPlay.blocks = blocks;
		}

		// Shows the auto-play hint finger only at this tutorial step. AutoBattleSwitch hides it
		// again once the player changes mode.
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.CompanionAnimationUnlocked && autoFinger != null)
		{
			autoFinger.SetActive(true);
		}
	}

	/// <summary>
	/// Creates two inactive containers, one for pooled blocks and one for idle effects, so pooled
	/// objects stay hidden until reparented. Outside PVP battles it then fills the block pools, the
	/// line-effect pool and the 7x5 dot and connector maps.
	/// </summary>
	protected override IEnumerator InitPool()
	{
		GameObject gAllBlocks = NGUITools.AddChild(_panel.gameObject);
		gAllBlocks.name = "[Pool]Blocks";
		gAllBlocks.SetActive(false);
		transBlocks = gAllBlocks.transform;

		GameObject gEffects = NGUITools.AddChild(_panel.gameObject);
		gEffects.name = "[Pool]Effects";
		gEffects.SetActive(false);
		storageEffect = gEffects.transform;

		// PVP battles build no pools, dots or connectors, which is why specialBlockObject checks
		// ContainsKey before using a queue.
		if (!IsPVPBattle)
		{
			//init block pool
			List<GameObject> pfBlocks = new List<GameObject>();
			pfBlocks.AddRange(_blocksPrefab);

			//Special blocks
			pfBlocks.Add(_ColorSwitcher_BlockPrefab);
			pfBlocks.Add(_1LineDestroy_BlockPrefab);
			pfBlocks.Add(_Bomb1_BlockPrefab);
			pfBlocks.Add(_Heal1_BlockPrefab);
			pfBlocks.Add(_Thunder1_BlockPrefab);

			// The pool index equals the prefab's index in pfBlocks and is also written to
			// Block.pool, so a recycled object goes back to the queue it came from.
			for (int i = 0; i < pfBlocks.Count; i++)
			{
				poolBlocks[i] = new Queue<GameObject>();

				if (Config.poolBlocks)
				{
					// Basic colour prefabs get 20 copies and specials get 4. For example, with
					// four colour prefabs, indices 0 to 3 get 20 each and indices 4 to 8 get 4
					// each.
					int count = i < _blocksPrefab.Length ? 20 : 4;

					if (pfBlocks[i] != null)
					{
						for (int j = 0; j < count; j++)
						{
							GameObject obj = GameObject.Instantiate(pfBlocks[i]);
							obj.name += i;
							obj.transform.parent = transBlocks;
							obj.AddMissingComponent<Block>().pool = i;
							poolBlocks[i].Enqueue(obj);
						}
					}
					// Yields one frame per prefab so instantiation is spread over several frames
					// instead of stalling one.
					yield return new WaitForEndOfFrame();
				}
			}

			//init line effect pool
			for (int j = 0; j < 4; j++)
			{
				poolLineEffs.Push(CreatelineDestroyEffect());
			}

			//init groupDots
			for (int x = 0; x < 7; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					GameObject dot = GameObject.Instantiate(prefabDot);
					dot.name = x.ToString() + y.ToString();
					dot.SetActive(false);
					dot.transform.parent = groupDots.transform;
					dot.transform.localScale = Vector3.one;
					dot.transform.localPosition = blocks.GetPosition(x, y);
					groupDots.map[x, y] = dot;
				}
			}

			//init brush
			for (int x = 0; x < 7; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					GameObject go = GameObject.Instantiate(prefabConnect);
					go.name = x.ToString() + y.ToString();
					go.transform.parent = groupConnects.transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = blocks.GetPosition(x, y);
					ConnectLines lines = go.GetComponent<ConnectLines>();
					lines.x = x;
					lines.y = y;
					groupConnects.map[x, y] = lines;
				}
			}
		}
	}

	/// <summary>
	/// Maps a special group to its prefab and pool key, takes a pooled object unless forceNew is
	/// set, and resets its selection state. The type picks the level-1 to level-3 sprite; types
	/// outside those cases keep the prefab's sprite. Death and ice blocks are instantiated fresh
	/// from Resources and skip all of the reset below, and any other unknown group returns null.
	/// </summary>
	public override GameObject specialBlockObject(BlockType type, BlockItemGroup group, bool forceNew = false)
	{
		GameObject obj = null;
		GameObject prefab = null;
		int poolKey = -1;
		string nameOverride = string.Empty;
		switch (group)
		{
			case BlockItemGroup.SBG_COLORSWITCHER:
				prefab = _ColorSwitcher_BlockPrefab;
				poolKey = 4;
				break;

			case BlockItemGroup.SBG_LINE:
				prefab = _1LineDestroy_BlockPrefab;
				poolKey = 5;
				switch (type)
				{
					case BlockType.MATCHED_1LINE:
						nameOverride = "scratch_1";
						break;
					case BlockType.MATCHED_2LINES:
						nameOverride = "scratch_2";
						break;
					case BlockType.MATCHED_3LINES:
						nameOverride = "scratch_3";
						break;
				}
				break;

			case BlockItemGroup.SBG_BOMB:
				prefab = _Bomb1_BlockPrefab;
				poolKey = 6;
				switch (type)
				{
					case BlockType.MATCHED_BOMB1:
						nameOverride = "bomb_1";
						break;
					case BlockType.MATCHED_BOMB2:
						nameOverride = "bomb_2";
						break;
					case BlockType.MATCHED_BOMB3:
						nameOverride = "bomb_3";
						break;
				}
				break;

			case BlockItemGroup.SBG_HEAL:
				prefab = _Heal1_BlockPrefab;
				poolKey = 7;
				switch (type)
				{
					case BlockType.MATCHED_HEAL1:
						nameOverride = "heal_1";
						break;
					case BlockType.MATCHED_HEAL2:
						nameOverride = "heal_2";
						break;
					case BlockType.MATCHED_HEAL3:
						nameOverride = "heal_3";
						break;
				}
				break;

			case BlockItemGroup.SBG_THUNDER:
				prefab = _Thunder1_BlockPrefab;
				poolKey = 8;
				switch (type)
				{
					case BlockType.MATCHED_THUNDER1:
						nameOverride = "bolt_1";
						break;
					case BlockType.MATCHED_THUNDER2:
						nameOverride = "bolt_2";
						break;
					case BlockType.MATCHED_THUNDER3:
						nameOverride = "bolt_3";
						break;
				}
				break;

			default:
				if (type == BlockType.DEATH_BLOCK)
				{
					return GameObject.Instantiate(Resources.Load("Prefabs/PuzzleGame/Blocks/Death") as GameObject);
				}
				else if (type == BlockType.ICE_BLOCK)
				{
					return GameObject.Instantiate(Resources.Load("Prefabs/PuzzleGame/Blocks/IceBlockLv1") as GameObject);
				}
				return null;
		}

		// An empty queue or forceNew falls back to instantiating the prefab. ContainsKey guards
		// keys that were never pooled, for example in PVP battles.
		if (poolBlocks.ContainsKey(poolKey) && poolBlocks[poolKey].Count > 0 && !forceNew)
		{
			obj = poolBlocks[poolKey].Dequeue();
		}
		else if (prefab != null)
		{
			obj = GameObject.Instantiate(prefab);
		}

		if (obj != null)
		{
			var block = obj.GetComponent<Block>();
			// Pool, type and group are written back on every reuse, so a pooled level-1 bomb can
			// come out retyped as MATCHED_BOMB3.
			block.pool = poolKey;
			block._type = (int)type;
			block._specialBlockGroup = group;
			block._sprite = block.GetComponent<UISprite>();

			if (!string.IsNullOrEmpty(nameOverride))
			{
				// The sprite name is set on the UISprite, on block.spriteName and on the glow, so
				// a reused object shows its new level everywhere.
				obj.GetComponent<UISprite>().spriteName = block.spriteName = nameOverride;
				if (block.grow != null)
				{
					block.grow.spriteName = nameOverride;
				}
			}

			block.isSeleced = false;
			block.CanDestroy = true;
			block.CanSelect = true;
			block.isTriggerred = false;
			block._sprite.depth = 1;

			block.StackReset();
		}

		return obj;
	}
	/// <summary>
	/// Acts only when the base accepts the transition. Every accepted change stops the auto chain
	/// so a path computed under the old state is not applied under the new one. Entering PLAYING
	/// restarts the hole timer and queues a no-move check.
	/// </summary>
	internal override bool changeGameState(GameState state)
	{
		if (base.changeGameState(state))
		{
			AutoBattleHandBreak();

			if (state == GameState.GAME_PLAYING)
			{
				lastCheckHole = Time.time;
				CheckNoMoreMove();
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Pausing is blocked while an auto path is being entered, so the stack cannot be frozen
	/// half-built.
	/// </summary>
	protected override bool NeedDisablePause()
	{
		if (isAutoPlaying)
		{
			return true;
		}
		return base.NeedDisablePause();
	}

	/// <summary>
	/// Drops any partial link and refreshes tile states before the base wave transition. coNextWave
	/// is cleared afterwards so other code can tell the transition has finished.
	/// </summary>
	protected override IEnumerator NextWave()
	{
		if (!IsPVPBattle)
		{
			PopAll();
			displayAvailableBlocks();
		}

		yield return StartCoroutine(base.NextWave());
		coNextWave = null;
	}

	/// <summary>
	/// Example: semiAutoMode (2) + 1 = 3, and 3 % 3 = 0 = manualMode.
	/// </summary>
	public static PlayMode GetNextPlayMode(PlayMode currentMode)
	{
		return (PlayMode)(((int)currentMode + 1) % (int)PlayMode.playerModeCnt);
	}

	/// <summary>
	/// Ignored while a message box is showing. Outside PLAYING it still works when auto is already
	/// on, so the player can turn auto off at any time.
	/// </summary>
	public void OnClick_AutoBattle()
	{
		if (showMsgBox != null)
		{
			return;
		}
		if (_gameState != GameState.GAME_PLAYING && !isAutoBattleMode)
		{
			return;
		}

		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		AutoBattleSwitch(PlayMode.autoMode);
	}

	public void OnClick_SemiAutoBattle()
	{
		if (showMsgBox != null)
		{
			return;
		}
		if (_gameState != GameState.GAME_PLAYING && !isAutoBattleMode)
		{
			return;
		}

		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		AutoBattleSwitch(PlayMode.semiAutoMode);
	}

	/// <summary>
	/// Pressing the button of the mode already active toggles back to manual. For example, in
	/// autoMode pressing auto gives manualMode, while pressing semi-auto gives semiAutoMode.
	/// </summary>
	protected void AutoBattleSwitch(PlayMode mode)
	{
		if (Utility.IsLoading)
		{
			return;
		}
		if (StoryPlayer.isShow)
		{
			return;
		}

		if (playMode == mode)
		{
			mode = PlayMode.manualMode;
		}

		// The flags follow the new mode, but isAutoBattleMode is updated only at the end. The
		// check below therefore still sees the old value and clears the stack only when switching
		// from manual into an auto mode.
		hasAutoBattleFlag = (mode != PlayMode.manualMode);
		firstAutoFlag = (mode != PlayMode.manualMode);
		if (mode == PlayMode.manualMode)
		{
			isAutoCalculating = false;
			isAutoPlaying = false;
			isAutoBattleMode = false;
		}

		playMode = mode;
		if (_gameState == GameState.GAME_PLAYING)
		{
			bool canPlay = true;
			// In coop the board is touched only on this player's own human turn; on other turns
			// only the flags and buttons change.
			if (IsCoopBattle)
			{
				if (!coopIsMyTurn || coopIsBotTurn)
				{
					canPlay = false;
				}
			}

			if (canPlay)
			{
				if (mode == PlayMode.manualMode)
				{
					AutoBattleHandBreak();
					PopAll();
				}


				if (!isAutoBattleMode && mode != PlayMode.manualMode)
				{
					PopAll();
				}

				displayAvailableBlocks();
			}
		}

		// The buttons are refreshed from playMode so both show the same mode.
		isAutoBattleMode = hasAutoBattleFlag;
		buttonAuto.Set(this.playMode);
		buttonSemiAuto.Set(this.playMode);
		if (autoFinger != null)
		{
			autoFinger.SetActive(false);
		}
	}

	/// <summary>
	/// Acts only when coAutoBattle is running and stops the result and connect coroutines with it.
	/// Clearing isAutoCalculating and isAutoPlaying lets updateTouchBoard start a fresh auto turn.
	/// </summary>
	protected void AutoBattleHandBreak()
	{
		if (coAutoBattle != null)
		{
			StopCoroutine(coAutoBattle);
			if (coAutoBattleResult != null)
			{
				StopCoroutine(coAutoBattleResult);
			}
			if (coAutoConnectBlocks != null)
			{
				StopCoroutine(coAutoConnectBlocks);
			}

			coAutoBattle = null;
			coAutoBattleResult = null;
			coAutoConnectBlocks = null;
			isAutoCalculating = false;
			isAutoPlaying = false;
		}
	}

	/// <summary>
	/// Linear scan using reference equality; the stack holds at most a few dozen blocks.
	/// </summary>
	private bool existsBlockInStack(Block _b)
	{
		foreach (Block item in _stackBlock)
		{
			if (_b == item)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Cancels the current link. The rollback sound plays only for stacks shorter than 3, which
	/// could not have been destroyed anyway. With withTriggerred it also disarms queued specials so
	/// comboDestroy will not fire them. It then clears dots and lines, tells coop peers the stack
	/// is empty, resets the link filter to DisplayAll and, during play, queues a no-move check.
	/// </summary>
	public override void PopAll(bool withTriggerred = false)
	{
		base.PopAll(withTriggerred);
		if (_stackBlock.Count > 0)
		{
			if (_stackBlock.Count < 3)
			{
				var eff = SoundManger.SoundEffectType.battle_roll_back_rune;
				SoundManger.PlaySound(eff);
			}
			foreach (Block b in _stackBlock)
			{
				if (b != null)
					b.touchUp();
			}
			_stackBlock.Clear();
		}

		if (withTriggerred && _triggerredSpecialBlocks.Count > 0)
		{
			foreach (Block b in _triggerredSpecialBlocks)
			{
				if (b != null)
				{
					b.isTriggerred = false;
					b.BoomReady(false);
					b.touchUp();
				}
			}
			_triggerredSpecialBlocks.Clear();
		}

		groupConnects.Reset();
		groupDots.Reset();

		Coop_Linking(_stackBlock);

		FindLinkingType();
		if (_gameState == GameState.GAME_PLAYING)
		{
			CheckNoMoreMove();
		}
	}

	/// <summary>
	/// Removes only the last block, for when the finger backtracks onto the second-to-last block.
	/// It needs a non-empty stack and leaves FindLinkingType to the caller.
	/// </summary>
	private void Pop()
	{
		Block b = _stackBlock[_stackBlock.Count - 1];
		_stackBlock.Remove(b);

		var eff = SoundManger.SoundEffectType.battle_roll_back_rune;
		SoundManger.PlaySound(eff);

		b.touchUp();
		groupDots.Show(_stackBlock);
		groupConnects.Show(_stackBlock);

		Coop_Linking(_stackBlock);
	}

	/// <summary>
	/// True while board input should be suspended for transitions: entry or work states, before the
	/// first wave (wave &lt;= 0), right after a wave advance, or during boss entry.
	/// </summary>
	public bool IsWaveMoving()
	{
		return Mode.GameState == GameState.GAME_ENTRY
			|| Mode.GameState == GameState.GAME_WORK
			|| Mode.GameState == GameState.GAME_WORKING
			|| Mode.wave <= 0
			|| Mode.justNextWave
		    || isBossEntry;
	}

	/// <summary>
	/// The attack animation hides the combo counter and locks the bottom buttons until AttackEndUI.
	/// </summary>
	public override void AttackStartUI()
	{
		base.AttackStartUI();

		DisableBottomUI(true);
		_hitCombo_UI.Hide(true);
	}

	public override void AttackEndUI()
	{
		base.AttackEndUI();
		DisableBottomUI(false);
	}

	/// <summary>
	/// The auto buttons stay usable during an attack while auto mode is on, so auto can still be
	/// turned off. The pass button follows the flag regardless.
	/// </summary>
	protected void DisableBottomUI(bool disable)
	{
		if (ui != null)
		{
			if (ui.btnSemiAuto != null)
			{
				ui.btnSemiAuto.Disable(disable && !isAutoBattleMode);
			}

			if (ui.btnAuto != null)
			{
				ui.btnAuto.Disable(disable && !isAutoBattleMode);
			}

			if (ui.btnPass != null)
			{
				ui.btnPass.Disable(disable);
			}
		}
	}

	/// <summary>
	/// A 0.3 s grace period before an off-board pointer drops the link and re-enables every tile.
	/// </summary>
	private IEnumerator cancelConnectAfterDelay(float delay = 0.3f)
	{
		yield return new WaitForSeconds(delay);

		PopAll();
		displayAvailableBlocks();
	}

	/// <summary>
	/// 7x5 maps filled by InitPool. Show draws the markers for the current stack and Reset clears
	/// them.
	/// </summary>
	public GroupDots groupDots;
	public GameObject prefabDot;

	public GroupConnects groupConnects;
	public GameObject prefabConnect;

	public GameObject autoFinger;

	/// <summary>
	/// Per-frame input driver called at the end of Update. Early guards return first. Then comes
	/// board repair when the block count is not 35, then link cancelling during transitions, and
	/// finally either the auto or bot branch or manual input. In manual play a held pointer on the
	/// board pushes or pops blocks. Off the board it starts the cancel timer or records a tap
	/// point. Release resolves the link, or targets an enemy for taps made off the board.
	/// </summary>
	protected void updateTouchBoard()
	{
		if (Utility.IsLoading)
		{
			return;
		}
		if (_gameEnd || isAllEnemyDead() || !_canPlay || this.showMsgBox != null)
		{
			return;
		}
		if (StoryPlayer.isShow)
		{
			return;
		}
		if (IsPVPBattle)
		{
			return;
		}
		//if not attack:Board
		if (coAttack != null)
		{
			return;
		}

		if (modeLinkGame != null)
		{
			if (modeLinkGame.ShouldDisableBoardTouch())
			{
				return;
			}
		}

		// In coop, input waits for a pending skill or destroy sync unless the game has switched to
		// single play or it is this player's swap turn.
		if (!this.switchToSingle)
		{
			if (!(this._gameState == GameState.GAME_SWAP_BLOCK && this.coopIsMySwap))
			{
				if (IsCoopBattle && coopWaitSkill)
				{
					return;
				}
				if (IsCoopBattle && destroyWaiting)
				{
					return;
				}
			}
		}

		// Within 2 s of a refill, input is blocked while blocks refill or move. After 2 s a
		// lingering DESTROYING state is pushed forward: to PLAYING if moves remain, otherwise into
		// the attack. For example, refillTime 10.0 and Time.time 12.5 give 2.5, so the forced step
		// runs.
		float duration = Time.time - refillTime;
		if (duration.CompareTo(2f) < 0)
		{
			if (refillingBlocks)
			{
				//Blocks not full
				return;
			}
			else if (isBlocksMoveToAnim() || !_onFinishedBlocksDropDown)
			{
				//Blocks is moving
				if (blocks.flashing != null)
				{
					blocks.flashing.StopCycle();
				}
				return;
			}
		}
		else
		{
			if (!IsCoopBattle && (_gameState == GameState.GAME_DESTROYING_BLOCK))
			{
				if (MoveGetRemain() > 0)
				{
					changeGameState(GameState.GAME_PLAYING);
				}
				else
				{
					GoAttack();
				}
			}
		}
		//輪到Boss行動時玩家無法使用技能
		if (_gameState == GameState.GAME_ENTRY
			|| _gameState == GameState.GAME_PAUSED
			|| _gameState == GameState.GAME_DESTROYING_BLOCK
			|| _gameState == GameState.GAME_ENTRY
			|| _gameState == GameState.GAME_WORK
			|| _gameState == GameState.GAME_WORKING
			|| _gameState == GameState.GAME_END)
		{
			waitDMGBuff = true;
			return;
		}
		//怪物動態
		else if (_gameState == GameState.GAME_ATTACKING)
		{
			PopAll();
			return;
		}

		if (IsCoopBattle || this.IsGuildBoss)
		{
			if (!this.isHost || !this.coopIsBotTurn)
			{
				if (!this.switchToSingle && this.chatMessager != null && this.chatMessager.IsOpenTemplate)
				{
					return;
				}
				if (!this.switchToSingle && this.isKickedMe)
				{
					return;
				}
			}
		}

		// While a skill is being selected, a new press in the lower half of the screen (mouse y
		// under half the screen height) closes the detail popup, unless a skill alert is open.
		if (_gameState == GameState.GAME_SELECTING_SKILL)
		{
			var found = (Input.touchCount > 0 || Input.GetMouseButton(0));

			if (infoPopupTouched)
			{
				infoPopupTouched = found;
			}
			else if (found && _petBattleDetailPopup != null && _skillAlert == null)
			{
				var screenY = Input.mousePosition.y / Screen.height;
				if (screenY.CompareTo(0.5f) < 0)
				{
					CloseDetailPopup();
				}
				return;
			}
		}

		// Board repair. Live tiles are keyed by PosValue. A child block without a grid position,
		// not in _tiles, or sharing a position already matched by an earlier child is destroyed. A
		// refill starts if fewer than 35 blocks remain. No input is processed this frame.
		if (groupBlocks.transform.childCount != 35)
		{
			Dictionary<int, Block> outRow = new Dictionary<int, Block>();
			Block[,] t1 = _tiles;
			int length1 = t1.GetUpperBound(0);
			int length2 = t1.GetUpperBound(1);
			for (int i = t1.GetLowerBound(0); i <= length1; i++)
			{
				for (int j = t1.GetLowerBound(1); j <= length2; j++)
				{
					Block b = t1[i, j];
					if (b != null)
					{
						if (b.posGrid != null)
						{
							outRow[b.PosValue()] = b;
						}
					}
				}
			}

			Block[] boards = groupBlocks.GetComponentsInChildren<Block>();
			bool isOutRow = false;
			foreach (Block b in boards)
			{
				isOutRow = false;
				if (b == null)
				{
					isOutRow = true;
				}
				else if (b.posGrid == null)
				{
					isOutRow = true;
				}
				else
				{
					if (outRow.ContainsKey(b.PosValue()))
					{
						outRow.Remove(b.PosValue());
					}
					else
					{
						isOutRow = true;
					}
				}
				if (isOutRow)
				{
					if (b != null)
					{
						b.gameObject.SetActive(false);
						b.transform.parent = null;
						GameObject.Destroy(b.gameObject);
					}
				}
			}
			// A new refill starts when none is flagged or no refill coroutine exists, so a stale
			// flag with no coroutine does not block refilling.
			if (!refillingBlocks || coRefillBlocks == null)
			{
				if (groupBlocks.transform.childCount < 35)
				{
					refillingBlocks = true;
					FillBlocks(false);
				}
			}
			return;
		}

		//怪死亡且技能尚未發動時搖球禁用
		if (IsWaveMoving() || _skillAlert != null || isBossEntry)
		{
			if (coopBotIsThinking)
			{
				return;
			}

			PopAll();
			displayAvailableBlocks();
			return;
		}

		// The blocker and label overlays simply mirror isAutoBattleMode each frame.
		if (autoBattleBlocker != null)
		{
			autoBattleBlocker.gameObject.SetActive(isAutoBattleMode);
		}

		if (autoBattleLabel != null)
		{
			autoBattleLabel.gameObject.SetActive(isAutoBattleMode);
			if (autoBattleLabel.gameObject.activeInHierarchy)
			{
				if (autoBattleLabelMessage == null)
				{
					autoBattleLabelMessage = autoBattleLabel.GetComponentInChildren<UILabel>();
				}

				if (autoBattleLabelMessage != null)
				{
					autoBattleLabelMessage.text = Localization.Get("battle_auto");
				}
			}
		}

		//自動遊玩
		if (isAutoBattleMode || (IsCoopBattle && isHost && coopIsBotTurn && _gameState != GameState.GAME_SWAP_BLOCK))
		{
			if (_gameState != GameState.GAME_PLAYING)
			{
				return;
			}

			if (!_gameEnd && !isAutoCalculating && !isAutoPlaying && MoveGetRemain() > 0)
			{
				bool canPlayAuto = true;

				//Onebody Team
				if (IsCoopBattle)
				{
					canPlayAuto = ((coopIsMyTurn && isAutoBattleMode) || (isHost && coopIsBotTurn));
				}

				//check skill
				if (playMode == PlayMode.autoMode && this._petCanCastSkill)
				{
					if (Config.Data.autoGodSkill && godball.isPrimaryActive && godball.primaryBranch.isReady)
					{
						if (!IsCoopBattle || isHost)
						{
							OnTriggerPrimarySkill(godball);
							return;
						}
					}

					if (_godPet != null)
					{
						bool could = false;
						if (IsCoopBattle)
						{
							could |= isHost;
						}
						else
						{
							could = true;
						}

						if (could && godball.primaryBranch.isReady)
						{
							LaunchGodSkill();
							isAutoCalculating = true;
							return;
						}
					}

					// In coop the host may cast for bot seats and anyone may cast for pets they
					// own; offline every living pet qualifies. A pet for which
					// IsNagativeSkillBlockSkill is true is passed over and the loop goes on.
					for (int i = 0; i < _playerPets.Count; i++)
					{
						bool could = false;
						Pet pet = _playerPets[i];
						if (pet != null && pet.IsAlive())
						{
							if (IsCoopBattle)
							{
								could |= (isHost && coopIsBot[i]);
								could |= coopOwnedPet.Contains(pet.PetData.SerialId);
							}
							else
							{
								could = true;
							}
						}

						if (could && pet.GetSkillCD() <= 0)
						{
							coopWaitSkill = true;
							if (IsCoopBattle && coopIsBot[i])
							{
								StartCoroutine(BotSkill(i, 1f));
								isAutoCalculating = true;
								return;
							}
							else
							{
								bool did = !IsNagativeSkillBlockSkill(pet);
								if (did)
								{
									SkillLaunch(pet);
									isAutoCalculating = did;
									return;
								}
								else
								{
									isAutoCalculating = did;
								}
							}
						}
					}
				}

				//Cast Match Skill
				if (canPlayAuto && this._petCanCastSkill)
				{
					//Bot Turn
					if (coopIsBotTurn)
					{
						if (!coopBotIsThinking)
						{
							coopBotThink = StartCoroutine(BotAuto(UnityEngine.Random.Range(1, 3)));
						}
					}
					//Player Turn
					else if (coAutoBattle == null)
					{
						coAutoBattle = StartCoroutine(turnOnAutoMachineAfterDelay(AI_Delay));
					}

					// isAutoCalculating stays true only if a coroutine was actually started, so a
					// failed start is retried next frame.
					isAutoCalculating = (coopBotThink != null || coAutoBattle != null);
					return;
				}
			}
		}
		else
		{
			// Manual path. In coop, input is accepted only during this player's own swap or turn.
			if (IsCoopBattle)
			{
				if (_gameState == GameState.GAME_SWAP_BLOCK && !coopIsMySwap)
				{
					return;
				}
				if (_gameState == GameState.GAME_PLAYING && !coopIsMyTurn)
				{
					return;
				}
			}

			//swap
			if (coSwapSim != null)
			{
				return;
			}

			//check input
			if (Input.GetMouseButton(0))
			{
				_isTounching = true;

				Vector3 mouseWPos = screenTo2DPoint(Input.mousePosition);        //mouseWPos

				//Mouse down on Board
				if (intersectNodeToPoint(this._board, mouseWPos))//pick board
				{
					if (_gameState != GameState.GAME_PLAYING && _gameState != GameState.GAME_SWAP_BLOCK)
					{
						return;
					}
					// Touching the board again cancels the pending off-board cancel.
					if (_cancelConnectCoroutine != null)
					{
						StopCoroutine(_cancelConnectCoroutine);
						_cancelConnectCoroutine = null;
					}

					_isTounchingBoard = true;

					//wave swap
					if (this._gameState == GameState.GAME_SWAP_BLOCK)
					{
						if (_isTouchTerminated)
						{
							return;
						}

						_isTouchTerminated = true;

						// A negative x means the point hit no cell.
						Vector2 index = findIntersectBlock(mouseWPos);
						if (index.x >= 0)
						{
							Block selectedBlock = _tiles[(int)index.x, (int)index.y];

							if (selectedBlock.CanEdit && selectedBlock.EditingIndicator.gameObject.activeInHierarchy)
							{
								//swap block
								if (isPurify)
								{
									purifyBlock(selectedBlock, true, purifyTarget1, purifyTarget2);
									swapCount--;
									if (swapCount <= 0)
									{
										swapCount = 0;
										isPurify = false;
									}

									// Counts the editable cells left. If none remain, swapCount is
									// forced to 0 so that the release branch clears isSwapBlock.
									int available = 0;
									Block[,] t1 = _tiles;
									int length1 = t1.GetUpperBound(0);
									int length2 = t1.GetUpperBound(1);
									for (int i = t1.GetLowerBound(0); i <= length1; i++)
									{
										for (int j = t1.GetLowerBound(1); j <= length2; j++)
										{
											Block b = t1[i, j];
											if (b != null && b.EditingIndicator != null)
											{
												if (b.CanEdit && b.EditingIndicator.gameObject.activeInHierarchy)
												{
													available++;
												}
											}
										}
									}
									if (available <= 0)
									{
										swapCount = 0;
									}

									// The tip's counter and coop peers both receive the new
									// remaining count.
									swapTips.GetComponent<SwapTip>().LimitCount = swapCount;
									Coop_SkillSwap(swapCount);
								}
								else
								{
									if (swapToBlockType != BlockType.NONE && swapCount > 0)
									{
										replaceWithNewBlockType(swapToBlockType, selectedBlock, true, 0f, true);
										swapCount--;
										int available = 0;
										Block[,] t1 = _tiles;
										int length1 = t1.GetUpperBound(0);
										int length2 = t1.GetUpperBound(1);
										for (int i = t1.GetLowerBound(0); i <= length1; i++)
										{
											for (int j = t1.GetLowerBound(1); j <= length2; j++)
											{
												Block b = t1[i, j];
												if (b != null && b.EditingIndicator != null)
												{
													if (b.CanEdit && b.EditingIndicator.gameObject.activeInHierarchy)
													{
														available++;
													}
												}
											}
										}
										if (available <= 0)
										{
											swapCount = 0;
										}
										if (swapCount <= 0)
										{
											swapCount = 0;
										}

										swapTips.GetComponent<SwapTip>().LimitCount = swapCount;
										Coop_SkillSwap(swapCount);
									}
								}

								if (selectedBlock != null)
								{
									if (selectedBlock.EditingIndicator != null)
									{
										selectedBlock.EditingIndicator.gameObject.SetActive(false);
									}
								}
							}
							else
							{
								return;
							}
						}
					}
					else
					{
						//general stage
						Vector2 index = findIntersectBlock(mouseWPos);
						int ix = (int)index.x;
						int iy = (int)index.y;

						if (index.x >= 0)
						{
							Block selectedBlock = _tiles[ix, iy];
							// Dimmed or unselectable blocks are ignored, so the enable state set
							// by displayAvailableBlocks also acts as the link filter.
							if (!selectedBlock.IsEnabled || !selectedBlock.CanSelect)
							{
								return;
							}
							BlockLock locker = blocks.appendage.GetLocker(selectedBlock);
							if (locker != null && !locker.AbleConnect())
							{
								//Not Available Here Now
								return;
							}
							bool isConditionPass = false;

							// The first block of a link is accepted without further checks.
							if (_stackBlock.Count == 0)
							{
								isConditionPass = true;
							}
							else
							{
								bool isAcceptBlock = false;

								// Backtracking: touching the second-to-last block is accepted
								// whatever its type. Below it pops the last block, and because the
								// touched block is still in the stack it is not pushed again.
								if (_stackBlock.Count > 1 && _stackBlock[_stackBlock.Count - 2] == selectedBlock)
								{
									isAcceptBlock = true;
								}
								else
								{
									// A base block must match the link colour unless any colour is
									// allowed. A heal block joins any link when
									// healBlockContinueLinks is set. Other specials must match the
									// link's special group or join a link that has no group yet.
									if (selectedBlock.isBaseBlock())
									{
										isAcceptBlock = (selectedBlockMode == BlockAvailableMode.DisplayAll || selectedBlockType == (BlockType)selectedBlock._type);
									}
									else if (Config.healBlockContinueLinks && selectedBlock.isHeal())
									{
										isAcceptBlock = true;
									}
									else
									{
										isAcceptBlock = _currentSpecialBlockGroup == BlockItemGroup.SBG_UNKNOWN || _currentSpecialBlockGroup == selectedBlock._specialBlockGroup;
									}
								}

								Block tmpBlock = _stackBlock[_stackBlock.Count - 1];
								if (isAcceptBlock && tmpBlock != null && selectedBlock != null)
								{
									// Adjacency is a distance under 98 units between the two
									// blocks' local positions.
									float dis = Vector2.Distance(tmpBlock.transform.localPosition, selectedBlock.transform.localPosition);
									if (_stackBlock.Count > 1 && _stackBlock[_stackBlock.Count - 2] == selectedBlock)	//如果走回頭路的話,從stack那邊移除 重新判斷
									{
										Pop();
										FindLinkingType();//更新連線block種類
										displayAvailableBlocks();
									}

									if (!existsBlockInStack(selectedBlock) && dis < 98.0)
									{
										isConditionPass = true;
									}
								}
							}

							if (isConditionPass)
							{
								// Hole appendages on the cell are notified before the push, as
								// blocksAutoConnect does for auto paths.
								if (blocks.appendage.AnyHoldAppend())
								{
									foreach (HoleAppend item in blocks.appendage.ForEach<HoleAppend>(ix, iy))
									{
										item.TouchOver(this);
									}
								}

								pushToStack(selectedBlock);
								// When the cell's lock reports it should be destroyed, the link
								// resolves at once without waiting for release.
								var appendLockBlocks = blocks.appendage.GetLocker(selectedBlock);
								if (appendLockBlocks != null && appendLockBlocks.ShouldDestory())
								{
									DestoryBlocksAction();
									return;
								}
							}
						}
					}
				}
				else if (_stackBlock.Count > 0)		//touch on not board but stackBlocks!=0
				{
					if (_cancelConnectCoroutine == null)
					{
						_cancelConnectCoroutine = cancelConnectAfterDelay();
						StartCoroutine(_cancelConnectCoroutine);
					}
				}
				else//touch on not board and stackBlocks==0
				{
					if (_isTounchingBoard)
					{
						return;
					}
					if (this._gameState != GameState.GAME_PLAYING)
					{
						return;
					}
					_lastTouchPosOutsideBoard = mouseWPos;
				}
			}
			else//No mouse Down here:處理放開滑鼠
			{
				// Releasing during a swap with no swaps left ends swap mode.
				if (_gameState != GameState.GAME_PLAYING)	//place swap block SKill
				{
					if (this._gameState == GameState.GAME_SWAP_BLOCK)
					{
						if (swapCount <= 0)
						{
							isSwapBlock = false;
						}
					}
				}
				else if (_isTounchingBoard)		//press on Board
				{
					// A link resolves only with at least 3 blocks that are not all specials, and a
					// guide mode may veto it. For example, 2 reds and a bomb are destroyed; 3
					// bombs, or 2 reds alone, are not.
					if (_stackBlock.Count > 0)
					{
						int MINIMUN_DESTROY_BLOCKS = 3;
						MoveGetCount();

						//BattleMode_Guide special case
						bool GuideReallyDestroyBlocks = _stackBlock.Count >= MINIMUN_DESTROY_BLOCKS;
						if (Mode is BattleMode_Guide)
						{
							GuideReallyDestroyBlocks &= modeTutorialGuide.BeforeBlocksDestroy(_stackBlock);
						}
						//normalize
						if (_stackBlock.Count >= MINIMUN_DESTROY_BLOCKS)
						{
							int countOfSpecials = 0;
							foreach (Block item in _stackBlock)
							{
								if (item.isSpecialBlock())
								{
									countOfSpecials++;
								}
							}

							if (countOfSpecials >= _stackBlock.Count)
							{
								//all specials then no destroy
								GuideReallyDestroyBlocks &= false;
							}
						}

						if (GuideReallyDestroyBlocks)
						{
							DestroySelectedBlocks();

							if (IsWaveMoving())
							{
								//block destroy will not get game state into DESTROYING
								//Assume that it has destroyed for coop mode
								coopIsMyTurn = false;
							}
						}
						else
						{
							FindLinkingType();
							displayAvailableBlocks();
						}
					}
					// The stack is cleared after every release, whether or not the link was
					// resolved.
					PopAll();
					displayAvailableBlocks();
				}
				else
				{
					//Not Mouse Down But Board

					//Stack on Monster Only
					if (_petBattleDetailPopup == null)
					{
						var sqrMagnitude = _lastTouchPosOutsideBoard.sqrMagnitude;
						if (sqrMagnitude.CompareTo(0.0f) > 0)
						{
							Pet firstPet = null;
							Pet selectedPet = null;
							for (int i = _enemyPets.Count - 1; i >= 0; i--)
							{
								Pet item = _enemyPets[i];
								if (item == null)
								{
									continue;
								}

								if (selectedPet == null)
								{
									selectedPet = item;
								}

								if (intersectNodeToPoint(item.gameObject, _lastTouchPosOutsideBoard))
								{
									firstPet = item;
									break;
								}
							}

							if (firstPet == null || (_currentBattle != null && _currentBattle.IsPVPBattle))
							{
								_lastTouchPosOutsideBoard = Vector3.zero;
								return;
							}

							bool hasPet = !IsCoopBattle || coopIsMyTurn || switchToSingle;

							if (IsCoopBattle && switchToSingle)
							{
								this.canSelectTarget = true;
							}

							if (hasPet && this.canSelectTarget)
							{
								List<Pet> newPets = new List<Pet>(this.targetedPets);
								if (newPets.Contains(firstPet))
								{
									newPets.Remove(firstPet);
								}
								else
								{
									if (!Config.battleMultiTargeting)
									{
										newPets.Clear();
									}
									newPets.Add(firstPet);
								}
								this.SelectedTargets(newPets);

								if (IsCoopBattle && !switchToSingle)
								{
									Coop_SelectEnemy();
								}
							}

							_lastTouchPosOutsideBoard = Vector3.zero;
						}
					}

					// Tiles are refreshed if the link filter is still narrowed, and the flashing
					// hint restarts once the pointer is up.
					if (this.selectedBlockMode != BlockAvailableMode.DisplayAll)
					{
						FindLinkingType();
						displayAvailableBlocks();
					}

					if (blocks.flashing != null)
					{
						blocks.flashing.StartCycle();
					}
				}

				// Every release clears all the touch flags and waitDMGBuff, so the next press
				// starts from a clean state.
				_isTounching = false;
				_isLongPressed = false;
				_isTouchTerminated = false;
				_isTounchingBoard = false;
				waitDMGBuff = false;
			}
		}
	}

	/// <summary>
	/// Rebuilds the link filter from the stack. selectedBlockType takes the colour of base blocks
	/// and _currentSpecialBlockGroup takes the group of the first special. Heal blocks are skipped
	/// when healBlockContinueLinks is set, so they do not fix the group. Mode becomes Connecting
	/// only if a base block is present; a stack of specials alone keeps DisplayAll.
	/// </summary>
	private void FindLinkingType()
	{
		selectedBlockMode = BlockAvailableMode.DisplayAll;
		_currentSpecialBlockGroup = BlockItemGroup.SBG_UNKNOWN;
		selectedBlockType = BlockType.ANY_COLOR;

		bool foundBaseBlock = false;
		bool foundSpecialBlock = false;
		foreach (Block b in _stackBlock)
		{
			if (b != null)
			{
				if (b.isBaseBlock())
				{
					selectedBlockType = (BlockType)b._type;
					foundBaseBlock = true;
				}
				else if (!foundSpecialBlock)
				{
					if (!Config.healBlockContinueLinks || !b.isHeal())
					{
						_currentSpecialBlockGroup = b._specialBlockGroup;
						foundSpecialBlock = true;
					}
				}

				// The scan stops as soon as both a colour and a group are known. For example,
				// [red, red, bomb] gives red and the bomb group.
				if (foundBaseBlock & foundSpecialBlock)
				{
					break;
				}
			}
		}

		if (foundBaseBlock)
		{
			selectedBlockMode = BlockAvailableMode.Connecting;
		}
	}

	/// <summary>
	/// Leaves the swap skill: it hides every editing indicator, makes every tile selectable again,
	/// destroys the tip and resets the coop timer. Offline it goes to WORK when all enemies are
	/// dead, otherwise to PLAYING.
	/// </summary>
	protected override void EndSwapBlock()
	{
		swapToBlockType = BlockType.NONE;
		_isTounchingBoard = false;
		waitDMGBuff = false;

		isSwapBlock = false;
		Block[,] t1 = _tiles;
		int length1 = t1.GetUpperBound(0);
		int length2 = t1.GetUpperBound(1);
		for (int i = t1.GetLowerBound(0); i <= length1; i++)
		{
			for (int j = t1.GetLowerBound(1); j <= length2; j++)
			{
				Block b = t1[i, j];
				if (b != null)
				{
					if (b.EditingIndicator != null)
					{
						b.EditingIndicator.gameObject.SetActive(false);
					}
					b.CanSelect = true;
				}
			}
		}

		selectedBlockMode = BlockAvailableMode.DisplayAll;
		displayAvailableBlocks();

		if (swapTips != null)
		{
			GameObject.Destroy(swapTips);
		}

		Coop_ResetTimer();
		if (!IsCoopBattle)
		{
			if (isAllEnemyDead(true))
			{
				changeGameState(GameState.GAME_WORK);
			}
			else
			{
				changeGameState(GameState.GAME_PLAYING);
			}

			displayAvailableBlocks();
		}
	}


	//connect sucess then release touch called
	public void DestroySelectedBlocks()
	{
		if (this._skillAlert != null)
		{
			this._skillAlert.OnClick_Cancel();
		}
		this.godball.hideComponents(true);

		if (_gameState != GameState.GAME_PLAYING)
		{
			if (!IsCoopBattle)
			{
				return;
			}
			else if (coopIsMyTurn && !coopIsBotTurn)
			{
				return;
			}
		}

		this.selectedBlockMode = BlockAvailableMode.StackedOnly;
		displayAvailableBlocks();
		isAutoCalculating = false;
		isTriggerCombo = false;

		if (IsCoopBattle && !switchToSingle)
		{
			if ((coopIsMyTurn || (isHost && coopIsBotTurn)) && !this.destroyWaiting)
			{
				this.destroyWaiting = true;
				Coop_DestroyBlocks(_stackBlock);
			}
		}
		else
		{
			this.destroyWaiting = false;
			DestoryBlocksAction();
		}


	}

	/// <summary>
	/// Destroys the current stack. CheckBlocks first filters out locked blocks, then combo
	/// bookkeeping, buff notifications and destroyBlocks run. Enemy block cooldowns tick down, and
	/// the state moves to DESTROYING with only triggered blocks shown.
	/// </summary>
	protected void DestoryBlocksAction()
	{
		this.Mode.justBattleIn = false;
		CheckBlocks();
		displayAvailableBlocks();

		// The combo grows only when the stack is non-empty, so the empty-stack call from
		// OnClick_EndRound leaves it unchanged.
		if (Mode.ComboReset())
			Mode.combo = 0;
		_combo.Hide(true, combo: Mode.combo);

		if (_stackBlock.Count > 0)
		{
			Mode.combo++;
			_combo.Add();
			Mode.comboHighest = Mathf.Max(Mode.comboHighest, Mode.combo);
		}

		// attackList is keyed by the move round as a string and keeps the first attack value
		// recorded in each round; later destroys in the same round do not overwrite it.
		string playRound = Mode.moveRound.ToString();
		foreach (Pet p in GetTeam(true, true, true))
		{
			foreach (GameEngine_Pet.Skill.Status_Buff b in p.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(withAppendBuff: true, withPassiveSkillBuff: true, withFusionSkillBuff: false))
			{
				b.LetsDestroyBlocks(_stackBlock);
			}
			if (p.attackList.ContainsKey(playRound) == false)
			{
				var propertyToAttack = p.GetProperty(true);
				float attack = p.GetAttack(true, propertyToAttack);
				p.attackList.Add(playRound, attack);
			}
		}

		foreach (BlockDestroyTrigger b in GetAllBlockDestroyBuffs())
		{
			b.LetsDestroyBlocks(_stackBlock);
		}

		destroyBlocks(_stackBlock);

		groupConnects.Reset();
		groupDots.Reset();

		//enemy blocks need to decrease the cd
		Block[,] tiles = this._tiles;
		int iMax = tiles.GetUpperBound(0);
		int jMax = tiles.GetUpperBound(1);
		for (int i = tiles.GetLowerBound(0); i <= iMax; i++)
		{
			for (int j = tiles.GetLowerBound(1); j <= jMax; j++)
			{
				Block block = tiles[i, j];
				if (block != null && block is EnemyBlock)
				{
					(block as EnemyBlock).DecreaseCD();
				}
			}
		}

		selectedBlockMode = BlockAvailableMode.TriggeredOnly;
		changeGameState(GameState.GAME_DESTROYING_BLOCK);

		// On the last move both coop turn flags are cleared.
		if (MoveGetRemain() - 1 <= 0)
		{
			coopIsMyTurn = false;
			coopIsBotTurn = false;
		}
	}

	/// <summary>
	/// A path of at least 3 blocks, with auto still on, is entered while PLAYING. A missing or
	/// shorter path, or auto already off, falls back to manual mode.
	/// </summary>
	private IEnumerator autoBattleResult(List<Block> blockList)
	{
		isAutoCalculating = false;

		if (blockList != null && blockList.Count >= 3 && this.isAutoBattleMode)
		{
			if (_gameState == GameState.GAME_PLAYING )
			{
				isAutoPlaying = true;
				this.coAutoConnectBlocks = StartCoroutine(blocksAutoConnect(blockList));
				yield return coAutoConnectBlocks;
			}
		}
		else
		{
			AutoBattleSwitch(PlayMode.manualMode);
		}
	}

	/// <summary>
	/// Pushes each block as a finger would, pausing between blocks only in coop or at normal auto
	/// speed (0.1 s on device, 0.02 s in the editor). It then applies the same rule as a manual
	/// release: at least 3 blocks, not all special. A failed path drops back to manual. Clearing
	/// coAutoBattle at the end lets the next auto turn start.
	/// </summary>
	private IEnumerator blocksAutoConnect(List<Block> blockList)
	{
		float duration = Application.isEditor ? 0.02f : 0.1f;
		var wait = new WaitForSeconds(duration);

		foreach (Block item in blockList)
		{
			if (blocks.appendage.AnyHoldAppend())
			{
				int x = (int)item._posInBoard.x;
				int y = (int)item._posInBoard.y;
				foreach (HoleAppend holeBlock in blocks.appendage.ForEach<HoleAppend>(x, y))
				{
					holeBlock.TouchOver(this);
				}
			}

			pushToStack(item, touchSelf: false);

			if (IsCoopBattle || Config.Notification_AUTO_NORMAL_SPEED)
			{
				yield return wait;
			}
		}

		//push 後停一下再顯示可連的block
		yield return wait;

		//Normalize
		int MINIMUN_DESTROY_BLOCKS = 3;
		bool canDestroyBlocks = _stackBlock.Count >= MINIMUN_DESTROY_BLOCKS;
		if (_stackBlock.Count >= MINIMUN_DESTROY_BLOCKS)
		{
			int countOfSpecials = 0;
			foreach (Block item in _stackBlock)
			{
				if (item.isSpecialBlock())
				{
					countOfSpecials++;
				}
			}

			if (countOfSpecials >= _stackBlock.Count)
			{
				//all specials then no destroy
				canDestroyBlocks = false;
			}
			else
			{
				canDestroyBlocks &= true;
			}
		}

		if (canDestroyBlocks)
		{
			DestroySelectedBlocks();
			isAutoPlaying = false;
		}
		else
		{
			FindLinkingType();
			displayAvailableBlocks();

			AutoBattleSwitch(PlayMode.manualMode);
		}

		PopAll();
		coAutoBattle = null;
	}



	/// <summary>
	/// Starts a fresh search unless one is already running, and waits for it so autoPlay.best is
	/// ready. needHeal is set when the player HP bar is below 80%; for example, 0.75 gives true.
	/// </summary>
	private IEnumerator AutoThinkAgain()
	{
		if (this.autoPlay.isThinking)
		{
		}
		else
		{
			this.autoPlay.ThinkReset();
			this.autoPlay.needHeal = this.Mode.ui.playerHpBar.displayBar.CompareTo(0.8f) < 0;
			yield return this.autoPlay.StartCoroutine(this.autoPlay.Think());
		}
	}

	/// <summary>
	/// Waits for any pending no-move check, which may reshuffle the board, then for the delay, then
	/// searches and hands autoPlay.best to autoBattleResult. With no moves left it only clears its
	/// handle.
	/// </summary>
	private IEnumerator turnOnAutoMachineAfterDelay(float delay)
	{
		if (MoveGetRemain() > 0)
		{
			CheckNoMoreMove();
			while (this.coCheckAnyMove != null)
			{
				yield return null;
			}

			if (this.firstAutoFlag || Config.Notification_AUTO_NORMAL_SPEED || IsCoopBattle)
			{
				yield return new WaitForSeconds(delay);
			}

			yield return StartCoroutine(AutoThinkAgain());

			this.firstAutoFlag = false;
			coAutoBattleResult = StartCoroutine(autoBattleResult(autoPlay.best));
			yield return coAutoBattleResult;
		}
		else
		{
			coAutoBattle = null;
		}
	}

	/// <summary>
	/// Turns auto off at battle end and hides both overlays, so the result screens are not covered.
	/// </summary>
	protected override void battleClearCloseAutoBattle()
	{
		base.battleClearCloseAutoBattle();

		isAutoBattleMode = false;
		hasAutoBattleFlag = false;
		if (autoBattleBlocker != null)
		{
			autoBattleBlocker.gameObject.SetActive(false);
		}
		if (autoBattleLabel != null)
		{
			autoBattleLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Auto is switched off before the base win handling runs.
	/// </summary>
	protected override void afterBattleWin(SimpleJSON.JSONNode responseObject)
	{
		battleClearCloseAutoBattle();
		base.afterBattleWin(responseObject);
	}

	/// <summary>
	/// Same clean-up before the result page is shown.
	/// </summary>
	protected override void showResultPage(SimpleJSON.JSONNode responseObject, GameObject fromObj, bool isWin)
	{
		battleClearCloseAutoBattle();
		base.showResultPage(responseObject, fromObj, isWin);
	}

	/// <summary>
	/// Returns the first stacked block that is not special, or null when every stacked block is
	/// special.
	/// </summary>
	private Block findStackedNonSpecialBlock()
	{
		for (int i = 0; i < _stackBlock.Count; i++)
		{
			if (!_stackBlock[i].isSpecialBlock())
			{
				return _stackBlock[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Filters the stack against appendages. A lock-covered block stays in PLAYING only if the lock
	/// allows connecting, and the lock is told of the connection. In DESTROYING it stays only if
	/// the lock allows destroying and DestroyWithBlock is true, and the lock is hit either way. In
	/// other states covered blocks are dropped, as are null or gridless blocks. Order is kept.
	/// </summary>
	protected void CheckBlocks()
	{
		//pick appendage blocks;
		List<Block> validBlocks = new List<Block>();
		foreach (Block item in this._stackBlock)
		{
			if (item == null)
			{
				continue;
			}

			if (item.posGrid == null)
			{
				continue;
			}

			// Hole appendages are touched only outside combo chains, so a combo does not touch
			// them again.
			if (!isTriggerCombo && blocks.appendage.AnyHoldAppend())
			{
				int x = item.posGrid.x;
				int y = item.posGrid.y;
				foreach (HoleAppend holeBlock in blocks.appendage.ForEach<HoleAppend>(x, y))
					holeBlock.TouchOver(this);
			}

			BlockLock appendLockBlocks = blocks.appendage.GetLocker(item);
			if (appendLockBlocks != null)
			{
				if ((_gameState == GameState.GAME_PLAYING) && appendLockBlocks.AbleConnect())
				{
					validBlocks.Add(item);
					appendLockBlocks.Connect(this);
				}
				else if ((_gameState == GameState.GAME_DESTROYING_BLOCK) && appendLockBlocks.AbleDestroy())
				{
					if (appendLockBlocks.DestroyWithBlock())
					{
						validBlocks.Add(item);
					}
					appendLockBlocks.Hit(this);
				}
			}
			else
			{
				validBlocks.Add(item);
			}
		}
		_stackBlock.Clear();
		_stackBlock.AddRange(validBlocks);
	}

	/// <summary>
	/// Adds a block, plays its touch-down unless touchSelf is false, redraws the markers,
	/// re-filters through CheckBlocks (which can drop a locked block just pushed), syncs coop and
	/// recomputes the filter.
	/// </summary>
	private void pushToStack(Block b, bool touchSelf = true)
	{
		if (b != null)
		{
			_stackBlock.Add(b);
			if (touchSelf)
			{
				b.touchDown();
			}
		}

		groupDots.Show(_stackBlock);
		groupConnects.Show(_stackBlock);

		CheckBlocks();
		Coop_Linking(_stackBlock);
		FindLinkingType();

		// Hide the person who is being touched
		if (_stackBlock.Count > 1 || !blocks.appendage.HasBlockHide(b))
		{
			displayAvailableBlocks();
		}
	}


	/// <summary>
	/// Appends without duplicates and without touch feedback or redraw; combo effects use it to
	/// collect blocks.
	/// </summary>
	private void pushBlocksToStack(List<Block> blocks)
	{
		foreach (Block b in blocks)
		{
			if (!_stackBlock.Contains(b))
			{
				_stackBlock.Add(b);
			}
		}
	}


	/// <summary>
	/// Returns the diagonal neighbour in one of four directions (1 right-up, 2 right-down, 3
	/// left-up, 4 left-down), with row offsets set by column parity. For example, right-up from
	/// (1,2) gives (2,1) and from (2,2) gives (3,2). Off the board or for any other direction it
	/// returns null.
	/// </summary>
	private Block findCrossBlock(Block fromBlock, int direction)
	{
		int xIndex = (int)fromBlock._posInBoard.x;
		int yIndex = (int)fromBlock._posInBoard.y;
		if (direction == 1)//right up
		{
			if (xIndex + 1 < _tiles.GetLength(0))//x range
			{
				if (xIndex % 2 == 1)
				{
					if (yIndex - 1 >= 0)//x range
					{
						return _tiles[xIndex + 1, yIndex - 1];
					}
				}
				else
				{
					return _tiles[xIndex + 1, yIndex];
				}
			}
		}
		else if (direction == 2)//right down
		{
			if (xIndex + 1 < _tiles.GetLength(0))//x range
			{
				if (xIndex % 2 == 1)
				{
					return _tiles[xIndex + 1, yIndex];
				}
				else
				{
					if (yIndex + 1 < _tiles.GetLength(1))//x range
					{
						return _tiles[xIndex + 1, yIndex + 1];
					}
				}
			}
		}
		else if (direction == 3)//left up
		{
			if (xIndex - 1 >= 0)//x range
			{
				if (xIndex % 2 == 1)
				{
					if (yIndex - 1 >= 0)//x range
					{
						return _tiles[xIndex - 1, yIndex - 1];
					}
				}
				else
				{
					return _tiles[xIndex - 1, yIndex];
				}
			}
		}
		else if (direction == 4)//left down
		{
			if (xIndex - 1 >= 0)//x range
			{
				if (xIndex % 2 == 1)
				{
					return _tiles[xIndex - 1, yIndex];
				}
				else
				{
					if (yIndex + 1 < _tiles.GetLength(1))//x range
					{
						return _tiles[xIndex - 1, yIndex + 1];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// After the guards, tapping the icon of the pet whose alert is open closes the alert, and also
	/// closes the popup if it belongs to that pet. For a player pet, an open popup, an enemy icon
	/// or a missing runtime skill falls through to long-press handling. Coop needs ownership. The
	/// alert is shown when confirmation is on or the skill is not ready; otherwise the skill
	/// launches directly.
	/// </summary>
	public override void onPetIconClicked(PetIconController_v2 petIcon)
	{
		if (this._isTounchingBoard)
		{
			return;
		}

		if (Utility.IsLoading)
		{
			return;
		}
		if (StoryPlayer.isShow)
		{
			return;
		}
		if (Utility.lastAlert != null)
		{
			return;
		}
		if (IsPVP)
		{
			return;
		}
		if (this.isGuide && this.modeTutorialGuide.DisablePetIconClick)
		{
			return;
		}

		if (!this._isLongPressed && this._skillAlert != null && petIcon.PetData.SerialPetData.SerialId == this._skillAlert._pet.PetData.SerialId)
		{//Is the same skill	//Close isLongPressed Popup
			if (_petBattleDetailPopup == null)
			{
				_skillAlert.OnClick_Cancel();
				return;
			}
			else if (this._petBattleDetailPopup != null && petIcon.PetData.SerialPetData.SerialId == this._petBattleDetailPopup._pet.PetData.SerialId)
			{
				GameObject.Destroy(this._petBattleDetailPopup.gameObject);
				if (this._skillAlert != null && petIcon.PetData.SerialPetData.SerialId == this._skillAlert._pet.PetData.SerialId)
				{
					this._skillAlert.OnClick_Cancel();
				}
				return;
			}
		}

		if (!this.switchToSingle && this.IsCoopBattle && this.isKickedMe)
		{
			return;
		}

		if (_gameState != GameState.GAME_PLAYING && _gameState != GameState.GAME_SELECTING_SKILL)
		{
			return;
		}

		if (!IsCoopBattle && waitDMGBuff)
		{
			return;
		}

		if (IsCoopBattle && coopWaitSkill)
		{
			return;
		}

		Pet p = this._playerPets.Find(t => t.PetData.SerialId == petIcon.SerializedPetData.SerialId);
		if (p != null)
		{
			if (this._petBattleDetailPopup != null || petIcon.PetData.is_enemy == true || p.runtimeSkill == null)
			{
				onPetIconLongpressed(petIcon);
				return;
			}

			if (IsCoopBattle)
			{
				if (!coopOwnedPet.Contains(petIcon.SerializedPetData.SerialId))
				{
					return;
				}
			}

			var couldShowSkill = CouldShowSkill(p);
			if (couldShowSkill)
			{
				//Skill confirm enable or
				//SkillCD not ready
				if (Config.Notification_SKILL_CONFIRM || !p.runtimeSkill.IsSkillReady())
				{
					ShowSkillAlert(p);
				}
				else
				{
					SkillLaunch(p);
				}
			}
		}
	}

	/// <summary>
	/// The icon's Tag is used as the index into _playerPets.
	/// </summary>
	public override void onPetIconLongpressed(PetIconController_v2 petIcon)
	{
		onPetLongpressed(this._playerPets[petIcon.Tag]);
	}

	/// <summary>
	/// Opens the skill alert and the detail popup. The popup is created once, at a fixed offset
	/// under the top UI, and reused. infoPopupTouched keeps the same press from closing it again.
	/// Disabled during auto and transitions.
	/// </summary>
	public override void onPetLongpressed(Pet pet)
	{
		if (this._isTounchingBoard)
		{
			return;
		}

		if (Utility.IsLoading)
		{
			return;
		}
		if (StoryPlayer.isShow)
		{
			return;
		}
		if (Utility.lastAlert != null)
		{
			return;
		}
		if (IsPVP)
		{
			return;
		}
		if (this.isGuide && this.modeTutorialGuide.DisablePetIconClick)
		{
			return;
		}
		if (_gameState != GameState.GAME_PLAYING && _gameState != GameState.GAME_SELECTING_SKILL)
		{
			return;
		}
		if (this.isAutoBattleMode || this.hasAutoBattleFlag)
		{
			return;
		}
		if (IsCoopBattle && coopWaitSkill)
		{
			return;
		}

		if (IsWaveMoving() || isBossEntry)
		{
			return;
		}

		_isLongPressed = true;

		//Reset;
		_lastTouchPosOutsideBoard = Vector3.zero;

		GameObject skillAlert = GameObject.Find("SkillAlert");

		ShowSkillAlert(pet);

		if (_petBattleDetailPopup == null)
		{
			GameObject detailPopup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PuzzleGame/UI/NGUI Pro/PetBattleDetail/PetBattleDetailPopup"));
			detailPopup.transform.parent = _top_UI.transform;
			detailPopup.transform.localPosition = new Vector3(0f, 343f, 0f);
			detailPopup.transform.localScale = Vector3.one;
			_petBattleDetailPopup = detailPopup.GetComponent<PetBattleDetailPopup>();
			_petBattleDetailPopup.core = this;
			infoPopupTouched = true;
		}
		_petBattleDetailPopup.ImportPet(pet, GetPetsSeat(pet._tag), false);
	}

	/// <summary>
	/// Masks the board and locks the bottom buttons; in coop it also greys and disables chat.
	/// Passing false restores all of it.
	/// </summary>
	public void ShowBoardMask(bool show)
	{
		if (show)
		{
			_boardMask.gameObject.SetActive(true);
			DisableBottomUI(true);
			if (IsCoopBattle)
			{
				if (ui.btnChat != null)
				{
					ui.btnChat.GetComponentInChildren<UISprite>().color = new Color32(30, 30, 30, 255);
					ui.btnChat.GetComponent<BoxCollider>().enabled = false;
				}
			}
		}
		else
		{
			_boardMask.gameObject.SetActive(false);
			DisableBottomUI(false);
			if (IsCoopBattle)
			{
				if (ui.btnChat != null)
				{
					ui.btnChat.GetComponentInChildren<UISprite>().color = UnityEngine.Color.white;
					ui.btnChat.GetComponent<BoxCollider>().enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// After the guards, switches to SELECTING_SKILL and shows the alert for the pet. The alert is
	/// created once and reused. Confirm launches the pet stored on the alert, and cancel returns to
	/// PLAYING and refreshes tiles (in coop only on this player's human turn). Launch is disabled
	/// when CouldSkill is false.
	/// </summary>
	public void ShowSkillAlert(Pet pet)
	{
		if (IsPVP)
		{
			return;
		}
		if (Utility.IsLoading)
		{
			return;
		}
		if (_gameState != GameState.GAME_PLAYING && _gameState != GameState.GAME_SELECTING_SKILL)
		{
			return;
		}
		if (this.isAutoBattleMode || this.hasAutoBattleFlag)
		{
			return;
		}

		if (IsCoopBattle && destroyWaiting)
		{
			return;
		}

		if (IsWaveMoving() || isBossEntry)
		{
			return;
		}

		if (IsGuildBoss && modeGuildBoss.raidUi.isShow)
		{
			return;
		}

		if (isAllEnemyDead())
		{
			return;
		}

		if (isGuide)
		{
			// In this guide's wave 2 only the first pet whose cooldown is zero or less may open
			// the alert.
			if ((Mode is BattleMode_Guide990) && ((int)Mode.wave) == 2)
			{
				Pet firstNotReady = null;
				foreach (var item in _playerPets)
				{
					if (item.GetSkillCD() <= 0)
					{
						firstNotReady = item;
						break;
					}
				}

				if (firstNotReady == null || (firstNotReady != pet))
				{
					return;
				}
			}
		}

		changeGameState(GameState.GAME_SELECTING_SKILL);

		var skill = pet.runtimeSkill.skill;

		if (skill == null || skill.Properties == null || skill.Properties.Count <= 0)
		{
			return;
		}

		bool couldSkill = CouldSkill(pet);
		bool[] flags = new bool[skill.Properties.Count];
		for (int i = 0; i < skill.Properties.Count; i++)
		{
			var prop = skill.Properties[i];
			flags[i] = true;
			foreach (GameEngine_Pet.Skill.EffectProperty_v2 item in prop.Conditions)
			{
			}
		}

		if (_skillAlert == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PuzzleGame/UI/NGUI Pro/SkillAlert"));
			go.name = "SkillAlert";
			go.transform.parent = _panel.transform.parent;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			this._skillAlert = go.GetComponent<SkillAlert>();
			this._skillAlert._pet = pet;
			this._skillAlert.disableLaunch = !couldSkill;
			this._skillAlert.onLaunchConfirmed = delegate (Pet sender)
			{
				Pet p = this._skillAlert._pet;
				SkillLaunch(p);
			};
			this._skillAlert.onLaunchCancelled = delegate (bool isCancelled)
			{
				if (this._petBattleDetailPopup != null)
				{
					GameObject.Destroy(this._petBattleDetailPopup.gameObject);
				}

				if (isCancelled)
				{
					if (_gameState == GameState.GAME_SELECTING_SKILL || _gameState == GameState.GAME_PET_DETAIL)
					{
						changeGameState(GameState.GAME_PLAYING);

						//Coop Block Queue Sync
						if (!IsCoopBattle || (coopIsMyTurn && !coopIsBotTurn))
						{
							displayAvailableBlocks();
						}
					}
				}
				this._skillAlert = null;
				ShowBoardMask(false);
			};
		}

		if (this._skillAlert != null)
		{
			this._skillAlert._pet = pet;
			// Enemy pets get seat -1 and player pets get their seat from GetPetsSeat.
			this._skillAlert.seat = pet.IsEnemy ? -1 : GetPetsSeat(pet._tag);
			this._skillAlert.disableLaunch = !couldSkill;
			this._skillAlert.UpdateUI();
			// Guide modes hide the swap button on the alert.
			if (this.modeTutorialGuide != null)
			{
				if (this._skillAlert.SwapBtn != null)
				{
					this._skillAlert.SwapBtn.gameObject.SetActive(false);
				}
			}
			ShowBoardMask(true);
		}
		else
		{
			ShowBoardMask(false);
		}
	}

	/// <summary>
	/// A pet can show a skill only if it has a skill with at least one property and HasSkill is
	/// true.
	/// </summary>
	protected bool CouldShowSkill(Pet pet)
	{
		var skill = pet.runtimeSkill.skill;
		if (skill == null || skill.Properties == null || skill.Properties.Count <= 0)
		{
			return false;
		}

		bool couldShowSkill = true;
		couldShowSkill &= (skill != null && skill.Properties != null && skill.Properties.Count > 0);
		couldShowSkill &= pet.runtimeSkill.HasSkill;

		return couldShowSkill;
	}

	/// <summary>
	/// Castable means showable, not an enemy, cooldown at zero or less, and free of silence,
	/// paralysis, sleep, restrict and ice seal. In coop the pet must also be owned unless play has
	/// switched to single.
	/// </summary>
	protected bool CouldSkill(Pet pet)
	{
		if (CouldShowSkill(pet))
		{
			var skill = pet.runtimeSkill.skill;

			bool couldSkill = true;
			couldSkill &= !pet.IsEnemy;
			couldSkill &= (pet.GetSkillCD() <= 0);//SkillCd=0
			couldSkill &= !pet.negative.Silenced;
			couldSkill &= !pet.negative.Paralysis;
			couldSkill &= !pet.negative.Sleep;
			couldSkill &= !pet.negative.Restrict;
			couldSkill &= !pet.negative.IceSeal;

			if (IsCoopBattle && !switchToSingle)
			{
				couldSkill &= this.coopOwnedPet.Contains(pet.PetData.SerialId);
			}

			return couldSkill;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Closes both popups and the mask. It casts only in PLAYING or SELECTING_SKILL and outside
	/// boss entry: coop sends a notice with the pet's list index, and offline casts directly.
	/// </summary>
	private void SkillLaunch(Pet pet)
	{
		if (this._petBattleDetailPopup != null)
		{
			GameObject.Destroy(this._petBattleDetailPopup.gameObject);
		}

		if (this._skillAlert != null)
		{
			GameObject.Destroy(this._skillAlert.gameObject);
		}

		this._skillAlert = null;
		this._petBattleDetailPopup = null;
		ShowBoardMask(false);

		if (_gameState == GameState.GAME_PLAYING || _gameState == GameState.GAME_SELECTING_SKILL)
		{
			if (!this.isBossEntry)
			{
				if (IsCoopBattle && !switchToSingle)
				{
					Coop_SkillNotice(pet: pet.listIndex);
				}
				else
				{
					PetSkillcast(pet);
				}
			}
		}

		if (this.isGuide && ((bool)this.Mode))
		{
			this.modeTutorialGuide.HideGuideSkill();
		}
	}

	/// <summary>
	/// Identity mapping from pet tag to seat; subclasses may override it.
	/// </summary>
	protected virtual int GetPetsSeat(int idx)
	{
		return idx;
	}

	/// <summary>
	/// After a successful cast, the ready mask follows the new cooldown, and a cooldown of zero or
	/// less clears the bounce flag.
	/// </summary>
	protected override bool petSkillPlay(Pet sender)
	{
		if (base.petSkillPlay(sender))
		{
			if (!sender.IsEnemy && sender.PetData != null)
			{
				var cd = sender.GetSkillCD();
				_petIconControllers[sender.PetData.SerialId]._petSkillReadyMask.gameObject.SetActive(cd <= 0);
				if (cd <= 0)
				{
					NGUITools.AddMissingComponent<PetIconBounce>(gameObject).hasSkill = false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// In coop only the host acts: it stops bot thinking and sends a notice with index 0 flagged as
	/// a god skill. Offline the god pet casts directly.
	/// </summary>
	protected void LaunchGodSkill()
	{
		if (IsCoopBattle && !switchToSingle)
		{
			if (isHost)
			{
				this.BotStopThink();
				Coop_SkillNotice(pet: 0, godSkill: true);
			}
		}
		else
		{
			godPetSkillPlay(_godPet);
		}
	}

	/// <summary>
	/// Re-enables board play and launches the god skill when the primary branch reports ready.
	/// </summary>
	public virtual void OnTriggerPrimarySkill(StrategyBall _b)
	{
		_canPlay = true;
		if (_godPet != null)
		{
			if (this.godball.PrimarySkillBranch.CheckReady())
			{
				LaunchGodSkill();
			}
		}
	}

	/// <summary>
	/// Tapping the ball pauses board play in guides or when a god pet exists;
	/// OnCancelTriggerStrategyBall resumes it.
	/// </summary>
	public virtual void OnTapStrategyBall(StrategyBall _b)
	{
		if (isGuide)
		{
			_canPlay = false;
		}
		else
		{
			if (_godPet != null)
			{
				_canPlay = false;
			}
		}
	}

	public virtual void OnCancelTriggerStrategyBall(StrategyBall _b)
	{
		_canPlay = true;
	}

	/// <summary>
	/// The ball is selectable only in PLAYING with no link in progress. Coop guests can never
	/// select it, and the host can on other players' turns.
	/// </summary>
	public virtual bool StragteyballCanSelect(StrategyBall _b)
	{
		if (_gameState == GameState.GAME_PLAYING)
		{
			if (IsCoopBattle && !switchToSingle)
			{
				if (isHost)
				{
					if (coopIsMyTurn)
					{
						if(_stackBlock != null && _stackBlock.Count > 0)
						return false;
                        else
						return true;
					}
					else
					{
						return true;
					}
				}
				else
				{
				   return false;
				}
			}
			else
			{
				if (_stackBlock != null && _stackBlock.Count > 0)
				 	return false;
                else
					return true;
			}
		}
		else
		{
			return false;
		}
	}


	/// <summary>
	/// Coroutine form that refreshes tile states after a delay.
	/// </summary>
	protected IEnumerator displayAvailableBlocks(float delay)
	{
		yield return new WaitForSeconds(delay);

		displayAvailableBlocks();
	}
	/// <summary>
	/// Dispatches on selectedBlockMode and only in link-game modes. DisplayAll and Connecting
	/// filter every tile. SwapOnly shows editable cells. StackedOnly shows only stacked and
	/// triggered blocks. TriggeredOnly enables triggered blocks and leaves the others as they were.
	/// </summary>
	protected internal override void displayAvailableBlocks()
	{
		if (Mode is BattleMode_LinkGame)
		{
			switch (selectedBlockMode)
			{
				case BlockAvailableMode.DisplayAll:
					DisplayAllBlocks();
					break;

				case BlockAvailableMode.Connecting:
					DisplayAllBlocks(true);
					break;

				case BlockAvailableMode.SwapOnly:
					DisplaySwapBlocks();
					break;

				case BlockAvailableMode.StackedOnly:
					DisplayStackedBlocks();
					DisplayTriggeredBlocks();
					break;

				case BlockAvailableMode.TriggeredOnly:
					DisplayTriggeredBlocks();
					break;
			}
		}
	}

	/// <summary>
	/// A tile is disabled during wave movement, WORK states or boss entry. Otherwise it must pass
	/// the mode's BlockAvailable check and, in coop, it must be this player's human turn. When
	/// connecting, specials need the link's group or no group, heal blocks are allowed only by
	/// config, and enemy specials are excluded. For example, a red and bomb link leaves red blocks
	/// and bombs enabled.
	/// </summary>
	private void DisplayAllBlocks(bool isConnecting = false)
	{
		bool isWaveMoving = IsWaveMoving();

		Block[,] t1 = _tiles;
		int length1 = t1.GetUpperBound(0);
		int length2 = t1.GetUpperBound(1);
		for (int i = t1.GetLowerBound(0); i <= length1; i++)
		{
			for (int j = t1.GetLowerBound(1); j <= length2; j++)
			{
				Block b = t1[i, j];
				if (b != null)
				{
					bool available = true;
					available &= (!isWaveMoving);
					if (this._gameState == GameState.GAME_WORK || _gameState == GameState.GAME_WORKING || isBossEntry)
					{
						available = false;
					}
					if (available)
					{
						available &= modeLinkGame.BlockAvailable(b);
						if (IsCoopBattle)
						{
							available &= coopIsMyTurn;
							available &= !coopIsBotTurn;
						}

						if (isConnecting)
						{
							if (b.isSpecialBlock())
							{
								available &= !b.isEnemyBlock();
								if (_currentSpecialBlockGroup != BlockItemGroup.SBG_UNKNOWN && _currentSpecialBlockGroup != b._specialBlockGroup)
								{
									if (b.isHeal())
									{
										available &= Config.healBlockContinueLinks;
									}
									else  //else other special then disable
									{
										available = false;
									}
								}
							}
							else if (selectedBlockMode != BlockAvailableMode.DisplayAll)
							{
								// Base blocks must match the link colour.
								available &= b._type == (int)selectedBlockType;
							}
						}
					}

					b.setEnabled(available, false); //do not check linking;
				}
			}
		}
	}

	/// <summary>
	/// Only cells with an editing indicator that is shown are enabled, and in coop only during this
	/// player's own swap.
	/// </summary>
	private void DisplaySwapBlocks()
	{
		Block[,] t1 = _tiles;
		int length1 = t1.GetUpperBound(0);
		int length2 = t1.GetUpperBound(1);
		for (int i = t1.GetLowerBound(0); i <= length1; i++)
		{
			for (int j = t1.GetLowerBound(1); j <= length2; j++)
			{
				Block b = t1[i, j];
				if (b != null)
				{
					bool available = true;
					if (b.EditingIndicator == null)
					{
						available = false;
					}
					else
					{
						if (IsCoopBattle)
						{
							if (coopIsMySwap)
							{
								available &= b.EditingIndicator.gameObject.activeInHierarchy;
							}
							else
							{
								available = false;
							}
						}
						else
						{
							available &= b.EditingIndicator.gameObject.activeInHierarchy;
						}
					}

					b.setEnabled(available, false);
				}
			}
		}
	}

	/// <summary>
	/// Dims every tile and then re-enables only the stacked ones, so the link stays visible while
	/// it resolves.
	/// </summary>
	private void DisplayStackedBlocks()
	{
		Block[,] t1 = _tiles;
		int length1 = t1.GetUpperBound(0);
		int length2 = t1.GetUpperBound(1);
		for (int i = t1.GetLowerBound(0); i <= length1; i++)
		{
			for (int j = t1.GetLowerBound(1); j <= length2; j++)
			{
				Block b = t1[i, j];
				if (b != null)
				{
					b.setEnabled(false, false);
				}
			}
		}
		foreach (Block b in _stackBlock)
		{
			if (b != null)
				b.setEnabled(true, false);
		}
	}

	/// <summary>
	/// Enables every armed special still in the queue; it changes no other tile.
	/// </summary>
	private void DisplayTriggeredBlocks()
	{
		for (int i = 0; i < _triggerredSpecialBlocks.Count; i++)
		{
			var block = _triggerredSpecialBlocks[i];
			if (block)
			{
				block.setEnabled(true, false);
			}
		}
	}

	/// <summary>
	/// r is either a colour index or, above 200, a block type. Negative values and values from the
	/// prefab count up to 200 become colour 0. For an ordinary r, a queued special type from
	/// _pushingNewSpeialBlocks is used first, in FIFO order. When no special object is produced,
	/// the base creates the ordinary block.
	/// </summary>
	protected override Block pushNewItem(int r, int x, bool checkEmpty = true)
	{
		if (r < 0 || (r >= this._blocksPrefab.Length && r <= 200))
		{
			r = 0;
		}

		BlockType specialType = BlockType.ANY_COLOR;
		if (r > 200)
		{
			specialType = (BlockType)r;
		}
		else if (_pushingNewSpeialBlocks.Count > 0)
		{
			specialType = _pushingNewSpeialBlocks[0];
			_pushingNewSpeialBlocks.RemoveAt(0);
		}

		GameObject prefab = pushNewSpecialBlockObjectForType(specialType);
		Block blockComp = null;
		if (prefab != null)
		{
			blockComp = prefab.GetComponent<Block>();
			blockComp.firstDrop = true;
			PushIntoGroup(blockComp, x);
		}
		else if (blockComp == null)
		{
			blockComp = base.pushNewItem(r, x, checkEmpty);
		}
		return blockComp;
	}

	protected override void destroyBlock(Block b)//連線成功後被選到的方塊 執行collapse + push new block
	{
		if (b == null || b.posGrid == null)
		{
			return;
		}

		// Enemy blocks lose one destruction level and stay on the board.
		if (b._type == (int)BlockType.ENEMY_BLOCK)
		{
			(b as EnemyBlock).DecreaseDestructionLevel();
			b.isStacked = false;
			return;
		}

		// A lock whose Hit returns true absorbs the destroy and the block stays.
		BlockLock locker = blocks.appendage.GetLocker(b);
		if (locker != null && locker.Hit(this))
		{
			return;
		}

		if (b.isSpecialBlock() && b._type != (int)BlockType.DEATH_BLOCK)
		{
			// Heal blocks add the team's summed RHP times their level multiplier to _healingPoint.
			// For example, an RHP sum of 300 with multiplier 1.5 adds 450. That total is paid out
			// when the chain ends.
			if (b.isHeal())
			{
				float t = 0f;
				foreach (Pet item in _playerPets)
				{
					t += item.GetRHP(true);
				}
				if (b.isHeal1())
				{
					t = t * Config.blockHeal1Multiple;
				}
				if (b.isHeal2())
				{
					t = t * Config.blockHeal2Multiple;
				}
				if (b.isHeal3())
				{
					t = t * Config.blockHeal3Multiple;
				}
				_healingPoint.Value += t;
				base.destroyBlock(b);
			}
			else
			{
				// Other specials (death blocks aside) are armed and queued for comboDestroy
				// instead of being removed now.
				b.isTriggerred = true;
				b.BoomReady(true);
				_triggerredSpecialBlocks.Add(b);
			}
		}
		else
		{
			base.destroyBlock(b);
		}
	}

	protected override bool comboDestroy()	//function for triggerred special blocks
	{
		// Returns false when nothing is armed or the game has ended. Otherwise it raises the
		// combo, gathers each armed block's area into _stackBlock, starts effects and schedules
		// destroyComobBlocks. Buffs receive the combo value from before the increment; for
		// example, a combo of 4 gives buffs 4 and Mode.combo 5.
		_stackBlock.Clear();

		if (_triggerredSpecialBlocks.Count == 0 || _gameEnd)//triggered blocks number=0 then clear stack blocks but didn't destroy block
		{
			FindLinkingType();
			return false;
		}

		int combo = (int)Mode.combo++; //combo +1;
		_combo.Add();
		Mode.comboHighest = Mathf.Max(Mode.comboHighest, Mode.combo);	//combo high=combo
		_combo.selfFadeout = (int)skill_114 <= 0;
		isTriggerCombo = true;

		MoveGetCount();

		for (int i = 0; i < _triggerredSpecialBlocks.Count; i++)	//push combo effect to stack block by type
		{
			Block triggerredSpecialBlock = _triggerredSpecialBlocks[i];
			// Only the last armed block asks for a refill, so the board refills once per pass.
			bool callRefill = (i == _triggerredSpecialBlocks.Count - 1);
			if (triggerredSpecialBlock._type == (int)BlockType.LINE_BLOCK_HORIZONTAL_LINE || triggerredSpecialBlock._type == (int)BlockType.LINE_BLOCK_VERTICAL_LINE)//
			{
				//Line
				HardCodeDestroyLine(triggerredSpecialBlock, callRefill);
			}
			else if (triggerredSpecialBlock._type == (int)BlockType.X_CROSS_LINE_BLOCK)
			{
				////XCross
				pushBlocksToStack(findBlocksInLine((int)triggerredSpecialBlock._posInBoard.x, false));
				pushBlocksToStack(findBlocksInLine((int)triggerredSpecialBlock._posInBoard.x - 1, false));
				pushBlocksToStack(findBlocksInLine((int)triggerredSpecialBlock._posInBoard.x + 1, false));
				StartCoroutine(lineDestroyEffect(triggerredSpecialBlock._posInBoard, tileCount: 5));
				StartCoroutine(lineDestroyEffect(new Vector2(triggerredSpecialBlock._posInBoard.x - 1, 2), tileCount: 5));
				StartCoroutine(lineDestroyEffect(new Vector2(triggerredSpecialBlock._posInBoard.x + 1, 2), tileCount: 5));
			}
			else if (triggerredSpecialBlock.isThunder())
			{
				//Thunder
				List<Block> seed = ((Mode as BattleMode_LinkGame).DestroyThunder(triggerredSpecialBlock));
				StartCoroutine(thunderDestroyEffect(seed, triggerredSpecialBlock));
				addNonDuplicatedBlockListToList(this._stackBlock, seed);
			}
			else if (triggerredSpecialBlock._type == (int)BlockType.BOMB_1__BLOCK)
			{
				////Bomb
				findAndAddBlocksInExpostionSize(triggerredSpecialBlock, 1);
				StartCoroutine(bombDestroyEffect(1, triggerredSpecialBlock));
			}
			else if (triggerredSpecialBlock._type == (int)BlockType.X_CROSS_BOMB_BLOCK)
			{
				//Xcross bomb
				List<Block> xcrossblocks = new List<Block>();
				xcrossblocks.AddRange(findBlocksInLine((int)triggerredSpecialBlock._posInBoard.x, false).ToArray());
				xcrossblocks.AddRange(findBlocksInLine((int)triggerredSpecialBlock._posInBoard.x - 1, false).ToArray());
				xcrossblocks.AddRange(findBlocksInLine((int)triggerredSpecialBlock._posInBoard.x + 1, false).ToArray());
				pushBlocksToStack(xcrossblocks);
				StartCoroutine(xCrossDestroyEffect(xcrossblocks, triggerredSpecialBlock));
			}
			else if (triggerredSpecialBlock._type == (int)BlockType.X_CROSS_BOMB_BLOCK_LEVEL_2)
			{
				//Xcross bomb
				findAndAddBlocksInExpostionSize(triggerredSpecialBlock, 2);
				StartCoroutine(bombDestroyEffect(3, triggerredSpecialBlock));
			}

			StartCoroutine(destroyComobBlocks(triggerredSpecialBlock, callRefill));
			// Processed entries are nulled and removed after the loop.
			_triggerredSpecialBlocks[i] = null;
		}

		_triggerredSpecialBlocks.RemoveAll(x => x == null);

		foreach (Pet p in GetTeam(true, true, true))
		{
			foreach (GameEngine_Pet.Skill.Status_Buff b in p.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(withAppendBuff: true, withPassiveSkillBuff: true, withFusionSkillBuff: false))
			{
				b.LetsDestroyBlocks(_stackBlock, combo, true);
			}
		}

		foreach (BlockDestroyTrigger b in GetAllBlockDestroyBuffs())
		{
			b.LetsDestroyBlocks(_stackBlock, combo, true);
		}

		// Normal-mode mission flags latch once the combo reaches each threshold; a combo of 7, for
		// example, sets missions 7, 8, 45 and 46.
		if (Mode is BattleMode_Normal)
		{
			int comboCount = (int)Mode.combo;
			var marker = modeNormal.missionMarker;
			marker.mission7 |= comboCount >= 3;
			marker.mission8 |= comboCount >= 5;
			marker.mission9 |= comboCount >= 10;
			marker.mission45 |= comboCount >= 6;
			marker.mission46 |= comboCount >= 7;
			marker.mission47 |= comboCount >= 8;
			marker.mission48 |= comboCount >= 9;
		}

		//All Comob triggled, do recalc blocks
		CheckBlocks();

		return true;
	}

	/// <summary>
	/// Line clears use hard-coded diagonals of the 7x5 board. The vertical type clears one diagonal
	/// through the cell, and the horizontal type usually clears two. checkBlock skips null and
	/// armed blocks. Cells listed twice are de-duplicated by pushBlocksToStack. Positions outside
	/// 0..6 by 0..4 add nothing.
	/// </summary>
	private void HardCodeDestroyLine(Block triggerredSpecialBlock, bool callRefill = true)
	{
		List<Block> hits = new List<Block>();
		System.Action<int, int> checkBlock = (int x, int y) =>
		{
			var block = _tiles[x, y];
			if (block != null && !block.isTriggerred)
			{
				hits.Add(block);
			}
		};

		if (triggerredSpecialBlock._type == (int)BlockType.LINE_BLOCK_VERTICAL_LINE) //211
		{
			int x = (int)triggerredSpecialBlock._posInBoard.x;
			int y = (int)triggerredSpecialBlock._posInBoard.y;

			switch (x)
			{

				// From (0,0) the line runs (0,0), (1,1), (2,1), (3,2), (4,2), (5,3), (6,3); y
				// rises by one every two columns, starting at column 1.
				case 0:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						// This diagonal descends and ends at the top edge, at (5,0), so only 6
						// tiles are drawn.
						case 2:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						default:
							break;
					}
					break;
				case 1:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						default:
							break;
					}
					break;
				case 2:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(2, 4, x1: 6, y1: 2, tileCount: 5));
							checkBlock(2, 4);
							checkBlock(3, 4);
							checkBlock(4, 3);
							checkBlock(5, 3);
							checkBlock(6, 2);
							break;
						default:
							break;
					}
					break;
				case 3:
					switch (y)
					{
						case 0:
							// A short 4-cell diagonal, because (3,0) sits near the top edge.
							StartCoroutine(lineDestroyEffect(3, 0, x1: 6, y1: 1, tileCount: 4));
							checkBlock(3, 0);
							checkBlock(4, 0);
							checkBlock(5, 1);
							checkBlock(6, 1);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 4, y1: 4, tileCount: 5));
							checkBlock(0, 2);
							checkBlock(1, 3);
							checkBlock(2, 3);
							checkBlock(3, 4);
							checkBlock(4, 4);
							break;
						default:
							break;
					}
					break;
				case 4:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 4, y1: 4, tileCount: 5));
							checkBlock(0, 2);
							checkBlock(1, 3);
							checkBlock(2, 3);
							checkBlock(3, 4);
							checkBlock(4, 4);
							break;
						default:
							break;
					}
					break;
				case 5:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						default:
							break;
					}
					break;
				case 6:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}
		}

		// The horizontal type clears both diagonals through the cell. For example, at (0,1) it
		// clears (0,1) to (6,4) and also (0,1), (1,1), (2,0), (3,0).
		if (triggerredSpecialBlock._type == (int)BlockType.LINE_BLOCK_HORIZONTAL_LINE) //212
		{
			int x = (int)triggerredSpecialBlock._posInBoard.x;
			int y = (int)triggerredSpecialBlock._posInBoard.y;

			switch (x)
			{
				case 0:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 0, x1: 1, y1: 0, tileCount: 2));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							checkBlock(0, 0);
							checkBlock(1, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 1, x1: 3, y1: 0, tileCount: 4));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							checkBlock(0, 1);
							checkBlock(1, 1);
							checkBlock(2, 0);
							checkBlock(3, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 4, y1: 4, tileCount: 5));
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(0, 2);
							checkBlock(1, 3);
							checkBlock(2, 3);
							checkBlock(3, 4);
							checkBlock(4, 4);
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 2, y1: 4, tileCount: 3));
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 3);
							checkBlock(1, 4);
							checkBlock(2, 4);
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 4:
							// At this corner only one diagonal fits, so a single segment is
							// cleared.
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						default:
							break;
					}
					break;
				case 1:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							StartCoroutine(lineDestroyEffect(0, 0, x1: 1, y1: 0, tileCount: 2));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							checkBlock(0, 0);
							checkBlock(1, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 1, x1: 3, y1: 0, tileCount: 4));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							checkBlock(0, 1);
							checkBlock(1, 1);
							checkBlock(2, 0);
							checkBlock(3, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 4, y1: 4, tileCount: 5));
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 2);
							checkBlock(1, 3);
							checkBlock(2, 3);
							checkBlock(3, 4);
							checkBlock(4, 4);
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 2, y1: 4, tileCount: 3));
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 3);
							checkBlock(1, 4);
							checkBlock(2, 4);
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						default:
							break;
					}
					break;
				case 2:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							StartCoroutine(lineDestroyEffect(0, 1, x1: 3, y1: 0, tileCount: 4));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							checkBlock(0, 1);
							checkBlock(1, 1);
							checkBlock(2, 0);
							checkBlock(3, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 4, y1: 4, tileCount: 5));
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 2);
							checkBlock(1, 3);
							checkBlock(2, 3);
							checkBlock(3, 4);
							checkBlock(4, 4);
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 3, x1: 2, y1: 4, tileCount: 3));
							StartCoroutine(lineDestroyEffect(2, 4, x1: 6, y1: 2, tileCount: 5));
							checkBlock(0, 3);
							checkBlock(1, 4);
							checkBlock(2, 4);
							checkBlock(2, 4);
							checkBlock(3, 4);
							checkBlock(4, 3);
							checkBlock(5, 3);
							checkBlock(6, 2);
							break;
						default:
							break;
					}
					break;
				case 3:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(3, 0, x1: 6, y1: 1, tileCount: 4));
							StartCoroutine(lineDestroyEffect(0, 1, x1: 3, y1: 0, tileCount: 4));
							checkBlock(3, 0);
							checkBlock(4, 0);
							checkBlock(5, 1);
							checkBlock(6, 1);
							checkBlock(0, 1);
							checkBlock(1, 1);
							checkBlock(2, 0);
							checkBlock(3, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 4, y1: 4, tileCount: 5));
							StartCoroutine(lineDestroyEffect(2, 4, x1: 6, y1: 2, tileCount: 5));
							checkBlock(0, 2);
							checkBlock(1, 3);
							checkBlock(2, 3);
							checkBlock(3, 4);
							checkBlock(4, 4);
							checkBlock(2, 4);
							checkBlock(3, 4);
							checkBlock(4, 3);
							checkBlock(5, 3);
							checkBlock(6, 2);
							break;
						default:
							break;
					}
					break;
				case 4:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(3, 0, x1: 6, y1: 1, tileCount: 4));
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(3, 0);
							checkBlock(4, 0);
							checkBlock(5, 1);
							checkBlock(6, 1);
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							StartCoroutine(lineDestroyEffect(2, 4, x1: 6, y1: 2, tileCount: 5));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							checkBlock(2, 4);
							checkBlock(3, 4);
							checkBlock(4, 3);
							checkBlock(5, 3);
							checkBlock(6, 2);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 2, x1: 4, y1: 4, tileCount: 5));
							StartCoroutine(lineDestroyEffect(4, 4, x1: 6, y1: 3, tileCount: 3));
							checkBlock(0, 2);
							checkBlock(1, 3);
							checkBlock(2, 3);
							checkBlock(3, 4);
							checkBlock(4, 4);
							checkBlock(4, 4);
							checkBlock(5, 4);
							checkBlock(6, 3);
							break;
						default:
							break;
					}
					break;
				case 5:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(5, 0, x1: 6, y1: 0, tileCount: 2));
							StartCoroutine(lineDestroyEffect(0, 2, x1: 5, y1: 0, tileCount: 6));
							checkBlock(5, 0);
							checkBlock(6, 0);
							checkBlock(0, 2);
							checkBlock(1, 2);
							checkBlock(2, 1);
							checkBlock(3, 1);
							checkBlock(4, 0);
							checkBlock(5, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(3, 0, x1: 6, y1: 1, tileCount: 4));
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(3, 0);
							checkBlock(4, 0);
							checkBlock(5, 1);
							checkBlock(6, 1);
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							StartCoroutine(lineDestroyEffect(2, 4, x1: 6, y1: 2, tileCount: 5));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							checkBlock(2, 4);
							checkBlock(3, 4);
							checkBlock(4, 3);
							checkBlock(5, 3);
							checkBlock(6, 2);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							StartCoroutine(lineDestroyEffect(4, 4, x1: 6, y1: 3, tileCount: 3));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							checkBlock(4, 4);
							checkBlock(5, 4);
							checkBlock(6, 3);
							break;
						default:
							break;
					}
					break;
				case 6:
					switch (y)
					{
						case 0:
							StartCoroutine(lineDestroyEffect(5, 0, x1: 6, y1: 0, tileCount: 2));
							StartCoroutine(lineDestroyEffect(0, 3, x1: 6, y1: 0, tileCount: 7));
							checkBlock(5, 0);
							checkBlock(6, 0);
							checkBlock(0, 3);
							checkBlock(1, 3);
							checkBlock(2, 2);
							checkBlock(3, 2);
							checkBlock(4, 1);
							checkBlock(5, 1);
							checkBlock(6, 0);
							break;
						case 1:
							StartCoroutine(lineDestroyEffect(3, 0, x1: 6, y1: 1, tileCount: 4));
							StartCoroutine(lineDestroyEffect(0, 4, x1: 6, y1: 1, tileCount: 7));
							checkBlock(3, 0);
							checkBlock(4, 0);
							checkBlock(5, 1);
							checkBlock(6, 1);
							checkBlock(0, 4);
							checkBlock(1, 4);
							checkBlock(2, 3);
							checkBlock(3, 3);
							checkBlock(4, 2);
							checkBlock(5, 2);
							checkBlock(6, 1);
							break;
						case 2:
							StartCoroutine(lineDestroyEffect(1, 0, x1: 6, y1: 2, tileCount: 6));
							StartCoroutine(lineDestroyEffect(2, 4, x1: 6, y1: 2, tileCount: 5));
							checkBlock(1, 0);
							checkBlock(2, 0);
							checkBlock(3, 1);
							checkBlock(4, 1);
							checkBlock(5, 2);
							checkBlock(6, 2);
							checkBlock(2, 4);
							checkBlock(3, 4);
							checkBlock(4, 3);
							checkBlock(5, 3);
							checkBlock(6, 2);
							break;
						case 3:
							StartCoroutine(lineDestroyEffect(0, 0, x1: 6, y1: 3, tileCount: 7));
							StartCoroutine(lineDestroyEffect(4, 4, x1: 6, y1: 3, tileCount: 3));
							checkBlock(0, 0);
							checkBlock(1, 1);
							checkBlock(2, 1);
							checkBlock(3, 2);
							checkBlock(4, 2);
							checkBlock(5, 3);
							checkBlock(6, 3);
							checkBlock(4, 4);
							checkBlock(5, 4);
							checkBlock(6, 3);
							break;
						case 4:
							StartCoroutine(lineDestroyEffect(0, 1, x1: 6, y1: 4, tileCount: 7));
							checkBlock(0, 1);
							checkBlock(1, 2);
							checkBlock(2, 2);
							checkBlock(3, 3);
							checkBlock(4, 3);
							checkBlock(5, 4);
							checkBlock(6, 4);
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}
		}//Hardcodeline

		// The gathered cells join the stack once each.
		pushBlocksToStack(hits);
	}

	/// <summary>
	/// With ori true it takes row `line` across all 7 columns; with false it takes column `line`
	/// down all 5 rows. Picked blocks are marked isStacked so overlapping columns do not add them
	/// twice, and armed blocks are skipped.
	/// </summary>
	private List<Block> findBlocksInLine(int line, bool ori)//false:row		//ori
	{
		List<Block> hits = new List<Block>();
		if (ori)
		{
			if (line >= 0 && line < 5)
			{
				for (int i = 0; i < 7; i++)	//X軸
				{
					Block tmp = _tiles[i, line];
					if (tmp != null && !tmp.isTriggerred && !tmp.isStacked)
					{
						tmp.isStacked = true;
						hits.Add(tmp);
					}
				}
			}
		}
		else
		{
			if (line >= 0 && line < 7)
			{
				for (int i = 0; i < 5; i++)	//Y軸
				{
					Block tmp = _tiles[line, i];
					if (tmp && !tmp.isTriggerred && !tmp.isStacked)
					{
						tmp.isStacked = true;
						hits.Add(tmp);
					}
				}
			}
		}
		return hits;
	}

	/// <summary>
	/// Walks each of the four diagonals with findCrossBlock until the edge, collecting blocks that
	/// are not armed. The centre block is excluded.
	/// </summary>
	private List<Block> findBlocksInXCross(Block speicalBlock)//special
	{
		List<Block> hits = new List<Block>();
		Block start = speicalBlock;//根
		//right up
		while ((start = findCrossBlock(start, 1)) != null)
		{
			if (!start.isTriggerred)
			{
				hits.Add(start);
			}
		}
		//right down
		start = speicalBlock;
		while ((start = findCrossBlock(start, 2)) != null)
		{
			if (!start.isTriggerred)
			{
				hits.Add(start);
			}
		}
		start = speicalBlock;
		while ((start = findCrossBlock(start, 3)) != null)
		{
			if (!start.isTriggerred)
			{
				hits.Add(start);
			}
		}

		start = speicalBlock;
		while ((start = findCrossBlock(start, 4)) != null)
		{
			if (!start.isTriggerred)
			{
				hits.Add(start);
			}
		}
		return hits;
	}

	/// <summary>
	/// Radius is 2 for THUNDER_2 and 3 otherwise. When the special-block search returns more than
	/// one block, the first unarmed block other than the thunder itself is taken. The rest is
	/// filled up to count from basic blocks with a pre-rolled table. The seed is x*7 + y +
	/// moveTotal, wrapped at 2048, and each pick removes its candidate. For example, (3,2) with
	/// moveTotal 10 starts at index 33.
	/// </summary>
	public List<Block> findBlocksByThunderDestroy(Block triggerredBlock, int count)
	{
		List<Block> hitBlocks = new List<Block>();

		int size = triggerredBlock._type == (int)BlockType.THUNDER_2_BLOCK ? 2 : 3;

		// First priority the heal block
		List<Block> healBlocks = new List<Block>(findSpecialBlocksInExpostionSize(triggerredBlock, size, BlockItemGroup.SBG_HEAL));

		if (healBlocks.Count > 1)
		{
			foreach (var hb in healBlocks)
			{
				if (hb != triggerredBlock)
				{
					if (!hb.isTriggerred)
					{
						hitBlocks.Add(hb);
						break;
					}
				}
			}
		}

		// Second random

		// Exclude special blocks
		List<Block> candidates = new List<Block>(blocks.GetBasic(35, false));

		int seed = (triggerredBlock.x * 7 + triggerredBlock.y) + (int)Mode.moveTotal;
		_arcR.CheckKey(RandomTable.RT_KEY_STORM);
		int[] preRand = _arcR.preRand[RandomTable.RT_KEY_STORM];
		while (hitBlocks.Count < count && candidates.Count > 0)
		{
			seed %= 2048;
			int rand = preRand[seed++] % candidates.Count;
			hitBlocks.Add(candidates[rand]);
			candidates.RemoveAt(rand);
		}

		return hitBlocks;
	}

	/// <summary>
	/// Finds the blocks in expostion size. A special case is that the input block is a triggered block
	/// </summary>
	/// <returns>The blocks in expostion size.</returns>
	/// <param name="centerBlock">Center block.</param>
	/// <param name="size">Size.</param>
	private List<Block> findSpecialBlocksInExpostionSize(Block centerBlock, int size, BlockItemGroup exclusiveGroup = BlockItemGroup.SBG_UNKNOWN)
	{
		Vector2 boardPosition = centerBlock._posInBoard;
		List<Block> hits = new List<Block>();
		List<Block> specialBlocks = new List<Block>();
		if (size >= 1)
		{


			//Right
			if (boardPosition.x + 1f < 7f)
			{
				Block b = _tiles[(int)boardPosition.x + 1, (int)boardPosition.y];
				if (b != null)
				{

					hits.Add(b);
					if (b.isSpecialBlock())
					{
						if (exclusiveGroup == BlockItemGroup.SBG_UNKNOWN || b._specialBlockGroup != exclusiveGroup)
						{
							specialBlocks.AddUnqiue(b);
						}
					}
				}
			}

			//Down
			if (boardPosition.y + 1f < 5f)
			{
				Block b = _tiles[(int)boardPosition.x, (int)boardPosition.y + 1];
				if (b != null)
				{
					hits.Add(b);

					if (b.isSpecialBlock())
					{
						if (exclusiveGroup == BlockItemGroup.SBG_UNKNOWN || b._specialBlockGroup != exclusiveGroup)
						{
							specialBlocks.AddUnqiue(b);
						}
					}
				}
			}

			//Left
			if (boardPosition.x - 1f >= 0f)
			{
				Block b = _tiles[(int)boardPosition.x - 1, (int)boardPosition.y];
				if (b != null)
				{
					hits.Add(b);

					if (b.isSpecialBlock())
					{
						if (exclusiveGroup == BlockItemGroup.SBG_UNKNOWN || b._specialBlockGroup != exclusiveGroup)
						{
							specialBlocks.AddUnqiue(b);
						}
					}
				}
			}

			//Up
			if (boardPosition.y - 1f >= 0f)
			{
				Block b = _tiles[(int)boardPosition.x, (int)boardPosition.y - 1];
				if (b != null)
				{
					hits.Add(b);

					if (b.isSpecialBlock())
					{
						if (exclusiveGroup == BlockItemGroup.SBG_UNKNOWN || b._specialBlockGroup != exclusiveGroup)
						{
							specialBlocks.AddUnqiue(b);
						}
					}
				}
			}

			//RightUp & LeftUp if x is ODD
			int upDownY = 0;
			if (boardPosition.x % 2 == 0f)
			{
				upDownY = (int)boardPosition.y + 1;
			}
			else
			{
				upDownY = (int)boardPosition.y - 1;
			}

			if (upDownY >= 0 && upDownY < 5)
			{
				//RightUp
				if (boardPosition.x + 1f < 7f)
				{
					Block b = _tiles[(int)boardPosition.x + 1, upDownY];
					if (b != null)
					{
						hits.Add(b);

						if (b.isSpecialBlock())
						{
							if (exclusiveGroup == BlockItemGroup.SBG_UNKNOWN || b._specialBlockGroup != exclusiveGroup)
							{
								specialBlocks.AddUnqiue(b);
							}
						}
					}
				}

				//LeftUp
				if (boardPosition.x - 1f >= 0f)
				{
					Block b = _tiles[(int)boardPosition.x - 1, upDownY];
					if (b != null)
					{
						hits.Add(b);

						if (b.isSpecialBlock())
						{
							if (exclusiveGroup == BlockItemGroup.SBG_UNKNOWN || b._specialBlockGroup != exclusiveGroup)
							{
								specialBlocks.AddUnqiue(b);
							}
						}
					}
				}
			}
			//Don't need to add to hits because the center = hit
			foreach (Block b in hits)
			{
				// Use AddUnqiue
				specialBlocks.AddUnqiue(findSpecialBlocksInExpostionSize(b, size - 1));
			}
		}

		return specialBlocks;
	}

	/// <summary>
	/// Same neighbour pattern, but every neighbour goes straight into _stackBlock through
	/// addNonDuplicatedBlockToList, then the search recurses with size-1. Radius 2 therefore covers
	/// neighbours of neighbours.
	/// </summary>
	private void findAndAddBlocksInExpostionSize(Block speicalBlock, int size)
	{
		Vector2 boardPosition = speicalBlock._posInBoard;
		List<Block> hits = new List<Block>();
		if (size >= 1)
		{
			//Right
			if (boardPosition.x + 1f < 7f)
			{
				Block b = _tiles[(int)boardPosition.x + 1, (int)boardPosition.y];
				hits.Add(b);
				addNonDuplicatedBlockToList(ref this._stackBlock, b);
			}

			//Down
			if (boardPosition.y + 1f < 5f)
			{
				Block b = _tiles[(int)boardPosition.x, (int)boardPosition.y + 1];
				hits.Add(b);
				addNonDuplicatedBlockToList(ref this._stackBlock, b);
			}

			//Left
			if (boardPosition.x - 1f >= 0f)
			{
				Block b = _tiles[(int)boardPosition.x - 1, (int)boardPosition.y];
				hits.Add(b);
				addNonDuplicatedBlockToList(ref this._stackBlock, b);
			}

			//Up
			if (boardPosition.y - 1f >= 0f)
			{
				Block b = _tiles[(int)boardPosition.x, (int)boardPosition.y - 1];
				hits.Add(b);
				addNonDuplicatedBlockToList(ref this._stackBlock, b);
			}

			//RightUp & LeftUp if x is ODD
			int upDownY = 0;
			if (boardPosition.x % 2 == 0f)
			{
				upDownY = (int)boardPosition.y + 1;
			}
			else
			{
				upDownY = (int)boardPosition.y - 1;
			}

			if (upDownY >= 0 && upDownY < 5)
			{
				//RightUp
				if (boardPosition.x + 1f < 7f)
				{
					Block b = _tiles[(int)boardPosition.x + 1, upDownY];
					hits.Add(b);
					addNonDuplicatedBlockToList(ref this._stackBlock, b);
				}

				//LeftUp
				if (boardPosition.x - 1f >= 0f)
				{
					Block b = _tiles[(int)boardPosition.x - 1, upDownY];
					hits.Add(b);
					addNonDuplicatedBlockToList(ref this._stackBlock, b);
				}
			}
			//Don't need to add to hits because the center = hit
			foreach (Block b in hits)
			{
				findAndAddBlocksInExpostionSize(b, size - 1);
			}
		}
	}

	private void addNonDuplicatedBlockListToList(List<Block> list, List<Block> itemlist)
	{
		foreach (Block item in itemlist)
		{
			addNonDuplicatedBlockToList(ref list, item);
		}
	}

	/// <summary>
	/// Returns false only when the item was added. Items already in _stackBlock, null or armed
	/// items, and items already in the list are refused.
	/// </summary>
	private bool addNonDuplicatedBlockToList(ref List<Block> list, Block item)
	{
		if (_stackBlock.Contains(item))
		{
			return true;//heal block bounding;do nothing
		}
		else//not exist in list
		{
			if (item != null && !item.isTriggerred && !list.Contains(item))
			{
				list.Add(item);
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Shows the combo counter from combo 2, waits 0.1 s, re-filters and freezes the display to
	/// stacked blocks. After another 0.15 s for the effect it destroys the trigger through the
	/// base, so it is not re-armed. Then it destroys the shared stack, passing callRefill on, and
	/// clears it.
	/// </summary>
	private IEnumerator destroyComobBlocks(Block triggerredSpecialBlock, bool callRefill = true)
	{
		if (triggerredSpecialBlock != null)//stacked activate blocks not +=null(triggerred blocks)
		{
			int currentCombo = (int)Mode.combo;
			//　連鎖顯示
			if (currentCombo >= 2)
			{
				if (!_combo.gameObject.activeSelf)
				{
					_combo.Show(currentCombo);
				}
			}
			yield return new WaitForSeconds(0.1f);

			//發動特殊block 播放特效
			CheckBlocks();
			selectedBlockMode = BlockAvailableMode.StackedOnly;
			displayAvailableBlocks();
			triggerredSpecialBlock.setEnabled(true, false);
			yield return new WaitForSeconds(0.15f);//wait for the animation to be played a moment
												   //Normal Special
			base.destroyBlock(triggerredSpecialBlock);

			//把stackBlock裡的方塊做去重collapse
			destroyBlocks(_stackBlock, triggerredSpecialBlock, callRefill);
			_stackBlock.Clear();
		}
	}

	/// <summary>
	/// Idle line effects, parked under the inactive storageEffect container between uses.
	/// </summary>
	public Stack<GameObject> poolLineEffs = new Stack<GameObject>();

	private GameObject CreatelineDestroyEffect()
	{
		GameObject effectObj = GameObject.Instantiate<GameObject>(_lineDestroyEffectPrefab);
		effectObj.transform.parent = storageEffect;
		return effectObj;
	}

	//Line HorizontalOrVertical
	private IEnumerator lineDestroyEffect(Vector2 posOnBoard, int roationMode = 0, int tileCount = -1)
	{
		yield return new WaitForSeconds(0.01f);
		if (posOnBoard.x >= 0 && posOnBoard.x < _tiles.GetLength(0) && tileCount > -1)
		{
			_fShakeRange = 18;

			GameObject effectObj = null;
			if (poolLineEffs.Count > 0)
			{
				effectObj = poolLineEffs.Pop();
			}
			else
			{
				effectObj = CreatelineDestroyEffect();
			}

			effectObj.transform.parent = _panel.transform;
			if (roationMode == 0)
			{
				effectObj.transform.localPosition = blocks.GetPosition(Mathf.FloorToInt(posOnBoard.x), 2);
				effectObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			}
			else if (roationMode == 1)
			{
				effectObj.transform.localPosition = blocks.GetPosition(Mathf.FloorToInt(posOnBoard.x), Mathf.FloorToInt(posOnBoard.y));
				effectObj.transform.localEulerAngles = new Vector3(0f, 0f, 62f);
			}
			else if (roationMode == 2)
			{
				effectObj.transform.localPosition = blocks.GetPosition(Mathf.FloorToInt(posOnBoard.x), Mathf.FloorToInt(posOnBoard.y));
				effectObj.transform.localEulerAngles = new Vector3(0f, 0f, -62f);
			}
			effectObj.transform.localScale = Vector3.one;

			Spine.Unity.SkeletonAnimation anim = effectObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
			if (anim != null)
			{
				anim.state.TimeScale = 1f;
				anim.AnimationName = "Claw" + Math.Max(2, tileCount + 1);
				anim.StartCoroutine(RecycleLineEffect(effectObj)); //playing
			}

			var source = effectObj.GetComponentInChildren<AudioSource>();
			if (source != null)
			{
				source.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
			}

			SoundManger.PlaySound(SoundManger.SoundEffectType.battle_rune_line);
		}
	}

	/// <summary>
	/// Lines the destroy effect with two different block position.
	/// </summary>
	/// <returns>The destroy effect.</returns>
	/// <param name="sx">Start Block Pos x.</param>
	/// <param name="sy">Start Block Pos y.</param>
	/// <param name="ex">End Block Pos x.</param>
	/// <param name="ey">End Block Pos y.</param>
	private IEnumerator lineDestroyEffect(int sx, int sy, int x1, int y1, int tileCount = -1)
	{
		yield return new WaitForSeconds(0.01f);
		_fShakeRange = 18;

		GameObject effectObj = null;
		if (poolLineEffs.Count > 0)
		{
			effectObj = poolLineEffs.Pop();
		}
		else
		{
			effectObj = CreatelineDestroyEffect();
		}

		effectObj.transform.parent = _panel.transform;
		if (sy > y1)
		{
			effectObj.transform.localEulerAngles = new Vector3(0f, 0f, -62f);
		}
		else if (sy == y1)//equals up
		{
			if (sx == 0)
			{
				effectObj.transform.localEulerAngles = new Vector3(0f, 0f, -62f);
			}
			else if (sx == 5)
			{
				effectObj.transform.localEulerAngles = new Vector3(0f, 0f, 62f);
			}
		}
		else
		{
			effectObj.transform.localEulerAngles = new Vector3(0f, 0f, 62f);
		}
		Vector2 start = blocks.GetPosition(sx, sy);
		Vector2 end = blocks.GetPosition(x1, y1);
		Vector3 s = Vector3.Lerp(start, end, 0.5f);
		s.z = -10;
		effectObj.transform.localPosition = s;
		effectObj.transform.localScale = Vector3.one;

		Spine.Unity.SkeletonAnimation anim = effectObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		if (anim != null)
		{
			anim.state.TimeScale = 1f;
			anim.AnimationName = "Claw" + tileCount;
			anim.StartCoroutine(RecycleLineEffect(effectObj)); //playing
		}

		var source = effectObj.GetComponentInChildren<AudioSource>();
		if (source != null && source.clip != null)
		{
			source.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
		}

		SoundManger.PlaySound(SoundManger.SoundEffectType.battle_rune_line);
	}

	/// <summary>
	/// Runs on the animation component. After the delay it moves the effect back under storage and
	/// onto the pool stack.
	/// </summary>
	private IEnumerator RecycleLineEffect(GameObject scratching, float delay = 1f)
	{
		yield return new WaitForSeconds(delay);

		scratching.transform.parent = storageEffect;
		poolLineEffs.Push(scratching);
	}


	/// <summary>
	/// Plays one effect per block on rising Spine track indices starting at 2, each destroyed after
	/// 3 s. The effect on the trigger block is destroyed when its animation ends.
	/// </summary>
	private IEnumerator xCrossDestroyEffect(List<Block> blocks, Block triggerredSpecialBlock = null)
	{
		yield return new WaitForSeconds(0.15f);
		_fShakeRange = 20;
		int sortingOrder = 2;

		foreach (Block b in blocks)
		{
			GameObject go = GameObject.Instantiate(_bombDestroyEffectPrefab_lv2) as GameObject;
			go.transform.parent = _panel.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(b.transform.localPosition.x, b.transform.localPosition.y, -1000);	//fake

			Spine.Unity.SkeletonAnimation skeleton = go.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
			if (skeleton)
			{
				skeleton.state.SetAnimation(sortingOrder, "Play", false);
			}

			var source = go.GetComponentInChildren<AudioSource>();
			if (source != null)
			{
				source.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
			}

			GameObject.Destroy(go, 3f);
			sortingOrder++;
		}

		GameObject go2 = GameObject.Instantiate(_bombDestroyEffectPrefab_lv2) as GameObject;
		go2.transform.parent = _panel.transform;
		go2.transform.localScale = Vector3.one;
		go2.transform.localPosition = new Vector3(triggerredSpecialBlock.transform.localPosition.x, triggerredSpecialBlock.transform.localPosition.y, -1000);

		Spine.Unity.SkeletonAnimation skeleton2 = go2.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		if (skeleton2)
		{
			skeleton2.state.SetAnimation(2, "Play", false);
			(skeleton2.state).End += delegate (Spine.TrackEntry trackEntry)
			{
				GameObject.Destroy(go2);
			};
		}

		var source2 = go2.GetComponentInChildren<AudioSource>();
		if (source2 != null)
		{
			source2.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
		}

		SoundManger.PlaySound(SoundManger.SoundEffectType.battle_rune_line);
	}

	/// <summary>
	/// Level 3 uses the lv3 prefab and every other level uses the standard bomb prefab, centred on
	/// the trigger at z -20.
	/// </summary>
	private IEnumerator bombDestroyEffect(int level, Block triggerredSpecialBlock = null)
	{
		yield return new WaitForSeconds(0.05f);//wait for the animation to be played a moment

		_fShakeRange = 20;

		GameObject go = GameObject.Instantiate(level == 3 ? _bombDestroyEffectPrefab_lv3 : _bombDestroyEffectPrefab) as GameObject;
		go.transform.parent = _panel.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3(triggerredSpecialBlock.transform.localPosition.x, triggerredSpecialBlock.transform.localPosition.y, -20);

		var source = go.GetComponentInChildren<AudioSource>();
		if (source != null)
		{
			source.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
		}

		SoundManger.PlaySound(SoundManger.SoundEffectType.battle_rune_bomb);
	}

	/// <summary>
	/// Fires one batch of bolts per target, from just left of the trigger to the target, and yields
	/// a frame between targets. The 60 FPS setting uses 4 bolts and otherwise 8. Each bolt lives
	/// max(1/30, duration/count) s scaled by 0.8 to 1.2, and start delays grow by 0.4 to 1.2
	/// lifetimes. For example, 0.4 s over 8 bolts gives 0.05 s each.
	/// </summary>
	private IEnumerator thunderDestroyEffect(List<Block> randomedBlocks, Block triggerredSpecialBlock = null)
	{
		yield return new WaitForSeconds(0.01f);//wait for the animation to be played a moment	
		SoundManger.PlaySound(SoundManger.SoundEffectType.battle_rune_thunder);

		if (triggerredSpecialBlock != null && triggerredSpecialBlock._sprite != null)
		{
			triggerredSpecialBlock._sprite.depth = 1;
		}

		_fShakeRange = 16;
		WaitForEndOfFrame EOF = new WaitForEndOfFrame();


		var script = thunderPanel.GetComponent<DigitalRuby.ThunderAndLightning.LightningBoltScript>();
		foreach (Block b in randomedBlocks ?? new List<Block>())
		{
			if (b != null && triggerredSpecialBlock != null)
			{
				int boltCount = Config.targetFPS60 ? 4 : 8;
				float duration = Config.Data.thunderEffectDuration;

				float delay = 0f;
				Vector3 start = new Vector3(triggerredSpecialBlock.transform.localPosition.x - 10, triggerredSpecialBlock.transform.localPosition.y * 1.06f, triggerredSpecialBlock.transform.localPosition.z);
				Vector3 end = b.transform.localPosition;
				start.z = -150f;
				end.z = -150f;

				int g = 6;
				float s = 0.15f;
				float r = 15f;
				float f = 0.1f;
				float l = 4;
				float x = 0.5f;
				float lifeTime = Mathf.Max(1f / 30f, duration / boltCount);
				float i = 0.15f;
				float v = 0f;


				DigitalRuby.ThunderAndLightning.LightningBoltParameters[] parameters = new DigitalRuby.ThunderAndLightning.LightningBoltParameters[boltCount];
				for (int k = 0; k < boltCount; k++)
				{
					parameters[k] = new DigitalRuby.ThunderAndLightning.LightningBoltParameters()
					{
						Start = start,
						End = end,
						Generations = g,
						LifeTime = lifeTime * (UnityEngine.Random.value * 0.4f + 0.8f),
						Delay = delay,
						ChaosFactor = s,
						TrunkWidth = r,
						GlowIntensity = f,
						GlowWidthMultiplier = l,
						Forkedness = x,
						FadePercent = i,
						GrowthMultiplier = v
					};

					delay += lifeTime * (UnityEngine.Random.value * 0.8f + 0.4f);
				}

				script.CreateLightningBolts(parameters);

				yield return EOF;
			}
		}
	}

	protected override void onBlockDropDownFinished()
	{
		base.onBlockDropDownFinished();

		// Drops during entry skip combo processing.
		if (_gameState == GameState.GAME_ENTRY)
		{
			this._lastDropDownBlock = null;
		}
		else
		{
			StartCoroutine(checkComboDestroyAfterDelay());
		}
		this.lastDropFinish = Time.time;
	}

	/// <summary>
	/// Post-drop loop. It waits for the move check and, in coop or at normal auto speed, for the
	/// rest of the combo period; for example, a period of 0.8 with 0.3 s elapsed waits 0.5 s. It
	/// also waits out any pause. If comboDestroy fired or blocks are still armed, the chain goes
	/// on. Otherwise the turn closes out.
	/// </summary>
	protected IEnumerator checkComboDestroyAfterDelay()
	{
		if (_gameState == GameState.GAME_PLAYING)
		{
			yield return StartCoroutine(CheckAnyMove());
		}

		if (IsCoopBattle || Config.Notification_AUTO_NORMAL_SPEED)
		{
			float duration = Config.Data.comboPeriod - (Time.time - refillTime);
			if (duration.CompareTo(0f) > 0)
			{
				yield return new WaitForSeconds(duration);
			}
		}

		var s01 = new WaitForSeconds(0.1f);
		while (_gameState == GameState.GAME_PAUSED)
		{
			yield return s01;
		}

		if (comboDestroy() == false && _triggerredSpecialBlocks.Count <= 0)	//not comboDestroy			//_triggerredSpecialBlocks is boom and line bomb block
		{
			_onFinishedBlocksDropDown = true;
			Mode.comboInRound.Add(Mode.combo);

			RoundWriter.combo.list.Add(Mode.combo);
			if (_gameState == GameState.GAME_PLAYING || _gameState == GameState.GAME_DESTROYING_BLOCK)
			{
				if (!_gameEnd)
				{
					// Heal scales with combo as heal × (1 + (combo−1) × comboHealMultiple). For
					// example, 450 at combo 3 with 0.1 gives 540. The pool is then emptied.
					float heal = this._healingPoint;
					if (heal.CompareTo(0f) > 0)
					{
						int combo = Mode.combo;
						if (combo > 1)
						{
							heal *= (1 + (combo - 1) * Config.comboHealMultiple);
						}
						healOnPlayer(heal);
						WillDeadThisRound();
					}

					this._healingPoint.Value = 0;
				}

				yield return s01;

				//off grid effect
				foreach (Pet p in GetTeam(true, true, true))
				{
					foreach (GameEngine_Pet.Skill.Status_Buff b in p.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(withAppendBuff: true, withPassiveSkillBuff: true, withFusionSkillBuff: false))
					{
						b.DestroyBlocksFinished();
					}
				}
				foreach (BlockDestroyTrigger b in blockDestroyPassive)
				{
					b.DestroyBlocksFinished();
				}

				foreach (BlockDestroyTrigger b in blockDestroyActives)
				{
					b.DestroyBlocksFinished();
				}

				// Move counts add into the round, wave and battle totals only while enemies
				// remain.
				if (_enemyPets.Count > 0)
				{
					MoveGetCount();
					BlockCounter m = (Mode as BattleMode_LinkGame).blocksThisMove;
					BlockCounter r = (Mode as BattleMode_LinkGame).blocksThisRound;
					BlockCounter w = (Mode as BattleMode_LinkGame).blocksThisWave;
					BlockCounter b = (Mode as BattleMode_LinkGame).blocksThisBattle;
					r.Add(m);
					w.Add(m);
					b.Add(m);
					Coop_ResetTimer();
				}
				MoveUsed(1);
				// A false return from the mode hook ends processing here.
				if (!this.Mode.AfterBlocksDestroy())
				{
					this._lastDropDownBlock = null;
					yield break;
				}

				checkEnemyBlocks();

				if (IsCoopBattle)
				{
					Coop_DestroyFinish();
					destroyWaiting = false;
				}

				// In coop the countdown animation plays only on the last move.
				if (!IsCoopBattle || MoveGetRemain() <= 0)
				{
					showMoveCountDownAnimation(delegate ()
					{
					});
				}
			}
		}
		else
		{
			_onFinishedBlocksDropDown = false;
			StartCoroutine(OnAttackParticleArrived());
		}
		this._lastDropDownBlock = null;
	}

	/// <summary>
	/// Returns true when a hole exists: 35 blocks are not present before or after ReassignTiles, or
	/// a tile is null. PVP and refills skip the check and report none.
	/// </summary>
	protected bool CheckExistHole()
	{
		if (!this.IsPVP)
		{
			if (!this.refillingBlocks)
			{
				//每次它乾淨後都要填補空洞
				//把洞補上去後才會執行判斷是不是無法移動 
				int blockCount = groupBlocks.transform.childCount;
				if (blockCount != 35)
				{
					return true;
				}

				ReassignTiles();
				blockCount = groupBlocks.transform.childCount;
				if (blockCount != 35)
				{
					return true;
				}
				else
				{
					//洞檢查
					for (int i = 0; i < 5; i++)
					{
						for (int j = 0; j < 7; j++)
						{
							if (_tiles[j, i] == null)
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// At most one move check runs at a time. lastCheckNoMore is stamped even when none starts.
	/// </summary>
	protected override void CheckNoMoreMove(bool force = false)
	{
		if (!this.IsPVP && !this.noMoreMove && this._gameState == GameState.GAME_PLAYING)
		{
			if (this.coCheckAnyMove == null)
			{
				this.coCheckAnyMove = StartCoroutine(CheckAnyMove(force));
			}
		}
		this.lastCheckNoMore = Time.time;
	}

	/// <summary>
	/// noMoreMove holds the last search result and is cleared once the stuck board has been
	/// handled. coCheckAnyMove is shared with CheckProcess and performNoMoreMove so only one check
	/// runs.
	/// </summary>
	public float lastCheckNoMore;
	public bool noMoreMove;
	private Coroutine coCheckAnyMove;
	/// <summary>
	/// Waits until the board is ready, then regroups and searches only if forced or the board
	/// changed. With no path it handles the stuck board and checks again, since the new board may
	/// be stuck too. The handle is cleared last.
	/// </summary>
	public IEnumerator CheckAnyMove(bool force = false)
	{
		if (_gameState == GameState.GAME_PLAYING)
		{
			var s01 = new WaitForSeconds(0.1f);
			while (blocks.IsReady() == false)
			{
				yield return s01;
			}

			if (force || blocks.AnyChange())
			{
				blocks.Grouping();
				yield return StartCoroutine(AutoThinkAgain());
				this.noMoreMove = this.autoPlay.best == null;
				if (noMoreMove)
				{
					yield return StartCoroutine(NoMoreMove());
					//Re-compute
					noMoreMove = false;

					yield return StartCoroutine(CheckAnyMove());
				}
			}
		}

		this.coCheckAnyMove = null;
	}

	/// <summary>
	/// Coop can switch to single play instead. Otherwise a notice with fallback texts is shown and
	/// destroyed after 3 s. Once the box is gone, the board either reloads or receives bonus
	/// specials, by config.
	/// </summary>
	public IEnumerator NoMoreMove(bool switchSingle = false)
	{
		if (_gameState == GameState.GAME_PLAYING)
		{
			if (IsCoopBattle && switchSingle)
			{
				SwitchToCoopSingle();
			}
			else
			{
				string title = "";
				string message = "";
				try
				{
					title = Localization.Get("notice");
					if (Config.Data.reloadBlocksIfNoMoreMove || Config.Data.bonusBlocksIfNoMoreMove <= 0)
					{
						message = Localization.Get("noMoveReload");
					}
					else
					{
						message = Localization.Format("noMoveBonus", Config.Data.bonusBlocksIfNoMoreMove);
					}
				}
				catch { }

				if (string.IsNullOrEmpty(title))
				{
					title = "Notice";
				}

				if (string.IsNullOrEmpty(message))
				{
					message = "No More Move";
				}

				showMsgBox = Utility.ShowAlertMessageBox(title, message, "");
				if (this.showMsgBox != null)
				{
					GameObject.Destroy((this.showMsgBox.panel as Component).gameObject, 3f);
				}
			}

			while (showMsgBox != null)
			{
				yield return null;
			}

			if (Config.Data.reloadBlocksIfNoMoreMove)
			{
				yield return ReloadBlocksCoroutine();
			}
			else
			{
				generateBonusSpecialItems(Config.Data.bonusBlocksIfNoMoreMove);
			}
		}
	}

	/// <summary>
	/// Recycles every tile, destroys every lock and hole appendage, then refills the board.
	/// </summary>
	public override void ReloadBlocks()
	{
		base.ReloadBlocks();

		Block[,] t1 = _tiles;
		int length1 = t1.GetUpperBound(0);
		int length2 = t1.GetUpperBound(1);
		for (int i = t1.GetLowerBound(0); i <= length1; i++)
		{
			for (int j = t1.GetLowerBound(1); j <= length2; j++)
			{
				Block b = t1[i, j];

				if (b != null)
				{
					RecycleBlock(b);
				}
			}
		}

		BlockAppendage appendage = blocks.appendage;
		foreach (var kv in appendage.dict)
		{
			if (kv.Value != null)
			{
				kv.Value.SelfDestroy();
			}
		}

		foreach (HoleAppend item in appendage.hole)
		{
			if (item != null)
			{
				item.SelfDestroy();
			}
		}

		FillBlocks(false);
	}

	/// <summary>
	/// Recycles the tiles only, keeping appendages, and waits for the refill.
	/// </summary>
	public IEnumerator ReloadBlocksCoroutine()
	{
		Block[,] t1 = _tiles;
		int length1 = t1.GetUpperBound(0);
		int length2 = t1.GetUpperBound(1);
		for (int i = t1.GetLowerBound(0); i <= length1; i++)
		{
			for (int j = t1.GetLowerBound(1); j <= length2; j++)
			{
				Block b = t1[i, j];

				if (b != null)
				{
					RecycleBlock(b);
				}
			}
		}
		yield return FillBlocksCoroutine();
	}

	/// <summary>
	/// Candidates are basic blocks in the inner area, x 1 to 5 and y 1 to 3 (up to 15 cells),
	/// without appendages. The random stream is seeded from the destroy total mod 2048. Each pick
	/// leaves the candidate list, so no cell converts twice, and blockBalancer chooses the special
	/// type.
	/// </summary>
	protected virtual void generateBonusSpecialItems(int bonusCount = 2)
	{
		if (_tiles == null || _tiles.Length == 0)
		{
			return;
		}

		List<Block> candidates = new List<Block>();
		foreach (Block b in blocks.GetBasic(35, false))
		{
			if (b.x > 0 && b.x < 6 && b.y > 0 && b.y < 4 && !blocks.appendage.HasBlock(b))
			{
				candidates.Add(b);
			}
		}

		if (candidates.Count > 0)
		{
			_arcR.CheckKey(RandomTable.RT_KEY_SWAPBLOCK);
			_arcR.map[RandomTable.RT_KEY_SWAPBLOCK] = (modeLinkGame.destroyRecord.total % 2048);
			for (int i = 0; i < bonusCount; i++)
			{
				if (candidates.Count == 0)
				{
					break;
				}
				int rand = _arcR.Next(RandomTable.RT_KEY_SWAPBLOCK, (int)totalSpecial) % candidates.Count;
				Block b = candidates.At(rand);
				if (b != null)
				{
					candidates.Remove(b);
					BlockType type = (BlockType)blockBalancer.NextSpecial();
					replaceWithSpecialBlockType(type, b, true);
				}
			}
		}
		_skillOnBoard = false;
	}

	/// <summary>
	/// Converts one basic block, if any, into the given type.
	/// </summary>
	internal virtual void generateBonusBlock(BlockType type)
	{
		Block b = blocks.GetBasic();
		if (b != null)
		{
			replaceWithSpecialBlockType(type, b, true);
		}
	}

	/// <summary>
	/// Skipped during init and after game end. After an attack ends with no skill playing, play
	/// resumes and the board is checked; in PLAYING it is rechecked every 3 s. Input is read last.
	/// </summary>
	public override void Update()
	{
		if (this.isInitBattle)
		{
			return;
		}

		if (this._gameEnd)
		{
			return;
		}

		base.Update();
		if (!this.IsPVP)
		{
			if (_gameState == GameState.GAME_ATTACKING && coAttack == null && !playingSkill)
			{
				changeGameState(GameState.GAME_PLAYING);
				CheckProcess();
				displayAvailableBlocks();
			}
			if (_gameState == GameState.GAME_PLAYING)
			{
				if ((Time.time - lastCheckHole).CompareTo(3f) > 0)
				{
					CheckProcess();
					displayAvailableBlocks();
				}
			}
		}
		updateTouchBoard();
	}

	/// <summary>
	/// Runs NoMoreMove under coCheckAnyMove, so CheckNoMoreMove starts no check meanwhile.
	/// </summary>
	private IEnumerator performNoMoreMove()
	{
		this.coCheckAnyMove = StartCoroutine(NoMoreMove(true));
		yield return this.coCheckAnyMove;
		this.coCheckAnyMove = null;
	}

	private float lastCheckHole;

	/// <summary>
	/// A hole stops any move check and is handled as a stuck board. Otherwise a forced move check
	/// runs. Both stamp the hole timer.
	/// </summary>
	private void CheckProcess()
	{
		if (CheckExistHole())
		{
			if (coCheckAnyMove != null)
			{
				StopCoroutine(coCheckAnyMove);
				coCheckAnyMove = null;
			}
			StartCoroutine(performNoMoreMove());
		}
		else
		{
			CheckNoMoreMove(true);
		}
		lastCheckHole = Time.time;
		displayAvailableBlocks();
	}

	//Auto War
	protected IEnumerator BotAuto(float delay)
	{
		coopBotIsThinking = true;

		yield return new WaitForSeconds(delay);

		bool wait = false;
		bool checkCanPlay = true;

		var s01 = new WaitForSeconds(0.1f);
		while (true)
		{
			if (this._gameEnd || isAllEnemyDead())
			{
				yield break;
			}

			if (_gameState == GameState.GAME_ATTACKING || _gameState == GameState.GAME_DESTROYING_BLOCK)
			{
				yield break;
			}

			checkCanPlay = true;
			if (IsCoopBattle)
			{
				wait = false;

				if (!_canPlay && coopIsMyTurn && coopIsBotTurn)
				{
					if (this._skillAlert != null)
					{
						checkCanPlay = false;
					}
					else if (godball != null && godball.isShow)
					{
						checkCanPlay = false;
					}
				}
			}

			if (checkCanPlay)
			{
				wait = !_canPlay;
			}

			wait |= StoryPlayer.isShow;
			wait |= IsPVPBattle;
			wait |= _gameState == GameState.GAME_SWAP_BLOCK;

			if (modeLinkGame != null)
			{
				wait |= modeLinkGame.ShouldDisableBoardTouch();
			}

			wait |= IsCoopBattle && coopWaitSkill;
			wait |= IsCoopBattle && destroyWaiting;
			wait |= refillingBlocks;

			if (!wait)
			{
				break;
			}

			yield return s01;
		}

		if (!IsSocketDisconnected)
		{
			yield return StartCoroutine(AutoThinkAgain());
			BotAutoBlocks(this.autoPlay.best);
		}
	}

	/// <summary>
	/// Replaces the stack with the path and re-filters it. It does not resolve the link itself.
	/// </summary>
	protected virtual void BotAutoBlocks(List<Block> blockList)
	{
		if (!IsSocketDisconnected)
		{
			_stackBlock.Clear();
			_stackBlock.AddRange(blockList);
			groupDots.Reset();
			groupConnects.Reset();
			CheckBlocks();
		}
	}

	/// <summary>
	/// Stops the bot's coroutine and clears both thinking flags.
	/// </summary>
	protected virtual void BotStopThink()
	{
		if (this.coopBotThink != null)
		{
			StopCoroutine(this.coopBotThink);
		}
		this.coopBotIsThinking = false;
		isAutoCalculating = false;
	}

	/// <summary>
	/// Launches the seat's skill after the delay, provided the index is valid and the socket is
	/// still connected.
	/// </summary>
	private IEnumerator BotSkill(int who, float delay)
	{
		Pet pet = null;
		if (who >= 0 && who < this._playerPets.Count)
		{
			pet = this._playerPets[who];
		}
		if (pet != null)
		{
			yield return new WaitForSeconds(delay);
			if (!IsSocketDisconnected)
			{
				SkillLaunch(pet);
				coopWaitSkill = true;
			}
		}
	}

	protected virtual bool Coop_SkillDecide(Pet pet)
	{
		return false;
	}



	/// <summary>
	/// A win jumps the wave past the total, clears waves and enemies and starts the clear. A loss
	/// sets player HP to 0 and quits.
	/// </summary>
	private void OnClick_Win(bool win)
	{
		if (win)
		{
			Mode.wave = Mode.waveTotal + 1;
			this._waves.Clear();
			this._enemyPets.Clear();
			StartCoroutine(GameClear(true));
		}
		else
		{
			this.currentMode.SetPlayerHP(0);
			ManualQuit(currentMode.HasEaster);
		}
	}

	/// <summary>
	/// Spends the remaining moves and deals five times max HP to each living enemy, with debugKill
	/// set for the duration.
	/// </summary>
	public void OnClick_KillEnemy()
	{
		MoveUsed(MoveGetRemain());
		this.debugKill = true;
		foreach (Pet item in this._enemyPets)
		{
			if (item != null)
			{
				if (item.IsAlive())
				{
					float damage = item.GetMaxHP() * 5;
					damageOnPet(null, item, damage, false, true);
					damageOnPetFromOthers((int)damage, item, "外星死光");
				}
			}
		}
		this.debugKill = false;
	}

	/// <summary>
	/// Passes the turn. It clears the link, sets the remaining moves to 0 and resolves an empty
	/// stack, so no block is destroyed. It needs PLAYING, no refill, no boss entry, skipping
	/// allowed and auto off.
	/// </summary>
	public void OnClick_EndRound()
	{
		if (Utility.IsLoading)
		{
			return;
		}
		if (StoryPlayer.isShow)
		{
			return;
		}
		if (_gameState == GameState.GAME_PLAYING && coRefillBlocks == null && !isBossEntry && couldskip && !hasAutoBattleFlag)
		{
			PopAll();
			MoveSetRemain(0);
			DestroySelectedBlocks();
			displayAvailableBlocks();
		}
	}

	/// <summary>
	/// Prevents stacked confirm dialogs; cancel allows another.
	/// </summary>
	private bool isSkipTurtorial = false;
	public void SkipTutorial()
	{
		if (this._gameState == GameState.GAME_PLAYING || this._gameState == GameState.GAME_PAUSED || this._gameState == GameState.GAME_SELECTING_SKILL)
		{
			if ((this.modeTutorialGuide != null) && (!this.isSkipTurtorial))
			{
				this.isSkipTurtorial = true;
				Utility.ShowConfirmDialog(
					Localization.Get("notice"),
					"你要跳过教学吗?",
					confirmAction: () =>
					{
						this.StartCoroutine(this.modeTutorialGuide.GoToRegisterScene());
					},
					cancelAction: () =>
					{
						this.isSkipTurtorial = false;
					},
					enableCloseBtn: true
					);
			}
		}
	}

	/// <summary>
	/// Sets HP to the percentage and re-evaluates death.
	/// </summary>
	private void OnClick_HP(float percent)
	{
		currentMode.SetPlayerHP(percent);
		WillDeadThisRound();
	}

	/// <summary>
	/// Lowers the cooldown by its maximum so the skill becomes ready. Guild boss seats 4 and up are
	/// ignored.
	/// </summary>
	private void OnClick_SkillDec(int idx)
	{
		if (IsGuildBoss && idx >= 4)
		{
			return;
		}

		var pet = _playerPets.Count > idx ? _playerPets[idx] : null;
		if (pet != null && pet.GetSkillCD() > 0)
		{
			var max = pet.GetSkillMaxCD(true);
			var cd = pet.IncSkillCD(-max);
			_petIconControllers[pet.PetData.SerialId].SetSkillCDValue(cd, max);
			checkPlayerPetsSkillReady();
		}
	}

	/// <summary>
	/// Activates the god ball and marks its branch full and ready.
	/// </summary>
	private void OnClick_GodSkillDec()
	{
		if (_godPet != null)
		{
			godball.SetPrimarySkillActive(true);
			godball.primaryBranch.FullCD();
			godball.primaryBranch.isReady = true;
		}
	}
}
