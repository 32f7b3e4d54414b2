// Stand-in for the Prime31 StoreKit plugin's saved transaction record.
public class StoreKitTransaction
{
	public string productIdentifier;
}
