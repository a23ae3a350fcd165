/*
 * Base class for prompt sources: subclasses fill their own sets and hand icon types to PromptRoot
 * objects. Each PromptRoot that asks for icons is cached, and broadcastToAllPrompt later tells
 * every cached root to refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PromptInspector
{
	/// <summary>
	/// Incremented by subclasses each time their sets change.
	/// </summary>
	public int refreshVersion;

	public enum PromptSystemType
	{
		None,
		PetPromptSys,
		GodPromptSys
	}

	public enum PromptType
	{
		None,
		GeneralAlert,
		Pet_CanSummon,
		Pet_CanStartUp,
        Pet_CanQualityUp,
		God_CanSummon,
		God_CanStartUp,
		God_CanLevelUp
	}

	/// <summary>
	/// Filled by subclasses in getPromptSpriteNameList.
	/// </summary>
	protected List<PromptRoot> catchedPromptList = new List<PromptRoot>();

	public abstract void checkPrompts();

	protected void Start()
	{
	}

	protected void Update()
	{
	}

	public virtual void checkSpecifyPrompt(string key)
	{
	}

	public abstract List<PromptType> getPromptSpriteNameList(PromptRoot prompt, PromptRoot.PromptRootType rootType, string key = "", PromptType promptType = PromptType.None);

	protected void broadcastToAllPrompt()
	{
		int i = 0;
		// i is not advanced after a removal, because RemoveAt shifts the next entry into slot i.
		while (i < catchedPromptList.Count)
		{
			PromptRoot prompt = catchedPromptList[i];
			//Do remove the catched if the prompt do not exist any more
			if (prompt == null)
			{
				catchedPromptList.RemoveAt(i);
				continue;
			}
			prompt.checkPrompt(false);
			i++;
		}
	}
}
