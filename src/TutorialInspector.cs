using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for one prompt system. Subclasses decide when prompts apply and which markers show.
/// </summary>
public abstract class TutorialInspector
{
    public enum PromptSystemType
    {
        None,
        PetPromptSys,
        GodPromptSys,
    }

    public enum PromptType
    {
        None,             //不显示
        /// <summary>
        /// Fixed at 1, and the values after it count up from there.
        /// </summary>
        GeneralAlert = 1, //显示叹号

        Pet_CanSummon,     //向导英雄可召唤
        Pet_CanStartUp,    //向导英雄可强化
        Pet_CanQualityUp,  //向导英雄可进阶

        God_CanSummon,     //神器向导可召唤
        God_CanStartUp,    //神器向导可强化
        God_CanLevelUp,    //神器向导可升级
    }

    public int refreshVersion = 0;
    protected List<PromptRoot> catchedPromptList = new List<PromptRoot>();

    // Use this for initialization
    protected void Start()
    {
	
    }
	
    // Update is called once per frame
    protected void Update()
    {
	
    }

    // each promptSys can implement it's own customized check-mode
    public abstract void checkPrompts();
    public virtual void checkSpecifyPrompt(string key)
    {
    }


    // you can get promptType-sprite by key,rootType 
    public abstract List<PromptType> getPromptSpriteNameList(
        PromptRoot prompt, PromptRoot.PromptRootType rootType,
        string key = "", PromptType promptType = PromptType.None);


    // broadcast all catchedPromptList when status changes 
    protected void broadcastToAllPrompt()
    {
        // The index only advances when nothing was removed, so null entries are dropped without
        // skipping the entry that follows.
        for(int i=0;i<catchedPromptList.Count;)
        {
            var _prompt = catchedPromptList[i];
            if (_prompt == null)
            {
                catchedPromptList.RemoveAt(i);
            }
            else
            {
                _prompt.checkPrompt(true);
                ++i;
            }
        }
    }

}
