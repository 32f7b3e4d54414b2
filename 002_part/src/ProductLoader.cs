/*
 * Keeps a scene-persistent cache of StoreKit products keyed by identifier, filled from product
 * list events. Other code reads the cache through a static lookup that finds the loader by its
 * GameObject name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductLoader : MonoBehaviour
{
    private Dictionary<string, StoreKitProduct> Products = new Dictionary<string, StoreKitProduct>();

    private void Start()
    {
        // The static GetProduct finds this object by exactly this name, so the object must keep
        // it.
        gameObject.name = typeof(ProductLoader).ToString();
        DontDestroyOnLoad(gameObject);
        
        if (NetworkUtils.isNetworkAvailable())
        {
            StoreKitBinding.requestProductData(ConfigSwitcher.BuildConfig.FreemiumProductIdentifier);
        }
    }

    /// <summary>
    /// Returns null when the loader object is missing, logging an error, or when the product has
    /// not arrived yet. In the editor it always returns a new product priced 8.99 with the freemium
    /// identifier, whatever identifier was asked for.
    /// </summary>
    public static StoreKitProduct GetProduct(string productIdentifier)
    {
        GameObject singleton = GameObject.Find(typeof(ProductLoader).ToString());
        if (singleton != null)
        {
            ProductLoader loader = singleton.GetComponent<ProductLoader>();
            if (Application.isEditor)
            {
                return new StoreKitProduct()
                {
                    price = "8.99",
                    currencySymbol = "$",
                    productIdentifier = ConfigSwitcher.BuildConfig.FreemiumProductIdentifier,
                };
            }
            else if (loader.Products.ContainsKey(productIdentifier))
            {
                return loader.Products[productIdentifier];
            }
            else
            {
                return null;
            }
        }
        else
        {
            Debug.LogError("ProductLoader was not instantiated.");
            return null;
        }
    }

    private void OnEnable()
    {
        StoreKitManager.productListReceived += productListReceived;
        StoreKitManager.productListRequestFailed += productListRequestFailed;
    }

    private void OnDisable()
    {
        StoreKitManager.productListReceived -= productListReceived;
        StoreKitManager.productListRequestFailed -= productListRequestFailed;
    }

    private void productListReceived(List<StoreKitProduct> productList)
    {
        foreach (StoreKitProduct product in productList)
        {
            // Indexing instead of Add lets a later list overwrite an earlier entry with the same
            // identifier.
            Products[product.productIdentifier] = product;
        }
    }

    private void productListRequestFailed(string error)
    {

    }
}
