// Stand-in for Prime31's Google in-app billing plugin (GoogleSkuInfo): a product on sale and its formatted price.
public class GoogleSkuInfo
{
	public string productId;
	public string price;
}
