/// <summary>
/// Relays outcome callbacks for authentication, dialogs, graph and REST requests, image uploads and
/// access-token extension to static events that other code subscribes to. Each private method
/// checks its event for subscribers before raising it, so a callback with no listeners does
/// nothing. Error strings and results pass through unchanged. The parameterless dialogDidSucceed
/// raises dialogDidSucceedEvent with an empty string, so subscribers see the same signature as when
/// a query string is present. Because the events are static, handlers stay attached until they are
/// removed.
/// </summary>
public static class FacebookWrapperManager {

    #region Access Events

    public static event System.Action authDidSucceedEvent;

    public static event System.Action<string> authDidFailedEvent;

    #endregion


    #region Dialog Events

    public static event System.Action<string> dialogDidSucceedEvent;

    public static event System.Action dialogWasCancelledEvent;

    public static event System.Action<string> dialogDidFailEvent;

    #endregion


    #region Graph API Events

    public static event System.Action<object> graphRequestDidSucceedEvent;

    public static event System.Action<string> graphRequestDidFailEvent;

    #endregion


    #region REST Events

    public static event System.Action<object> restRequestDidSucceedEvent;

    public static event System.Action<string> restRequestDidFailEvent;

    #endregion


    #region Upload Image Events

    public static event System.Action<System.Collections.Hashtable> imageUploadDidSucceedEvent;

    public static event System.Action<string> imageUploadDidFailEvent;

    #endregion


    #region Access Token methods

    public static event System.Action extendAccessTokenSucceededEvent;

    public static event System.Action<string> extendAccessTokenFailedEvent;

    #endregion


    #region Access

    private static void authDidSucceed() {
        if (authDidSucceedEvent != null)
            authDidSucceedEvent();
    }


    private static void authDidFailed(string error) {
        if (authDidFailedEvent != null)
            authDidFailedEvent(error);
    }

    #endregion


    #region Dialogs

    private static void dialogDidSucceed() {
        if (dialogDidSucceedEvent != null)
            dialogDidSucceedEvent(string.Empty);
    }


    private static void dialogDidSucceed(string querystring) {
        if (dialogDidSucceedEvent != null)
            dialogDidSucceedEvent(querystring);
    }


    private static void dialogWasCancelled() {
        if (dialogWasCancelledEvent != null)
            dialogWasCancelledEvent();
    }


    private static void dialogDidFail(string error) {
        if (dialogDidFailEvent != null)
            dialogDidFailEvent(error);
    }

    #endregion


    #region Request methods

    private static void graphRequestDidSucceed(object obj) {
        if (graphRequestDidSucceedEvent != null)
            graphRequestDidSucceedEvent(obj);
    }


    private static void graphRequestDidFail(string error) {
        if (graphRequestDidFailEvent != null)
            graphRequestDidFailEvent(error);
    }


    private static void restRequestDidSucceed(object result) {
        if (restRequestDidSucceedEvent != null)
            restRequestDidSucceedEvent(result);
    }


    private static void restRequestDidFail(string error) {
        if (restRequestDidFailEvent != null)
            restRequestDidFailEvent(error);
    }


    private static void imageUploadDidSucceed(System.Collections.Hashtable result) {
        if (imageUploadDidSucceedEvent != null)
            imageUploadDidSucceedEvent(result);
    }


    private static void imageUploadDidFail(string error) {
        if (imageUploadDidFailEvent != null)
            imageUploadDidFailEvent(error);
    }

    #endregion


    #region Extend Access Token

    private static void extendAccessTokenSucceeded() {
        if (extendAccessTokenSucceededEvent != null)
            extendAccessTokenSucceededEvent();
    }


    private static void extendAccessTokenFailed(string error) {
        if (extendAccessTokenFailedEvent != null)
            extendAccessTokenFailedEvent(error);
    }

    #endregion

}
