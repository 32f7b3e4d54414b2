using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;
using MiniJSON;

public class MetricsManagerScript : MonoBehaviour {
    public bool autoPromptFacebook = false;
    
    #region Accessors
    static int Version
    {
        get {
            return _instance.version;
        }
        set {
            _instance.version = value;
        }
    }
    static string NewsletterAppId
    {
        get {
            return _instance.newsletterAppId;
        }
        set {
            _instance.newsletterAppId = value;
        }
    }
    static string GUID {
        get {
            return _instance.guid.ToString();
        }
    }
    static DataExchange DataEx {
        get {
            return _instance.dataEx;
        }
    }
    static MetricsCrypto Crypto {
        get {
            return _instance.crypto;
        }
    }
    public static bool IsAvailable {
        get {
            return _instance != null;
        }
    }
    #endregion
    #region Instance Stuff
    static MetricsManagerScript _instance;

    MetricsGUID guid;
    DataExchange dataEx;
    MetricsCrypto crypto;
    bool waitingForKeys;
    bool gotClientConfig;
    #endregion
    #region Startup
    public void Awake() {
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        guid = new MetricsGUID();
        dataEx = new DataExchange(this);
        crypto = new MetricsCrypto(dataEx);
    }
    public IEnumerator Start () {
        if (useCryptoByDefault)
        {
            waitingForKeys = true;
            crypto.ExchangeKeys(
                () =>
                {
                    waitingForKeys = false;
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("Keys exchanged");
                    }
                }, 
                (error) =>
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.LogWarning(error);
                    }
                    waitingForKeys = false;
                });
            while (waitingForKeys)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        GetClientConfig();
        while (!gotClientConfig)
        {
            yield return new WaitForEndOfFrame();   
        }
        SendDeviceInfos();
	    if (!cachedConfig && autoPromptFacebook) {
	        SendFacebookInfos();
	    }
    }
    
    public void FixedUpdate() {
        if (waitingForKeys || !gotClientConfig) {
            return;
        }
        DataEx.Update();
    }
    #endregion
    #region Enabler
    public static void Enable() {
        if (_instance != null) {
            _instance.enabled = true;
        }
    }
    public static void Disable() {
        if (_instance != null) {
            _instance.enabled = false;
        }
    }
    #endregion
    #region Client Config
    private void GetClientConfig() {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("action", "clientConfig");
        data.Add("device", GUID);
        data.Add("group", 4.ToString(CultureInfo.InvariantCulture));
        data.Add("width", Screen.currentResolution.width.ToString(CultureInfo.InvariantCulture));
		data.Add("height", Screen.currentResolution.height.ToString(CultureInfo.InvariantCulture));
#if UNITY_STANDALONE_OSX
        data.Add("os", "osx");
#elif UNITY_ANDROID
        data.Add("os", "android");
#elif UNITY_IPHONE
        data.Add("os", "ios");
#else
        data.Add("os", "windows");
#endif
		DataEx.SendData<Dictionary<string, object>>(data, 
		    (response) => {
                cachedConfig = false;
                ParseClientConfig(response);
            },
            (error) => {
                cachedConfig = true;
                string storedClientConfig = PlayerPrefs.GetString("ClientConfig", String.Empty);
                Dictionary<string, object> storedConfig = Json.Deserialize(storedClientConfig) as Dictionary<string,object>;
                ParseClientConfig(storedConfig);
            });
    }
    private void ParseClientConfig(Dictionary<string, object> data) {
        if (data == null) {
            return;
        }
        config = new Dictionary<string, object>();
        foreach (var entry in data)
        {
            config[entry.Key] = entry.Value;   
        }
        if (config.ContainsKey("metrics")) {
            List<object> metrics = config["metrics"] as List<object>;
            if (metrics != null) {
                foreach (long metric in metrics) {
                    activeMetrics.Add((int)metric);
                }
            }
        }
        if (config.ContainsKey("coupons") && !config.ContainsKey("couponFlags")) {
            List<object> obj = config["coupons"] as List<object>;
            if (obj != null) {
                foreach (string coupon in obj) {
                    coupons[coupon] = 0;   
                } 
            }
        }
        if (config.ContainsKey("couponFlags")) {
            Dictionary<string, object> obj = config["couponFlags"] as Dictionary<string, object>;
            if (obj != null) {
                foreach (var entry in obj) {
                    int coupon;
                    if (Int32.TryParse(entry.Value.ToString(), out coupon)) {
                        coupons[entry.Key] = coupon;
                    }
                }
            }
        }
        if (config.ContainsKey("banners")) {
            List<object> obj = config["banners"] as List<object>;
            if (obj != null) {
                foreach (Dictionary<string, object> dict in obj) {
                    var banner = new Banner();
                    banner.checksum = (string)dict["checksum"];
                    banner.width = (long)dict["width"];
                    banner.height = (long)dict["height"];
                    banner.imageUrl = (string)dict["imageUrl"];
                    banner.targetUrl = (string)dict["targetUrl"];
                    banner.bannerId = (long)dict["bannerId"];
                    banners.Add(banner);
                }
            }
        }
        gotClientConfig = true;
        PlayerPrefs.SetString("ClientConfig", Json.Serialize(config));
        if (ClientConfigReceivedEvent != null) {
            ClientConfigReceivedEvent(cachedConfig);
        }
    }
    public static IList<Banner> GetBanners() {
        return IsAvailable ? _instance.banners : null;
    }
    public static T GetConfig<T>(string key) where T : class {
        return IsAvailable && _instance.config.ContainsKey(key) ? _instance.config[key] as T : null;
    }
    public static T GetConfig<T>(string key, T defaultValue) where T : struct {
        return IsAvailable && _instance.config.ContainsKey(key) ? (T)Convert.ChangeType(_instance.config[key], typeof(T), CultureInfo.InvariantCulture) : defaultValue;
    }
    #region Nested type: Banner
    public struct Banner {
        public string checksum;
        public long width;
        public long height;
        public string imageUrl;
        public string targetUrl;
        public long bannerId;
    }
    #endregion
    public static event Action <bool> ClientConfigReceivedEvent;
    IDictionary<string,object> config = new Dictionary<string, object>();
	IList<Banner> banners = new List<Banner>();
    bool cachedConfig = true;
    #endregion
    #region Test API
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void RefreshClientConfig() {
        _instance.GetClientConfig();
    }
    #endregion
    #region API
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.Event metric) 
    {
        Trigger(metric, 0);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.Event metric, int selector) {
        _instance.CreateMetricQuery((int)metric, String.Empty, selector);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.Integer metric, int val)
    {
        Trigger(metric, val, 0);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.Integer metric, int val, int selector) {
        _instance.CreateMetricQuery((int)metric, val.ToString(CultureInfo.InvariantCulture), selector);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.Float metric, float val)
    {
        Trigger(metric, val, 0);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.Float metric, float val, int selector) {
        _instance.CreateMetricQuery((int)metric, val.ToString(CultureInfo.InvariantCulture), selector);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.String metric, string val)
    {
        Trigger(metric, val, 0);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void Trigger(Metrics.String metric, string val, int selector) {
        _instance.CreateMetricQuery((int)metric, val, selector);
    }
    #region Metrics Trigger
    void CreateMetricQuery(int metric, string val, int selector) {
        if (!activeMetrics.Contains(metric)) {
            return;
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("device", GUID);
        data.Add("action", "event");
        data.Add("event", metric.ToString(CultureInfo.InvariantCulture));
        data.Add("value", val);
        data.Add("timestamp", DateTime.Now.ToString());
        data.Add("frame", Time.frameCount.ToString(CultureInfo.InvariantCulture));
        data.Add("selector", selector.ToString(CultureInfo.InvariantCulture));
        data.Add("version", version.ToString(CultureInfo.InvariantCulture));
        DataEx.SendQueueableData(data);
    }
    HashSet<int> activeMetrics = new HashSet<int>();
    #endregion
    #region User Data
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void SendUserInfos(long facebookID, DateTime birthday, char gender) {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("device", GUID);
        data.Add("action", "userData");
        data.Add("facebookID", facebookID.ToString(CultureInfo.InvariantCulture));
        data.Add("birthday", birthday.ToString(DateTimeFormatInfo.InvariantInfo.UniversalSortableDateTimePattern));
        data.Add("gender", gender.ToString());
        DataEx.SendQueueableData(data);
    }
    void SendFacebookInfos() {
        if (config.ContainsKey("fb") && Convert.ToInt64(config["fb"], CultureInfo.InvariantCulture) != 0) {
            Application.OpenURL("https://www.facebook.com/dialog/oauth?client_id="+FacebookAppID+"&redirect_uri="+URL +"%3Faction%3Duser%26device%3D"+guid+"&scope=user_birthday");            
        }
    }
    #endregion
    #region Coupon API
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void RedeemCoupon(string code, Action<string, int> callback, Action<string> errorCallback) {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("action", "redeemCoupon");
        data.Add("device", GUID);
        data.Add("code", code);
        data.Add("group", 4.ToString());
        DataEx.SendData<Dictionary<string, object>>(data, (response) => {
            if (!response.ContainsKey("coupon")) {
                if (errorCallback != null) {
                    errorCallback("Invalid coupon config info");
                }
                return;
            }
            string coupon = (string)response["coupon"];
            if (!string.IsNullOrEmpty(coupon)) {
                int flags = 0;
                if (response.ContainsKey("couponFlag")) {
                    Int32.TryParse(response["couponFlag"].ToString(), out flags);
                }
                _instance.coupons[coupon] = flags;
                if (callback != null) {
                    callback(coupon, flags);
                }
            } else {
                if (errorCallback != null) {
                    errorCallback("Invalid coupon config info");
                }
            }                    
        },
        errorCallback);
    }
    public static Dictionary<string, int> GetCoupons() {
        return IsAvailable ? _instance.coupons : null;
    }
    Dictionary<string, int> coupons = new Dictionary<string, int>();
    #endregion
    #region Device Data
    [System.Diagnostics.Conditional("USE_METRICS")]
    void SendDeviceInfos() {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("device", GUID);
        data.Add("action", "device");
        data.Add("os", SystemInfo.operatingSystem);
        data.Add("width", Screen.currentResolution.width.ToString(CultureInfo.InvariantCulture));
        data.Add("height", Screen.currentResolution.height.ToString(CultureInfo.InvariantCulture));
        data.Add("model", SystemInfo.deviceModel);
        DataEx.SendQueueableData(data);
    }
    #endregion
    #region Misc API
    [System.Diagnostics.Conditional("USE_METRICS")] 
    public static void GetCustomTable(string tableName, string[] fields, string[] constraints, Action<List<object>> callback, Action<string> errorCallback) {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("action", "getCustomTable");
        data.Add("group", 4.ToString());
        data.Add("table", tableName);
        if (fields.Length > 0) {
            data["fields"] = String.Join(",", fields);
        }
        if (constraints.Length > 0) {
            data["constraints"] = String.Join(",", constraints);
        }
        DataEx.SendData<List<object>>(
            data, 
            (response) => {
                if (callback != null) {
                    callback(response);
                }
            },
            errorCallback);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void RegisterNewsletter(string email) {
        Dictionary<string,string> data = new Dictionary<string, string>();
        data.Add("action", "newsletter");
        data.Add("email", email);
        data.Add("appid", NewsletterAppId);
        DataEx.SendQueueableData(data);
    }
    [System.Diagnostics.Conditional("USE_METRICS")]
    public static void ExchangeKeys(Action callback, Action<string> errorCallback) {
        Crypto.ExchangeKeys(callback, errorCallback);
    }
    #endregion
    #endregion
    
    #region Config fields
    public string URL = "http://metrics.example/metrics.php";
	public string FacebookAppID = string.Empty;
	public int netQueryLimiterInFrames = 60;
	public int netQueryErrorLimiterInFrames = 1800;
	public int maxQueueSize = 1000;
    public int version = 0;
    public string newsletterAppId = "Metrics";
	public bool useCryptoByDefault = true;
    #endregion
}
