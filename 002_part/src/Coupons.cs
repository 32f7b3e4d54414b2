/*
 * Applies coupon codes from the metrics service. OnClientConfigReceived, which AppInit subscribes
 * to the client config event, calls RefreshCoupons. That method fetches the name-to-value coupon
 * dictionary and passes each pair through a singleton created on first use to the handler
 * registered for that name. Unknown names only log a warning, and only in debug builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Coupons
{
    private static Coupons _instance = null;

    /// <summary>
    /// Maps a coupon name to a handler that takes the coupon's value; the constructor registers
    /// only CAVEMAN_FULLGAME.
    /// </summary>
    private Dictionary<string, Action<int>> mCouponActions = new Dictionary<string, Action<int>>();

    private Coupons() {
        mCouponActions["CAVEMAN_FULLGAME"] = ApplyCouponFullgame;
    }

    static private Coupons Instance {
        get {
            if (_instance == null) {
                _instance = new Coupons();
            }
            return _instance;
        }
    }

    static public void ApplyCoupon(String config, int val) {
        Instance.ApplyCouponImpl(config, val);
    }

    static public void RefreshCoupons() {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Refreshing coupons");
        }
		Dictionary<string, int> coupons = MetricsManagerScript.GetCoupons ();
        // Every coupon is applied again on each refresh, so handlers must give the same result
        // when they repeat.
        foreach (KeyValuePair<string, int> curr in coupons) {
            ApplyCoupon(curr.Key, curr.Value);
        }
    }

    static public void OnClientConfigReceived(bool cached)
    {
        Debug.Log("Got client config from " + ((cached == true) ? "cache" : "server"));
        RefreshCoupons();
    }

    private void ApplyCouponImpl(String config, int val) {
        // Names without a registered handler fall through to ApplyCouponDefault.
        if (mCouponActions.ContainsKey(config)) {
            mCouponActions[config].Invoke(val);
        }
        else {
            ApplyCouponDefault(config, val);
        }
    }

    private void ApplyCouponDefault(String config, int val) {
        if (Debug.isDebugBuild)
        {
            Debug.LogWarning("Don't know what to do with " + config + " = " + val);
        }
    }

    private void ApplyCouponFullgame(int val) {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Coupon 'CAVEMAN_FULLGAME' applied, val " + val);
        }
        // Marks the bonus levels DLC as purchased and saves; the value is only logged, so any
        // value has the same effect.
        SaveGameGlobals.Instance.DLCPurchased[(int)DLCNames.BonusLevels] = 1;
        SaveGameGlobals.Instance.Save();
    }

    private void ApplyCouponOther(int val) {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Coupon 'other' applied, val " + val);
        }
    }
}
