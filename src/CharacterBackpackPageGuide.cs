/*
 * Page subclass whose appearance step only runs the base page's.
 */
using MUKit;
using UnityEngine;

public class CharacterBackpackPageGuide : CharacterBackpackPage
{
	private GameObject _fingerObj;

	public override void didAppear()
	{
		base.didAppear();
	}
}
