/*
 * Exposes a lazily created tracking singleton whose Setup clears the shared disposables
 * collection.
 */
using System.Collections.Generic;
using UniRx;

public class DDNADataTracking
{
	public static DDNADataTracking Instance
	{
		get
		{
			// The instance is created on the first access to Instance, and every later access
			// returns that same object.
			if (DDNADataTracking._instance == null)
			{
				DDNADataTracking._instance = new DDNADataTracking();
			}
			return DDNADataTracking._instance;
		}
	}

	public void Setup()
	{
		UserActivityStream instance = UserActivityStream.Instance;
		this.disposables.Clear();
	}

	private static DDNADataTracking _instance;

	public CompositeDisposable disposables = new CompositeDisposable();

	/// <summary>
	/// Maps boss ids 2001 to 2008 to event ids 1 to 8.
	/// </summary>
	private Dictionary<string, string> bossIdToEventIdMap = new Dictionary<string, string>
	{
		{
			"2001",
			"1"
		},
		{
			"2002",
			"2"
		},
		{
			"2003",
			"3"
		},
		{
			"2004",
			"4"
		},
		{
			"2005",
			"5"
		},
		{
			"2006",
			"6"
		},
		{
			"2007",
			"7"
		},
		{
			"2008",
			"8"
		}
	};
}
