/*
 * Plain data holder for two string identifiers: id and ignorelistId.
 */
namespace TORVATRA.Unity
{
	public class Ignorelist {
		public string id;
		public string ignorelistId;
	}
}
