/*
 * Holds one companion story line's chat text and audio name, read from JSON.
 */
using GameDataEditor;
using SimpleJSON;
using UnityEngine;

public struct CompanionStorySetting
{
	public string chat;
	public string audio;

	public CompanionStorySetting(JSONNode data)
	{
		this.chat = (string)data["chat"];
		this.audio = (string)data["audio"];
	}
}
