/*
 * Extends the NGUI label so that emoji in its text are drawn as atlas sprites. Setting text
 * destroys the previous sprites and starts SetUITextThatHasEmoji, which swaps each recognised
 * emoji for the placeholder character emSpace and shows that string. After two end-of-frame waits,
 * it places one sprite cloned from UIEmojiWrapper over each placeholder. EmojiToSpriteName and
 * SpriteNameToEmoji are fixed lookup tables between emoji strings and sprite names. The wrapper's
 * template must have been built from emAtlas, which OnStart does, or no sprites appear.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIEmojiLabel : UILabel
{
	public UIAtlas emAtlas;
	private string original = string.Empty;
	/// <summary>
	/// Placeholder printed wherever a sprite goes; its glyph width sets the sprite size.
	/// </summary>
	private readonly char emSpace = '\u2001';
	/// <summary>
	/// Sprites created for the current text; TextChanged destroys them before the next text is laid
	/// out.
	/// </summary>
	private List<GameObject> mEmojiList = new List<GameObject>();
	/// <summary>
	/// The running layout coroutine, kept so that a newer text can stop it.
	/// </summary>
	private Coroutine mEmojiRoutine;

	/// <summary>
	/// pos is the placeholder's index in the displayed string, and emoji is the sprite name.
	/// </summary>
	private class PosStringTuple
	{
		public int pos;
		public string emoji;
	}

	protected override void OnStart()
	{
		base.OnStart();
		// The wrapper rebuilds its template only when emAtlas differs from the atlas it already
		// holds.
		UIEmojiWrapper.Instance.Init(emAtlas);
	}

	public override string text
	{
		get
		{
			return base.text;
		}
		set
		{
			// An empty value only clears when there was text.
			if (mText == value) return;

			if (string.IsNullOrEmpty(value))
			{
				if (!string.IsNullOrEmpty(mText))
				{
					mText = "";
					MarkAsChanged();
					TextChanged();
					ProcessAndRequest();
				}
			}
			else if (mText != value)
			{
				mText = value;
				MarkAsChanged();
				// TextChanged reads this.text, so mText must be assigned first.
				TextChanged();
				ProcessAndRequest();
			}

			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	public void TextChanged()
	{
		// Each sprite is hidden and unparented before Destroy because Unity destroys objects only
		// at the end of the frame, and until then they would still show under the label.
		foreach (GameObject o in mEmojiList)
		{
			o.SetActive(false);
			o.transform.parent = null;
			Destroy(o);
		}
		mEmojiList.Clear();

		// Coroutines run only in play mode; in the editor the raw text stays as set.
		if (Application.isPlaying)
		{
			// Stopping the old routine keeps it from attaching sprites for text that has since
			// changed.
			if (mEmojiRoutine != null) StopCoroutine(mEmojiRoutine);
			mEmojiRoutine = StartCoroutine(SetUITextThatHasEmoji(this.text));
		}
	}

	public static bool HasEmoji(string inputString)
	{
		// True when the whole input is an "emoji_" name longer than six characters, or when any
		// window of two UTF-16 units maps to a sprite. Table entries that are a single unit are
		// not tested, and inputs shorter than two units give false.
		bool TestHaveEmoji = false;
		int CountTime = 0;
		if (inputString.Length > 6)
		{
			if (inputString.Substring(0, 6) == "emoji_")
				TestHaveEmoji = true;
		}
		while (TestHaveEmoji == false && CountTime < inputString.Length - 1)
		{
			TestHaveEmoji |= !string.IsNullOrEmpty(EmojiToSpriteName(inputString.Substring(CountTime, 2)));
			CountTime++;
		}
		return TestHaveEmoji;
	}

	public IEnumerator SetUITextThatHasEmoji(string inputString)
	{
		List<PosStringTuple> emojiReplacements = new List<PosStringTuple>();
		// Receives the text actually shown, with one emSpace per emoji.
		StringBuilder displayText = new StringBuilder();

		// An input longer than six characters starting with "emoji_" makes the whole input one
		// sprite name: the label prints a single placeholder and the sprite takes the input as its name.
		if (inputString.Length > 6 && inputString.Substring(0, 6) == "emoji_")
		{
			var emoji = new PosStringTuple();
			emoji.pos = displayText.Length;
			emoji.emoji = inputString;
			emojiReplacements.Add(emoji);

			displayText.Append(emSpace);
		}
		else
		{
			string foundEmoji = string.Empty;
			// Example: "a😀b" copies 'a', matches the two-unit emoji at index 1 and writes emSpace
			// at display index 1, then copies 'b'. This gives a three-character display string
			// with one replacement at pos 1.
			for (int pos = 0; pos < inputString.Length;)
			{
				PosStringTuple _emoji = null;
				// Two units are tried first so that emoji stored as surrogate pairs match; the
				// last unit of the input can only be tried alone.
				int len = pos == inputString.Length - 1 ? 1 : 2;
				foundEmoji = EmojiToSpriteName(inputString.Substring(pos, len));
				if (string.IsNullOrEmpty(foundEmoji) && len == 2)
				{
					len = 1;
					foundEmoji = EmojiToSpriteName(inputString.Substring(pos, 1));
				}
				if (!string.IsNullOrEmpty(foundEmoji))
				{
					_emoji = new PosStringTuple();
					_emoji.pos = displayText.Length;
					_emoji.emoji = foundEmoji;
				}
				if (_emoji != null)
				{
					emojiReplacements.Add(_emoji);
					displayText.Append(emSpace);
					// Skips the units of the match. Unmatched input is copied one unit at
					// a time.
					pos += len;
				}
				else
				{
					displayText.Append(inputString.Substring(pos, 1));
					++pos;
				}
			}
		}

		// base.text goes to UILabel's own setter, so this placeholder string does not reach this
		// class's setter and restart the routine.
		base.text = displayText.ToString();

		yield return new WaitForEndOfFrame();

		UIEmojiWrapper instance = UIEmojiWrapper.Instance;
		List<UISprite> sprites = new List<UISprite>();

		// A null entry is kept when the wrapper has no template, so sprites[i] still lines up with
		// emojiReplacements[i].
		for (int i = 0; i < emojiReplacements.Count; ++i)
		{
			GameObject attachment = instance.GetEmoji();
			if (attachment != null)
			{
				// Clones stay hidden until they are sized and placed.
				attachment.SetActive(false);
				attachment.transform.parent = this.transform;
				attachment.transform.Reset();
				sprites.Add(attachment.GetComponent<UISprite>());
				mEmojiList.Add(attachment);
			}
			else
			{
				sprites.Add(null);
			}
		}
		yield return new WaitForEndOfFrame();

		int emojiPosition = 0;
		UISprite emojiPrefab = null;
		for (int i = 0; i < emojiReplacements.Count; i++)
		{
			if (sprites[i] != null)
			{
				emojiPrefab = sprites[i];
				emojiPosition = emojiReplacements[i].pos;
				Vector3 pos = Vector3.zero;
				// Reads the first vertex of the placeholder's quad, assuming four vertices per
				// character; with fewer vertices the sprite stays at the label origin.
				if (geometry.verts.size > emojiPosition * 4)
				{
					pos = geometry.verts[emojiPosition * 4];
				}

				NGUIText.dynamicFont = trueTypeFont;
				// The placeholder must be in the font texture before GetGlyphWidth can measure it.
				NGUIText.dynamicFont.RequestCharactersInTexture(new string(emSpace, 1), fontSize, fontStyle);
				int sz = Mathf.RoundToInt(NGUIText.GetGlyphWidth(emSpace, emojiPosition > 0 ? mPrintedSize : 0));
				// A zero or negative width falls back to the printed font size, so the sprite is
				// square at that size.
				if (sz <= 0) sz = mPrintedSize;
				// Cleared so that NGUIText is not left pointing at this label's font.
				NGUIText.dynamicFont = null;

				emojiPrefab.gameObject.SetActive(true);
				// The GameObject takes the sprite name too, which for an "emoji_" input is the
				// whole input string.
				emojiPrefab.name = emojiPrefab.spriteName = emojiReplacements[i].emoji;
				// One depth above the label, so the sprite draws over its placeholder.
				emojiPrefab.depth = depth + 1;
				emojiPrefab.width = sz;
				emojiPrefab.height = sz;
				// z is dropped; the wrapper's bottom-left pivot puts the sprite's corner on that
				// vertex.
				emojiPrefab.transform.localPosition = new Vector3(pos.x, pos.y);
				emojiPrefab.UpdateVisibility(true, true);
			}
		}
	}

	/// <summary>
	/// Exact-match table on one emoji string; anything else, including surrounding text, returns an
	/// empty string, which callers test with IsNullOrEmpty.
	/// </summary>
	static public string EmojiToSpriteName(string v)
	{
		switch (v)
		{
			case "😀":
				return "1F600";
			case "😁":
				return "1F601";
			case "😂":
				return "1F602";
			case "🤣":
				return "1F923";
			case "😃":
				return "1F603";
			case "😄":
				return "1F604";
			case "😅":
				return "1F605";
			case "😆":
				return "1F606";
			case "😉":
				return "1F609";
			case "😊":
				return "1F60A";
			case "😋":
				return "1F60B";
			case "😎":
				return "1F60E";
			case "😍":
				return "1F60D";
			case "😘":
				return "1F618";
			case "😗":
				return "1F617";
			case "😙":
				return "1F619";
			case "😚":
				return "1F61A";
			case "☺":
				return "263A";
			case "🙂":
				return "1F642";
			case "🤗":
				return "1F917";
			case "🤩":
				return "1F929";
			case "🤔":
				return "1F914";
			case "🤨":
				return "1F928";
			case "😐":
				return "1F610";
			case "😑":
				return "1F611";
			case "😶":
				return "1F636";
			case "🙄":
				return "1F644";
			case "😏":
				return "1F60F";
			case "😣":
				return "1F623";
			case "😥":
				return "1F625";
			case "😮":
				return "1F62E";
			case "🤐":
				return "1F910";
			case "😯":
				return "1F62F";
			case "😪":
				return "1F62A";
			case "😫":
				return "1F62B";
			case "😴":
				return "1F634";
			case "😌":
				return "1F60C";
			case "😛":
				return "1F61B";
			case "😜":
				return "1F61C";
			case "😝":
				return "1F61D";
			case "🤤":
				return "1F924";
			case "😒":
				return "1F612";
			case "😓":
				return "1F613";
			case "😔":
				return "1F614";
			case "😕":
				return "1F615";
			case "🙃":
				return "1F643";
			case "🤑":
				return "1F911";
			case "😲":
				return "1F632";
			case "☹":
				return "2639";
			case "🙁":
				return "1F641";
			case "😖":
				return "1F616";
			case "😞":
				return "1F61E";
			case "😟":
				return "1F61F";
			case "😤":
				return "1F624";
			case "😢":
				return "1F622";
			case "😭":
				return "1F62D";
			case "😦":
				return "1F626";
			case "😧":
				return "1F627";
			case "😨":
				return "1F628";
			case "😩":
				return "1F629";
			case "🤯":
				return "1F92F";
			case "😬":
				return "1F62C";
			case "😰":
				return "1F630";
			case "😱":
				return "1F631";
			case "😳":
				return "1F633";
			case "🤪":
				return "1F92A";
			case "😵":
				return "1F635";
			case "😡":
				return "1F621";
			case "😠":
				return "1F620";
			case "🤬":
				return "1F92C";
			case "😷":
				return "1F637";
			case "🤒":
				return "1F912";
			case "🤕":
				return "1F915";
			case "🤢":
				return "1F922";
			case "🤮":
				return "1F92E";
			case "🤧":
				return "1F927";
			case "😇":
				return "1F607";
			case "🤠":
				return "1F920";
			case "🤡":
				return "1F921";
			case "🤥":
				return "1F925";
			case "🤫":
				return "1F92B";
			case "🤭":
				return "1F92D";
			case "🧐":
				return "1F9D0";
			case "🤓":
				return "1F913";
			case "😈":
				return "1F608";
			case "👿":
				return "1F47F";
			case "👹":
				return "1F479";
			case "👺":
				return "1F47A";
			case "💀":
				return "1F480";
			case "☠":
				return "2620";
			case "👻":
				return "1F47B";
			case "👽":
				return "1F47D";
			case "👾":
				return "1F47E";
			case "🤖":
				return "1F916";
			case "💩":
				return "1F4A9";
			case "😺":
				return "1F63A";
			case "😸":
				return "1F638";
			case "😹":
				return "1F639";
			case "😻":
				return "1F63B";
			case "😼":
				return "1F63C";
			case "😽":
				return "1F63D";
			case "🙀":
				return "1F640";
			case "😿":
				return "1F63F";
			case "😾":
				return "1F63E";
			case "🙈":
				return "1F648";
			case "🙉":
				return "1F649";
			case "🙊":
				return "1F64A";
		}
		return string.Empty;
	}

	/// <summary>
	/// Reverse lookup from sprite name to emoji string; an unknown name returns an empty string.
	/// </summary>
	static public string SpriteNameToEmoji(string v)
	{
		switch (v)
		{
			case "1F600":
				return "😀";
			case "1F601":
				return "😁";
			case "1F602":
				return "😂";
			case "1F923":
				return "🤣";
			case "1F603":
				return "😃";
			case "1F604":
				return "😄";
			case "1F605":
				return "😅";
			case "1F606":
				return "😆";
			case "1F609":
				return "😉";
			case "1F60A":
				return "😊";
			case "1F60B":
				return "😋";
			case "1F60E":
				return "😎";
			case "1F60D":
				return "😍";
			case "1F618":
				return "😘";
			case "1F617":
				return "😗";
			case "1F619":
				return "😙";
			case "1F61A":
				return "😚";
			case "263A":
				return "☺";
			case "1F642":
				return "🙂";
			case "1F917":
				return "🤗";
			case "1F929":
				return "🤩";
			case "1F914":
				return "🤔";
			case "1F928":
				return "🤨";
			case "1F610":
				return "😐";
			case "1F611":
				return "😑";
			case "1F636":
				return "😶";
			case "1F644":
				return "🙄";
			case "1F60F":
				return "😏";
			case "1F623":
				return "😣";
			case "1F625":
				return "😥";
			case "1F62E":
				return "😮";
			case "1F910":
				return "🤐";
			case "1F62F":
				return "😯";
			case "1F62A":
				return "😪";
			case "1F62B":
				return "😫";
			case "1F634":
				return "😴";
			case "1F60C":
				return "😌";
			case "1F61B":
				return "😛";
			case "1F61C":
				return "😜";
			case "1F61D":
				return "😝";
			case "1F924":
				return "🤤";
			case "1F612":
				return "😒";
			case "1F613":
				return "😓";
			case "1F614":
				return "😔";
			case "1F615":
				return "😕";
			case "1F643":
				return "🙃";
			case "1F911":
				return "🤑";
			case "1F632":
				return "😲";
			case "2639":
				return "☹";
			case "1F641":
				return "🙁";
			case "1F616":
				return "😖";
			case "1F61E":
				return "😞";
			case "1F61F":
				return "😟";
			case "1F624":
				return "😤";
			case "1F622":
				return "😢";
			case "1F62D":
				return "😭";
			case "1F626":
				return "😦";
			case "1F627":
				return "😧";
			case "1F628":
				return "😨";
			case "1F629":
				return "😩";
			case "1F92F":
				return "🤯";
			case "1F62C":
				return "😬";
			case "1F630":
				return "😰";
			case "1F631":
				return "😱";
			case "1F633":
				return "😳";
			case "1F92A":
				return "🤪";
			case "1F635":
				return "😵";
			case "1F621":
				return "😡";
			case "1F620":
				return "😠";
			case "1F92C":
				return "🤬";
			case "1F637":
				return "😷";
			case "1F912":
				return "🤒";
			case "1F915":
				return "🤕";
			case "1F922":
				return "🤢";
			case "1F92E":
				return "🤮";
			case "1F927":
				return "🤧";
			case "1F607":
				return "😇";
			case "1F920":
				return "🤠";
			case "1F921":
				return "🤡";
			case "1F925":
				return "🤥";
			case "1F92B":
				return "🤫";
			case "1F92D":
				return "🤭";
			case "1F9D0":
				return "🧐";
			case "1F913":
				return "🤓";
			case "1F608":
				return "😈";
			case "1F47F":
				return "👿";
			case "1F479":
				return "👹";
			case "1F47A":
				return "👺";
			case "1F480":
				return "💀";
			case "2620":
				return "☠";
			case "1F47B":
				return "👻";
			case "1F47D":
				return "👽";
			case "1F47E":
				return "👾";
			case "1F916":
				return "🤖";
			case "1F4A9":
				return "💩";
			case "1F63A":
				return "😺";
			case "1F638":
				return "😸";
			case "1F639":
				return "😹";
			case "1F63B":
				return "😻";
			case "1F63C":
				return "😼";
			case "1F63D":
				return "😽";
			case "1F640":
				return "🙀";
			case "1F63F":
				return "😿";
			case "1F63E":
				return "😾";
			case "1F648":
				return "🙈";
			case "1F649":
				return "🙉";
			case "1F64A":
				return "🙊";
		}
		return string.Empty;
	}
}
