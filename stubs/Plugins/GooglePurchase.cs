// Stand-in for Prime31's Google in-app billing plugin (GooglePurchase): an owned product.
public class GooglePurchase
{
	public string productId;
}
