// Stand-in for the Prime31 StoreKit plugin's native calls: a billing stand-in that never takes a payment.
// Answers arrive through StoreKitManager's events on a later frame.
using System.Collections.Generic;
using UnityEngine;

public static class StoreKitBinding
{
	public static bool canMakePayments()
	{
		return true;
	}

	public static void requestProductData(params string[] productIdentifiers)
	{
		Debug.Log("StoreKitBinding.requestProductData: " + string.Join(", ", productIdentifiers));
		StoreKitManager.AnswerProductRequest(productIdentifiers);
	}

	/// <summary>
	/// No payment is ever made: a known product ends in purchaseCancelled, an unknown one in purchaseFailed.
	/// </summary>
	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		Debug.Log("StoreKitBinding.purchaseProduct: " + productIdentifier + " x" + quantity);
		StoreKitManager.AnswerPurchase(productIdentifier);
	}

	/// <summary>
	/// Finishes with no transaction restored.
	/// </summary>
	public static void restoreCompletedTransactions()
	{
		Debug.Log("StoreKitBinding.restoreCompletedTransactions");
		StoreKitManager.AnswerRestore();
	}

	public static List<StoreKitTransaction> getAllSavedTransactions()
	{
		return new List<StoreKitTransaction>();
	}
}
