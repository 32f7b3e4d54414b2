/*
 * Keeps one instance alive across scene loads and stores the banner list from MetricsManagerScript
 * each time a client configuration arrives.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class CrossMarketManager : MonoBehaviour
{
    public IList<MetricsManagerScript.Banner> banners { get; private set; }
    public static CrossMarketManager Instance { get; private set; }

    private void ConfigurationReceived(bool notFromCache) {
        banners = MetricsManagerScript.GetBanners();
    }

    private void Awake() {
        if (Instance != null) {
            // Any later copy destroys its own object, so Instance stays the first one.
            Destroy(gameObject);
            return;
        }
        Instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
    }

    private void Start() {
        MetricsManagerScript.ClientConfigReceivedEvent += ConfigurationReceived;
    }
}
