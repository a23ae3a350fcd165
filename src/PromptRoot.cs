/*
 * Builds and refreshes a row of prompt icons under a UITable from one or more prompt inspectors.
 * checkPrompt walks promptSystemTypeList, takes the pet or god inspector from the running game for
 * each entry, and keeps one icon list and one last-seen refresh version per entry in two parallel
 * lists. It rebuilds a slot's icons only when the inspector's version changed or an update is
 * forced. Nav-bar roots are then trimmed to a single GeneralAlert icon, and the table is
 * repositioned now and again at end of frame. The key and type from setupProperty are passed to
 * each inspector call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static PromptInspector;
using UnityEngine;

public class PromptRoot : MonoBehaviour
{
	public enum PromptRootType
	{
		NavBarPrompt,
		MultiTargetPrompt,
		SingleTargetPrompt,
		OwnedPrompt
	}

	[SerializeField]
	protected PromptRootType promptRootType;

	[SerializeField]
	protected GameObject promptIconPrefab;

	[SerializeField]
	protected List<PromptSystemType> promptSystemTypeList;

	[SerializeField]
	protected UITable promptTable;

	[SerializeField]
	protected bool isCheckPromptWhenStart = true;

	protected PromptType promptType;

	protected string key = "";

	/// <summary>
	/// Slot i holds the icons built for the i-th entry of promptSystemTypeList;
	/// currentRefreshVersionList is kept at the same length and index.
	/// </summary>
	protected List<List<Prompt>> promptSystemList = new List<List<Prompt>>();

	protected List<int> currentRefreshVersionList = new List<int>();

	private void Start()
	{
		if (isCheckPromptWhenStart)
		{
			// GetComponentsInChildren also returns the table's own transform, which is why the
			// loop skips it.
			Transform[] componentsInChildren = promptTable.GetComponentsInChildren<Transform>();
			foreach (Transform transform in componentsInChildren)
			{
				if (transform != promptTable.transform)
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
			checkPrompt(isForcedUpdate: true);
		}
	}

	private void Update()
	{
	}

	public void setupProperty(string key, PromptType promptType = PromptType.None)
	{
		this.key = key;
		this.promptType = promptType;
	}

	public void checkPrompt(bool isForcedUpdate = false)
	{
		// num indexes the per-system slots and advances for every listed system.
		// num2 is a running x offset shared by all systems.
		int num = 0;
		int num2 = 0;
		foreach (PromptSystemType promptSystemType in promptSystemTypeList)
		{
			PromptInspector promptInspector = null;
			switch (promptSystemType)
			{
			case PromptSystemType.PetPromptSys:
				promptInspector = MainGameController.RunningGame.petInspector;
				break;
			case PromptSystemType.GodPromptSys:
				promptInspector = MainGameController.RunningGame.godInspector;
				break;
			}
			if (promptInspector != null)
			{
				List<Prompt> list = null;
				// A new slot starts with version -1, which the version check compares against the
				// inspector's refreshVersion.
				if (promptSystemList.Count <= num)
				{
					list = new List<Prompt>();
					promptSystemList.Add(list);
					currentRefreshVersionList.Add(-1);
				}
				else
				{
					list = promptSystemList[num];
				}
				if (currentRefreshVersionList[num] != promptInspector.refreshVersion || isForcedUpdate)
				{
					currentRefreshVersionList[num] = promptInspector.refreshVersion;
					if (isForcedUpdate)
					{
						// Only a forced update asks the inspector to re-check this key before the
						// prompt list is read.
						promptInspector.checkSpecifyPrompt(key);
					}
					List<PromptType> promptSpriteNameList = promptInspector.getPromptSpriteNameList(this, promptRootType, key, promptType);
					// Without a prefab the old icons are kept, yet the new version is already
					// stored, so the same version is not retried.
					if (promptIconPrefab != null)
					{
						foreach (Prompt item in list)
						{
							if (item != null)
							{
								// Destroy only takes effect later in the frame, so the icon is
								// detached first to keep the Reposition below from laying it out.
								item.transform.parent = null;
								UnityEngine.Object.Destroy(item.gameObject);
							}
						}
						list.Clear();
						foreach (PromptType item2 in promptSpriteNameList)
						{
							Prompt component = UnityEngine.Object.Instantiate(promptIconPrefab).GetComponent<Prompt>();
							if (component != null)
							{
								component.transform.parent = promptTable.transform;
								component.transform.localScale = Vector3.one;
								component.transform.localPosition = new Vector3(num2, 0f, 0f);
								component.setupPromptType(item2);
								list.Add(component);
							}
							// The offset advances even when the prefab has no Prompt component,
							// leaving a gap at that x position.
							num2++;
						}
					}
				}
			}
			else if (num >= promptSystemList.Count)
			{
				List<Prompt> item3 = new List<Prompt>();
				promptSystemList.Add(item3);
				currentRefreshVersionList.Add(-1);
			}
			num++;
		}
		if (promptRootType == PromptRootType.NavBarPrompt)
		{
			// The flag is shared across every slot, so only the first GeneralAlert found in any
			// list survives; all other icons are destroyed. On removal j stays put because
			// RemoveAt shifts the next item into index j.
			bool flag = false;
			foreach (List<Prompt> item4 in promptSystemList)
			{
				int j = 0;
				while (j < item4.Count)
				{
					Prompt prompt = item4[j];
					if (prompt.type != PromptType.GeneralAlert)
					{
						item4.RemoveAt(j);
						prompt.transform.parent = null;
						UnityEngine.Object.Destroy(prompt.gameObject);
					}
					else if (flag)
					{
						item4.RemoveAt(j);
						prompt.transform.parent = null;
						UnityEngine.Object.Destroy(prompt.gameObject);
					}
					else
					{
						flag = true;
						j++;
					}
				}
			}
		}
		promptTable.repositionNow = true;
		promptTable.Reposition();
		MainThreadExecutor.instance.StartCoroutine(RearrangePromptTable());
	}

	private IEnumerator RearrangePromptTable()
	{
		// Destroyed icons are gone by end of frame, so this second Reposition lays out only the
		// remaining ones; the bool check skips it if the table itself was destroyed.
		yield return new WaitForEndOfFrame();
		if ((bool)promptTable)
		{
			promptTable.repositionNow = true;
			promptTable.Reposition();
		}
	}

	/// <summary>
	/// This blanks every tracked icon to PromptType.None without destroying it or changing the
	/// stored versions.
	/// </summary>
	public void Disable()
	{
		promptSystemList.ForEach(delegate(List<Prompt> ls)
		{
			ls.ForEach(delegate(Prompt p)
			{
				p.setupPromptType(PromptType.None);
			});
		});
	}
}
