// Stand-in for the Prime31 Google In-App Billing plugin: a product (SKU) as the store lists it.
// Plain: it holds the values it is given.
namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string title { get; set; }
		public string price { get; set; }
		public string description { get; set; }
		public string productId { get; set; }
		public string priceCurrencyCode { get; set; }
		public long priceAmountMicros { get; set; }

		public override string ToString()
		{
			return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}", productId, title, price);
		}
	}
}
