/*
 * Holds one record of AP received from a friend, read from JSON. GenKey keys it by sender_id,
 * which UpdateGiveAPAllButton matches against players' UserID.
 */
using System;
using SimpleJSON;

public struct FriendAPReceiveRecord : IStructWithKey
{
	public FriendAPReceiveRecord(JSONNode json)
	{
		this.receiver_id = json["receiver_id"].Value;
		this.sender_id = json["sender_id"].Value;
		this.last_updatetime = Utility.UnixtimeToDateTime(json["last_updatetime"].AsLong, true);
	}

	public string GenKey()
	{
		return this.sender_id;
	}

	public string receiver_id;

	public string sender_id;

	public DateTime last_updatetime;
}
