// Stand-in for the Prime31 IAP combo plugin: a store-neutral product built from a store's product.
using System.Globalization;

namespace Prime31
{
	public class IAPProduct
	{
		public string productId;
		public string price;
		public string currencyCode;
		// The price as a plain number without currency symbol, e.g. "0.99".
		public string unformattedPrice;

		public IAPProduct(GoogleSkuInfo prod)
		{
			productId = prod.productId;
			price = prod.price;
			currencyCode = prod.priceCurrencyCode;
			unformattedPrice = (prod.priceAmountMicros / 1000000m).ToString(CultureInfo.InvariantCulture);
		}

		public IAPProduct(string productId, string price)
		{
			this.productId = productId;
			this.price = price;
			unformattedPrice = price;
			currencyCode = string.Empty;
		}

		public override string ToString()
		{
			return string.Format("<IAPProduct> productId: {0}, price: {1}", productId, price);
		}
	}
}
