/*
 * Keeps one shared settings object, created lazily with the parameterless constructor on first
 * read of SharedSystemProperty; both constructors are protected, so only subclasses can create
 * others.
 */
using System;
using SimpleJSON;

public class SystemProperty
{
	public TimeSpan AP_Timer;

	public TimeSpan BP_Timer;

	public int SummonGem_one = 5;

	public int SummonGem_ten = 50;

	protected static SystemProperty sharedSystemProperty;

	public static SystemProperty SharedSystemProperty
	{
		get
		{
			if (sharedSystemProperty == null)
			{
				sharedSystemProperty = new SystemProperty();
			}
			return sharedSystemProperty;
		}
	}

	protected SystemProperty()
	{
	}

	protected SystemProperty(JSONNode systemJson)
	{
	}
}
