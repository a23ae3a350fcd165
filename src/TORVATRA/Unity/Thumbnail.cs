/*
 * Holds a thumbnail's id and URL, plus a Size enum of four values.
 */
namespace TORVATRA.Unity
{
	public class Thumbnail
	{
		public enum Size {
			Small,
			Normal,
			Large,
			Huge,
		}

		public string id;
		public string url;
	}
}
