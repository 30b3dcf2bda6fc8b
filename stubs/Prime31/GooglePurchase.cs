// Stand-in for the Prime31 Google In-App Billing plugin: a purchase as the store reports it.
// Plain: it holds the values it is given.
namespace Prime31
{
	public class GooglePurchase
	{
		public string packageName { get; set; }
		public string orderId { get; set; }
		public string productId { get; set; }
		public string signature { get; set; }
		public string originalJson { get; set; }

		public override string ToString()
		{
			return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}", packageName, orderId, productId);
		}
	}
}
