/*
 * Represents one puzzle-board block as a Unity component. It keeps the block's type code, board
 * position, selection and enable flags, and its NGUI sprite visuals. moveTo starts a timed drop
 * that Update interpolates each frame. When the drop ends, Update fires the one-shot OnDropDown
 * callback. touchDown and touchUp scale the block up and back down through the PopUp and PopDown
 * coroutines. StackReset clears the per-use state so a pooled instance can be placed again. Static
 * helpers map rune ids and block types to localized names.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

[Serializable]
public class Block : MonoBehaviour
{
	public int _type;
	/// <summary>
	/// Starts at -1. Nothing in this file reads or writes it after that.
	/// </summary>
	public int pool = (int)(-1);
	public int x;
	public int y;
	public BlockCoordinate.Grid posGrid;
	public BlockCoordinate.Hex posHex;
	public bool CanDestroy = true;
	public bool CanSelect = true;
	public bool IsEnabled = true;
	private bool _canEdit = true;
	public Vector2 _posInBoard;
	public bool onBoard = false;
	public bool _dieAfterAnim = false;
	public Color _particleColor;
	/// <summary>
	/// z is 10 to match the z that moveTo always writes into _moveTo.
	/// </summary>
	public Vector3 _moveFrom = new Vector3(0.0f, 0.0f, (float)(10));
	public Vector3 _moveTo = new Vector3(0.0f, 0.0f, (float)(10));
	public bool isSeleced;
	public bool isStacked;
	public bool IsPaused;
	public string spriteName = string.Empty;
	public delegate void OnDropDownFinished();
	public OnDropDownFinished OnDropDown = null;
	public bool firstDrop = true;
	public float dropDur = 0.25f;
	/// <summary>
	/// Starts true, so Update skips the drop lerp until moveTo clears it.
	/// </summary>
	public bool dropFin = true;
	public float popScale = 1.1f;
	public bool animatePopUp = true;
	public float growValue = 0.5f;
	public Color colorDisable = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	private bool _isHihglightedForUserGuide = false;
	
	// animation component
	private UITweener _highlightAnimationTweener;
	
	// editing indicator
	protected UISprite _editingIndicator;
	
	[Serializable]
	public delegate float DropDownSpeedDelegate(Block b);
	public bool isTriggerred = false;
	public BlockItemGroup _specialBlockGroup;
	private Vector2 _scale;
	public bool _isAnimation = false;
	public UISprite _sprite;
	public float dropStart;
	[Range(0.0f, 1.0f)]
	public float dropPcent;
	public bool resetPosFin = false;
	public bool _isTriggerring = false;
	public Coroutine coPopUp = null;
	public UISprite grow;
	private GameObject _growForHighlight;
	public UITexture flashTex;
	public BlockFlash flash;
	public Coroutine coFade;
	public GameObject boomReady;
	public BlockLock blockLock;
	private UILabel lb_order;
	protected int[,] _lineFlipArray = new int[,] 
		{
			{1, 1, -1, -1, -1},
			{1, 1, 1, -1, -1},
			{1, 1, 1, -1, -1},
			{1, 1, 1, 1, 1},
			{-1, -1, 1, 1, 1},
			{-1, -1, -1, 1, 1},
			{-1, -1, 1, 1, 1}
		};
	private bool canCheckBlockFlip = true;
	
	public static string GetBlockName(BlockType type)
	{
		switch (type)
		{
			case BlockType.COLOR_RED:
				return Localization.Get("pet_fire");
			case BlockType.COLOR_BLUE:
				return Localization.Get("pet_water"); 
			case BlockType.COLOR_GREEN:
				return Localization.Get("pet_wind");
			case BlockType.COLOR_YELLOW:
				return Localization.Get("pet_storm");
			case BlockType.COLOR_DARK:
				return Localization.Get("pet_dark");
			default:
				return string.Empty;;
		}
	}

	/// <summary>
	/// Maps a rune id to its localization key. Ids 1–4 and 51–54 give the same four element names.
	/// Ids 5 and 7 give different "all" keys. Any id not listed returns an empty string.
	/// </summary>
	public static string GetRuneNameA(int id)
	{
		switch ( id )
		{
			case 1 :
				return Localization.Get("rune_fire");
			case 2 :
				return Localization.Get("rune_water"); 
			case 3 :
				return Localization.Get("rune_wind");
			case 4 :
				return Localization.Get("rune_storm");
			case 51 :
				return Localization.Get("rune_fire");
			case 52 :
				return Localization.Get("rune_water");
			case 53 :
				return Localization.Get("rune_wind");
			case 54 :
				return Localization.Get("rune_storm");
			case 55 :
				return Localization.Get("rune_one");
			case 5 :
				return Localization.Get("rune_all_basic");
			case 7 :
				return Localization.Get("rune_all");
			case 9 :
				return Localization.Get("rune_heal");
			case 10 :
				return Localization.Get("rune_heal_m");
			case 11 :
				return Localization.Get("rune_heal_l");
			case 12 :
				return Localization.Get("rune_line");
			case 13 :
				return Localization.Get("rune_line_m");
			case 14 :
				return Localization.Get("rune_line_l");
			case 15 :
				return Localization.Get("rune_magic");
			case 16 :
				return Localization.Get("rune_magic_m");
			case 17 :
				return Localization.Get("rune_magic_l");
			case 21 :
				return Localization.Get("rune_bomb");
			case 32 :
				return Localization.Get("rune_bomb_m");
			case 22 :
				return Localization.Get("rune_bomb_l");
			case 37 :
				return Localization.Get("rune_water_except");
			case 38 :
				return Localization.Get("rune_fire_except");
			case 39 :
				return Localization.Get("rune_wind_except");
			case 40 :
				return Localization.Get("rune_storm_except");
			case 41 :
				return Localization.Get("rune_lv1_except");
			default :
				return string.Empty;
		}
	}

	/// <summary>
	/// Unlike GetRuneNameA, this has no cases for 5, 7 or the "except" ids 37–41, so those return
	/// empty. It does add 34.
	/// </summary>
	public static string GetRuneNameB(int id)
	{
		switch ( id )
		{
			case 1 :
			case 51 :
				return Localization.Get("rune_fire");
			case 2 :
			case 52 :
				return Localization.Get("rune_water"); 
			case 3 :
			case 53 :
				return Localization.Get("rune_wind");
			case 4 :
			case 54 :
				return Localization.Get("rune_storm");
			case 55 :
				return Localization.Get("rune_one");
				
			case 9 :
				return Localization.Get("rune_heal");
			case 10 :
				return Localization.Get("rune_heal_m");
			case 11 :
				return Localization.Get("rune_heal_l");
			case 12 :
				return Localization.Get("rune_line");
			case 13 :
				return Localization.Get("rune_line_m");
			case 14 :
				return Localization.Get("rune_line_l");
			case 15 :
				return Localization.Get("rune_magic");
			case 16 :
				return Localization.Get("rune_magic_m");
			case 17 :
				return Localization.Get("rune_magic_l");
			case 21 :
				return Localization.Get("rune_bomb");
			case 32 :
				return Localization.Get("rune_bomb_m");
			case 22 :
				return Localization.Get("rune_bomb_l");
			
			case 34 :
				return Localization.Get("rune_death");
			default :
				return string.Empty;
		}
	}

	/// <summary>
	/// Names only the element, "all" and "except" runes. Ids 5 and 7 share "rune_all". Every other
	/// id, including the heal, line, magic and bomb ids, returns an empty string.
	/// </summary>
	public static string GetRuneName(int r)
	{
		string name = string.Empty;
		switch ( r )
		{
		case 1:
		case 51:
			name = Localization.Get("rune_fire");
			break;
		case 2:
		case 52:
			name = Localization.Get("rune_water");
			break;
		case 3:
		case 53:
			name = Localization.Get("rune_wind");
			break;
		case 4:
		case 54:
			name = Localization.Get("rune_storm");
			break;
		case 5:
		case 7:
			name = Localization.Get("rune_all");
			break;
		case 37:
			name = Localization.Get("rune_water_except");
			break;
		case 38:
			name = Localization.Get("rune_fire_except");
			break;
		case 39:
			name = Localization.Get("rune_wind_except");
			break;
		case 40:
			name = Localization.Get("rune_storm_except");
			break;
			
		}
		return name;
	}
	
	public bool IsHihglightedForUserGuide
	{
		get { return _isHihglightedForUserGuide; }
	}
	
	/// <summary>
	/// The setter writes to _editingIndicator, which is created in Start. Setting it before Start
	/// has run finds no indicator.
	/// </summary>
	public bool CanEdit
	{
		get { return _canEdit; }
		set
		{
			_canEdit = value;
			if (_canEdit)
			{
				// change editing indicator to enabled one
				_editingIndicator.spriteName = "block_exchange_on";
				_editingIndicator.width = 120;
				_editingIndicator.height = 108;
				
			}
			else
			{
				// change editing indicator to disabled one
				_editingIndicator.spriteName = "block_exchange_off";
				_editingIndicator.width = 103;
				_editingIndicator.height = 92;
			}
		}
	}
	
	public UISprite EditingIndicator
	{
		get { return _editingIndicator; }
	}
	
	/// <summary>
	/// Builds a letter plus grid coordinates. For example, a red block at posGrid (2,5) gives
	/// "R(2,5)". Types without a case, such as COLOR_DARK, give an empty letter, as in "(2,5)".
	/// </summary>
	public override string ToString()
	{
		string s = string.Empty;
		switch ((BlockType) _type)
		{
			case BlockType.COLOR_RED:
				s = "R";
				break;
			case BlockType.COLOR_BLUE:
				s = "B";
				break;
			case BlockType.COLOR_GREEN:
				s = "G";
				break;
			case BlockType.COLOR_YELLOW:
				s = "Y";
				break;
			case BlockType.MATCHED_1LINE:
			case BlockType.MATCHED_2LINES:
			case BlockType.MATCHED_3LINES:
				s = "L";
				break;	
			case BlockType.MATCHED_BOMB1:
			case BlockType.MATCHED_BOMB2:
			case BlockType.MATCHED_BOMB3:
				s = "O";
				break;	
			case BlockType.MATCHED_HEAL1:
			case BlockType.MATCHED_HEAL2:
			case BlockType.MATCHED_HEAL3:
				s = "H";
				break;		
			case BlockType.MATCHED_THUNDER1:
			case BlockType.MATCHED_THUNDER2:
			case BlockType.MATCHED_THUNDER3:
				s = "T";
				break;			
		}
		return string.Format("{0}({1},{2})", s, posGrid.x, posGrid.y);
	}

	/// <summary>
	/// Flattens the grid position into one index using a row width of 7. For example, posGrid (3,2)
	/// gives 2*7+3 = 17.
	/// </summary>
	public int PosValue()
	{
		return posGrid.y * 7 + posGrid.x;
	}
	
	/// <summary>
	/// Caches the sprite and its starting sprite name. touchDown, touchUp and Start reapply that
	/// name later.
	/// </summary>
	private void Awake()
	{
		_sprite = GetComponent<UISprite>();
		
		spriteName = _sprite.spriteName;
	}

	/// <summary>
	/// Runs after Awake, so spriteName is already set when grow copies it. The editing indicator is
	/// loaded, parented and reset to identity scale and zero offset under this block.
	/// </summary>
	protected void Start()
	{
		if (grow != null)
		{
			grow.spriteName = spriteName;
		}
		
		// editing indicator
		GameObject indicator = Instantiate(Resources.Load("Prefabs/PuzzleGame/Blocks/BlockEditingIndicator") as GameObject) as GameObject;
		indicator.transform.parent = gameObject.transform;
		indicator.transform.localScale = Vector3.one;
		indicator.transform.localPosition = Vector3.zero;
		_editingIndicator = indicator.GetComponent<UISprite>();
	}
	
	/// <summary>
	/// The coordinate maps are indexed row first, [y, x]. Both stay in step with the x and y
	/// fields.
	/// </summary>
	public void SetPosition(int x, int y)
	{
		_posInBoard = new Vector2(x, y);
		this.x = x;
		this.y = y;
		
		posGrid = BlockCoordinate.GridMap[y, x];
		posHex = BlockCoordinate.HexMap[y, x];
	}

	public bool isAnimation()
	{
		return _isAnimation;
	}

	/// <summary>
	/// With animation on and the object active, any running pop coroutine is stopped before a new
	/// one starts, so two never fight over the scale. The pop is skipped while the lock is a
	/// LockHide. Without animation, the current scale is saved in _scale so touchUp can restore it.
	/// </summary>
	public void touchDown()
	{
		GetComponent<UISprite>().spriteName = spriteName;
		if (animatePopUp && gameObject.activeInHierarchy)
		{
			if (coPopUp != null)
			{
				StopCoroutine(coPopUp);
			}
			SoundManger.PlaySound(SoundManger.SoundEffectType.battle_connet_new_rune);
			if (blockLock == null || !(blockLock is LockHide))
			{
				coPopUp = StartCoroutine(PopUp());
			}
		}
		else
		{
			_scale = transform.localScale;
			transform.localScale = new Vector2(popScale, popScale);
		}
		isSeleced = true;
	}

	/// <summary>
	/// In the non-animated path, _scale.x of 0 means touchDown never saved a scale. The current
	/// scale is then kept instead of collapsing to zero.
	/// </summary>
	public void touchUp()
	{
		_sprite.spriteName = spriteName;
		if (animatePopUp && gameObject.activeInHierarchy)
		{
			if (coPopUp != null)
			{
				StopCoroutine(coPopUp);
			}
			coPopUp = StartCoroutine(PopDown());
		}
		else
		{
			if (_scale.x == 0)
			{
				_scale = transform.localScale;
			}
			transform.localScale = new Vector2(_scale.x, _scale.y);
		}
		isSeleced = false;
	}

	/// <summary>
	/// Drives the drop started by moveTo. Progress is elapsed time over dropDur, clamped to 0–1. On
	/// the first drop the alpha reaches full at 20% progress, because of the ×5. On the finishing
	/// frame the block is placed 0.1 above _moveTo, and the next frame's resetPosFin branch moves
	/// it back down. OnDropDown is cleared after it is invoked, so it fires once per drop.
	/// </summary>
	private void Update()
	{
		if (resetPosFin)
		{
			transform.localPosition = transform.localPosition - new Vector3(0f, 0.1f, 0f);
			resetPosFin = false;
		}
		if (IsPaused || dropFin)
		{
			return;
		}
		dropPcent = Mathf.Clamp01((Time.time - dropStart) / dropDur);
		dropFin = dropPcent.CompareTo(1f) >= 0;
		transform.localPosition = Vector3.Lerp(_moveFrom, _moveTo, dropPcent);
		if (firstDrop)
		{
			_sprite.alpha = Mathf.Clamp01(dropPcent * 5);
		}
		checkLine1Flip();
		if (!dropFin)
		{
			return;
		}
		transform.localPosition = _moveTo;
		_isAnimation = false;
		firstDrop = false;
		resetPosFin = true;
		transform.localPosition = transform.localPosition + new Vector3(0f, 0.1f, 0f);
		if (OnDropDown == null)
		{
			return;
		}
		OnDropDown();
		OnDropDown = null;
	}

	public void checkLine1Flip()
	{
	}
	
	/// <summary>
	/// Grows the block, flips the sprite at 0.15 s while it is enlarged, then shrinks it back. At
	/// the end it sets canCheckBlockFlip again.
	/// </summary>
	private IEnumerator flipSpriteAnimation(bool isFlip)
	{
		CommonMethod.scaleTo(this.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.5f, 0.1f, UITweener.Style.Once, UITweener.Method.EaseIn);
		yield return new WaitForSeconds(0.15f);
		_sprite.flip = (isFlip) ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
		CommonMethod.scaleTo(this.gameObject, new Vector3(1f, 1f, 1f), 0.5f, 0f, UITweener.Style.Once, UITweener.Method.EaseOut);
		yield return new WaitForSeconds(0.15f);
		canCheckBlockFlip = true;
	}

	public void moveToX(float x, float dropMulti = 1f)
	{
		moveTo(new Vector2(x, transform.localPosition.y), dropMulti);
	}

	public void moveToY(float y, float dropMulti = 1f)
	{
		moveTo(new Vector2(transform.localPosition.x, y), dropMulti);
	}

	/// <summary>
	/// Duration scales with vertical distance only: 0.4 s per 5 rows of 89 units, divided by
	/// dropMulti. For example, a 445-unit drop with dropMulti 1 gives 445/89/5*0.4 = 0.4 s, and
	/// dropMulti 2 halves that to 0.2 s. A purely horizontal move gives a duration of 0.
	/// </summary>
	public void moveTo(Vector2 vec, float dropMulti)
	{
		_moveFrom = transform.localPosition;
		_moveTo = new Vector3(vec.x, vec.y, 10f);
		_isAnimation = true;
		float grid_height = 89f;
		float nominal_drop_grid = 5;
		dropStart = Time.time;
		dropDur = Mathf.Abs(vec.y - transform.localPosition.y) / grid_height / nominal_drop_grid * 0.4f / dropMulti;
		dropPcent = 0f;
		dropFin = false;
	}
	
	/// <summary>
	/// Blocks that are triggering or already triggered always get the enabled colours, even when
	/// enabled is false. IsEnabled still takes the passed value. A fade stops any earlier fade
	/// first. The Spine skeleton, if a child has one, is tinted 0.5 grey instead of the sprite's
	/// 0.3.
	/// </summary>
	public void setEnabled(bool enabled, bool withFade = false)
	{
		if (enabled || this._isTriggerring || this.isTriggerred)
		{
			if (withFade)
			{
				if (coFade != null)
				{
					StopCoroutine(coFade);
				}
				coFade = StartCoroutine(FadeTo(colorDisable, Color.white));
			}
			else
			{
				_sprite.color = Color.white;
			}
			
			Spine.Unity.SkeletonAnimation component = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
			if (component != null)
			{
				component.skeleton.SetColor(Color.white);
			}
		}
		else
		{
			if (withFade)
			{
				if (coFade != null)
				{
					StopCoroutine(coFade);
				}
				coFade = StartCoroutine(FadeTo(Color.white, colorDisable));
			}
			else
			{
				_sprite.color = new Color(0.3f, 0.3f, 0.3f, 1f);
			}
			
			Spine.Unity.SkeletonAnimation component = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
			if (component != null)
			{
				component.skeleton.SetColor(new Color(0.5f, 0.5f, 0.5f, 1f));
			}
		}
		IsEnabled = enabled;
	}

	/// <summary>
	/// Fades from whatever colour the sprite has now, by delegating to the two-colour overload.
	/// </summary>
	private IEnumerator FadeTo(Color to)
	{
		var from = _sprite.color;
		yield return StartCoroutine(FadeTo(from, to));
	}
	
	/// <summary>
	/// Lerps the sprite colour over 0.2 s and yields at the end of each frame. The loop ends on the
	/// frame t reaches 1, so the final colour is exactly the target.
	/// </summary>
	private IEnumerator FadeTo(Color from, Color to)
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		
		float dur = 0.2f;
		float start = Time.time;
		float t = 0;
		while (t.CompareTo(1f) < 0)
		{
			t = Mathf.Clamp01((Time.time - start) / dur);
			_sprite.color = Color.Lerp(from, to, t);
			yield return eof;
		}
	}
	
	/// <summary>
	/// The base colour codes are 1 red, 2 blue, 3 yellow and 4 green. Note that yellow is 3 and
	/// green is 4.
	/// </summary>
	public bool isBaseBlock()
	{
		return (isRed() || isBlue() || isGreen() || isYellow());
	}

	public bool isRed()
	{
		return (_type == 1);
	}

	public bool isBlue()
	{
		return (_type == 2);
	}

	public bool isGreen()
	{
		return (_type == 4);
	}

	public bool isYellow()
	{
		return (_type == 3);
	}

	/// <summary>
	/// Special blocks are the 2xx codes grouped by tens: 21x line, 22x bomb, 23x heal and 24x
	/// thunder. The last digit is checked as 1–3.
	/// </summary>
	public bool isSpecialBlock()
	{
		return (isLine() || isBomb() || isThunder() || isHeal());
	}

	public bool isLine()
	{
		return (isLine1() || isLine2() || isLine3());
	}

	public bool isLine1()
	{
		return (_type == 211);
	}

	public bool isLine2()
	{
		return (_type == 212);
	}

	public bool isLine3()
	{
		return (_type == 213);
	}

	public bool isBomb()
	{
		return (isBomb1() || isBomb2() || isBomb3());
	}

	public bool isBomb1()
	{
		return (_type == 221);
	}

	public bool isBomb2()
	{
		return (_type == 222);
	}

	public bool isBomb3()
	{
		return (_type == 223);
	}

	public bool isThunder()
	{
		return (isThunder1() || isThunder2() || isThunder3());
	}

	public bool isThunder1()
	{
		return (_type == 241);
	}

	public bool isThunder2()
	{
		return (_type == 242);
	}

	public bool isThunder3()
	{
		return (_type == 243);
	}

	public bool isHeal()
	{
		return (isHeal1() || isHeal2() || isHeal3());
	}

	public bool isHeal1()
	{
		return (_type == 231);
	}

	public bool isHeal2()
	{
		return (_type == 232);
	}

	public bool isHeal3()
	{
		return (_type == 233);
	}

	public bool isDeath()
	{
		return (_type == 401);
	}

	public bool isIce()
	{
		return (_type == 411);
	}

	/// <summary>
	/// Any code above 400 counts, so both isDeath (401) and isIce (411) blocks are enemy blocks.
	/// </summary>
	public bool isEnemyBlock()
	{
		if (_type > 400)
			return true;
		return false;
	}
	
	/// <summary>
	/// Returns 0 for non-special blocks and for any special code not in the three lists.
	/// </summary>
	public int SpecialBlockLevel()
	{
		if (isSpecialBlock())
		{
			if (_type == 201 || _type == 211 || _type == 221 || _type == 241 || _type == 231)
				return 1;
			else if (_type == 212 || _type == 242 || _type == 232)
				return 2;
			else if (_type == 213 || _type == 223 || _type == 243 || _type == 233)
				return 3;
			
			return 0;
		}
		return 0;
	}
	
	public static readonly BlockType[] Lv1SpecialBlocks = new BlockType[] { BlockType.MATCHED_BOMB1, BlockType.MATCHED_THUNDER1, BlockType.MATCHED_1LINE };
	public static readonly BlockType[] Lv2SpecialBlocks = new BlockType[] {BlockType.MATCHED_2LINES, BlockType.MATCHED_THUNDER2};
	
	/// <summary>
	/// Two stages: over 0.1 s the scale overshoots to popScale+0.05, then over 0.05 s it settles to
	/// popScale. With the default 1.1 this is 1 → 1.15 → 1.1. The grow glow fades in to growValue
	/// during the first stage.
	/// </summary>
	public IEnumerator PopUp()
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		float start = Time.time;
		float dur = 0.1f;
		float t = 0;
		var from = Vector3.one;
		var to = Vector3.one * (popScale + 0.05f);
		var final = Vector3.one * popScale;
		if (grow != null)
		{
			grow.gameObject.SetActive(true);
		}
		while (t.CompareTo(1f) < 0)
		{
			t = Mathf.Clamp01((Time.time - start) / dur);
			transform.localScale = Vector3.Lerp(from, to, t);
			if (grow != null)
			{
				grow.alpha = Mathf.Lerp(0f, growValue, t);
			}
			yield return eof;
		}
		start = Time.time;
		dur = 0.05f;
		t = 0;
		while (t.CompareTo(1f) < 0)
		{
			t = Mathf.Clamp01((Time.time - start) / dur);
			transform.localScale = Vector3.Lerp(to, final, t);
			yield return eof;
		}
	}
	
	/// <summary>
	/// Resumes from the current scale instead of snapping. For example, with popScale 1.1 and a
	/// current z-scale of 1.05, InverseLerp gives t = 0.5. The start time is then moved back 0.05
	/// s, so only half of the 0.1 s remains. The scale is forced to one and the glow is hidden at
	/// the end.
	/// </summary>
	public IEnumerator PopDown()
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		var from = Vector3.one * popScale;
		var to = Vector3.one;
		float dur = 0.1f;
		float t = Mathf.Clamp01(Mathf.InverseLerp(from.z, to.z, transform.localScale.z));
		float start = Time.time - dur * t;
		while (t.CompareTo(1f) < 0)
		{
			t = Mathf.Clamp01((Time.time - start) / dur);
			transform.localScale = Vector3.Lerp(from, to, t);
			if (grow != null)
			{
				grow.alpha = Mathf.Lerp(growValue, 0f, t);
			}
			yield return eof;
		}
		transform.localScale = to;
		if (grow != null)
		{
			grow.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Returns the block to its initial per-use state. dropFin is set false here, so Update starts
	/// lerping as soon as the block is unpaused, using whatever _moveFrom and _moveTo hold.
	/// Coroutines are stopped before coPopUp is cleared, so no pop can keep running against the
	/// reset scale.
	/// </summary>
	public void StackReset()
	{
		StopAllCoroutines();
		onBoard = false;
		isSeleced = false;
		_dieAfterAnim = false;
		isSeleced = false;
		isStacked = false;
		CanDestroy = true;
		CanSelect = true;
		IsEnabled = true;
		IsPaused = false;
		OnDropDown = null;
		isTriggerred = false;
		_isTriggerring = false;
		_isAnimation = false;
		firstDrop = true;
		dropFin = false;
		resetPosFin = false;
		coPopUp = null;
		transform.localScale = Vector3.one;
		BoomReady(false);
		if (grow != null)
		{
			grow.gameObject.SetActive(false);
		}
		if (_sprite != null)
		{
			_sprite.color = Color.white;
		}
		if (EditingIndicator != null)
		{
			EditingIndicator.gameObject.SetActive(false);
		}
		blockLock = null;
	}

	/// <summary>
	/// Keeps the glow and flash overlays the same size as the main sprite.
	/// </summary>
	internal void SetSize(int w, int h)
	{
		_sprite.width = w;
		_sprite.height = h;
		if (grow != null)
		{
			grow.width = w;
			grow.height = h;
		}
		if (flash != null)
		{
			flashTex.width = w;
			flashTex.height = h;
		}
	}
	
	public void Flash()
	{
		if (flashTex != null)
		{
			flashTex.gameObject.SetActive(true);
			flash.Flash();
		}
	}
	
	/// <summary>
	/// Shows or hides the boom-ready object and plays or stops every particle system under it.
	/// </summary>
	public void BoomReady(bool ready)
	{
		if (boomReady != null)
		{
			boomReady.SetActive(ready);
			var pars = boomReady.GetComponentsInChildren<ParticleSystem>();
			foreach (var par in pars)
			{
				if (ready)
				{
					par.Play();
				}
				else
				{
					par.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Forces the sprite alpha to 1 in both cases. Turning the highlight on clones grow, which must
	/// be set. The clone's alpha ping-pongs toward 0 over 0.5 s. Turning it off destroys the clone.
	/// </summary>
	public void SetHighlightForUserGuide(bool flag)
	{
		_isHihglightedForUserGuide = flag;
		
		UISprite sprite = GetComponent<UISprite>();
		Color spriteColor = sprite.color;
		spriteColor.a = 1.0f;
		sprite.color = spriteColor;
		
		if (flag)
		{
			_growForHighlight = Instantiate(grow.gameObject);
			_growForHighlight.transform.parent = gameObject.transform;
			_growForHighlight.transform.localScale = Vector3.one;
			_growForHighlight.transform.localPosition = Vector3.zero;
			_growForHighlight.SetActive(true);
			_highlightAnimationTweener = TweenAlpha.Begin(_growForHighlight, 0.5f, 0.0f);
			_highlightAnimationTweener.style = UITweener.Style.PingPong;
			_highlightAnimationTweener.method = UITweener.Method.EaseIn;
		}
		else
		{
			_highlightAnimationTweener = null;
			Destroy(_growForHighlight);
		}
	}
	
	[ContextMenu("BoomReady")]
	public void PlayBoomReady()
	{
		BoomReady(true);
	}

	/// <summary>
	/// Creates the label once, on first call, and reuses it afterwards, updating only its colour
	/// and text.
	/// </summary>
	public void setupLabel(string text, Color textColor)
	{
		if (lb_order == null)
		{
			lb_order = NGUITools.AddWidget<UILabel>(gameObject);
			lb_order.fontSize = 40;
			lb_order.applyGradient = false;
			lb_order.effectStyle = UILabel.Effect.Outline;
		}
		lb_order.color = textColor;
		lb_order.text = text;
	}
}
