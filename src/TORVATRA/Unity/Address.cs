/*
 * Plain data holder for an address's formatted text.
 */
namespace TORVATRA.Unity
{
	public class Address
	{
		public string formatted;
	}
}
