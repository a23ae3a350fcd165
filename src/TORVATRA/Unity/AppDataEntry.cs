/*
 * Key/value pair; Fields gives the matching lowercase field-name strings.
 */
namespace TORVATRA.Unity
{
	public class AppDataEntry
	{
		public static class Fields
		{
			public static readonly string Key   = "key";
			public static readonly string Value = "value";
		}
		public string key;
		public string value;
	}
}
