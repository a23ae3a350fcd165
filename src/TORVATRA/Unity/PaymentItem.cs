/*
 * One payment item: id, name, optional unit price and quantity, image and description.
 */
namespace TORVATRA.Unity
{
	public class PaymentItem
	{
		public string itemId;
		public string itemName;
		public int?   unitPrice;
		public int?   quantity;
		public string imageUrl;
		public string description;
	}
}
