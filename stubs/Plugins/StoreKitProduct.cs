// Stand-in for the Prime31 StoreKit plugin's product record (filled from Resources/Store/Products.txt).
public class StoreKitProduct
{
	public string productIdentifier;
	public string price;
	public string currencySymbol;
}
