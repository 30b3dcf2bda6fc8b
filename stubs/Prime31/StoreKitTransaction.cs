// Stand-in for the Prime31 StoreKit plugin: a transaction record. Plain: it holds its values.
namespace Prime31
{
	public class StoreKitTransaction
	{
		public string productIdentifier { get; set; }
	}
}
