/*
 * Keeps one TabButton selected at a time. Start wires each button's click to ButtonDidClick and
 * can select defaultClickIndex; ButtonDidClick runs the optional veto check before switching tabs
 * and reporting the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabBar : MonoBehaviour
{
	public delegate void OnTabBarSelectedDelegate(int selectedIndex);

	public delegate bool OnTabBarSelectedCheck(int selectedIndex);

	public List<TabButton> TabBtns = new List<TabButton>();

	[SerializeField]
	public int defaultClickIndex;

	public bool isDefaultClick = true;

	public OnTabBarSelectedDelegate OnTabBarSelected;

	public OnTabBarSelectedCheck OnTabBarSelectedChecking;

	private void Start()
	{
		foreach (TabButton tabBtn in TabBtns)
		{
			tabBtn.OnTabButtonClick = ButtonDidClick;
		}
		// defaultClickIndex must be a valid index into TabBtns or this throws; isDefaultClick is
		// still true during the call, so the initial selection plays no sound.
		if (TabBtns.Count > 0 && isDefaultClick)
		{
			ButtonDidClick(TabBtns[defaultClickIndex]);
			isDefaultClick = false;
		}
	}

	public void ButtonDidClick(TabButton sender)
	{
		int num = TabBtns.IndexOf(sender);
		// A veto plays the click sound and leaves every tab unchanged; clicking the tab that is
		// already on does nothing.
		if (OnTabBarSelectedChecking != null && !OnTabBarSelectedChecking(num))
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		}
		else if (!sender.On)
		{
			sender.On = true;
			foreach (TabButton tabBtn in TabBtns)
			{
				if (tabBtn != sender)
				{
					tabBtn.On = false;
				}
			}
			if (OnTabBarSelected != null)
			{
				if (!isDefaultClick)
				{
					SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
				}
				OnTabBarSelected(num);
			}
		}
	}
}
