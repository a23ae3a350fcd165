/*
 * Editable row for one preset chat message: setTemplateID loads the stored text for an ID, and
 * each edit is passed through Config.MessageRule with a limit of 36 and saved only if it differs
 * from the stored text.
 */
using System;
using UnityEngine;

public class ChatTemplateEditCell : MonoBehaviour 
{
	public UIInput inputField;

	public bool isLastCell;

	public int TenplateID 
	{
		get 
		{ 
			return tenplateID; 
		}
	}
	private int tenplateID;

	private const int stringLimited = 36;

	public void setTemplateID( int tenplateID ) 
	{
		this.tenplateID = tenplateID;
		inputField.value = ChatSystemConfig.loadTemplateString(tenplateID, ChatTemplateDisplayController.TemplateMode.PresetMsg);
	}

	public void onInputChanged( UIInput sender ) 
	{        
        // The saved text is read before the input is reformatted, so input that matches it plays
        // no sound and is not saved.
        string oldtext = ChatSystemConfig.loadTemplateString(tenplateID, ChatTemplateDisplayController.TemplateMode.PresetMsg);
        inputField.value = Config.MessageRule(inputField.value, stringLimited);
        if(!inputField.value.Equals(oldtext))
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
            ChatSystemConfig.saveTemplateString(tenplateID, inputField.value);
        }

    }
	public void cellClicked(  ) 
	{
		inputField.isSelected = true;
	}
}
