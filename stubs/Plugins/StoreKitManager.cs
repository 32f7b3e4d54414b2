// Stand-in for the Prime31 StoreKit plugin's event hub. Products come from Resources/Store/Products.txt
// (a JSON array of {productIdentifier, price, currencySymbol}); purchases never succeed.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class StoreKitManager
{
	public static event Action<List<StoreKitProduct>> productListReceived;
	public static event Action<string> productListRequestFailed;
	/// <summary>
	/// This stub never raises purchaseSuccessful, either receiptValidation event or
	/// restoreTransactionsFailed, while the plugin raises them from the store's answers.
	/// </summary>
	public static event Action<string, string, int> purchaseSuccessful;
	public static event Action<string> purchaseCancelled;
	public static event Action<string> purchaseFailed;
	public static event Action receiptValidationSuccessful;
	public static event Action<string> receiptValidationFailed;
	public static event Action restoreTransactionsFinished;
	public static event Action<string> restoreTransactionsFailed;

	private const string ProductsPath = "Store/Products";

	internal static void AnswerProductRequest(string[] productIdentifiers)
	{
		List<StoreKitProduct> products = LoadProducts();
		if (products == null)
		{
			NativeCallbackQueue.Post(() => { if (productListRequestFailed != null) productListRequestFailed("No product data"); });
			return;
		}
		List<StoreKitProduct> found = products.FindAll(p => Array.IndexOf(productIdentifiers, p.productIdentifier) >= 0);
		NativeCallbackQueue.Post(() => { if (productListReceived != null) productListReceived(found); });
	}

	internal static void AnswerPurchase(string productIdentifier)
	{
		List<StoreKitProduct> products = LoadProducts();
		bool known = products != null && products.Exists(p => p.productIdentifier == productIdentifier);
		NativeCallbackQueue.Post(() =>
		{
			if (known)
			{
				if (purchaseCancelled != null) purchaseCancelled("Payment not completed");
			}
			else if (purchaseFailed != null)
			{
				purchaseFailed("Unknown product identifier: " + productIdentifier);
			}
		});
	}

	internal static void AnswerRestore()
	{
		NativeCallbackQueue.Post(() => { if (restoreTransactionsFinished != null) restoreTransactionsFinished(); });
	}

	private static List<StoreKitProduct> LoadProducts()
	{
		TextAsset data = Resources.Load(ProductsPath) as TextAsset;
		if (data == null)
		{
			Debug.LogWarning("StoreKitManager: no product data at Resources/" + ProductsPath);
			return null;
		}
		return JsonSerializer.Deserialize<List<StoreKitProduct>>(data.text, new JsonSerializerOptions { IncludeFields = true });
	}
}
