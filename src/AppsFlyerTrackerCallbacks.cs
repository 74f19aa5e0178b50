using System;
using UnityEngine;

/// <summary>
/// Forwards each callback string to the matching event. Every method does nothing when no listener
/// is subscribed.
/// </summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    private static AppsFlyerTrackerCallbacks inst = null;

    /// <summary>
    /// A callback event for Appsflyer conversion, of type Action<string>
    /// </summary>
    public event Action<string> DidReceiveConversionDataEvent;

    /// <summary>
    /// A callback event for conversion failure, of type Action<string>
    /// </summary>
    public event Action<string> DidReceiveConversionDataWithErrorEvent;

    /// <summary>
    /// A callback event for receipt validation, of type Action<string>
    /// </summary>
    public event Action<string> DidFinishValidateReceiptEvent;

    /// <summary>
    /// A callback event for receipt validation failure, of type Action<string>
    /// </summary>
    public event Action<string> DidFinishValidateReceiptWithErrorEvent;

    /// <summary>
    /// A callback event for appflyer OnAppOpenAttribution, of type Action<string>
    /// </summary>
    public event Action<string> OnAppOpenAttributionEvent;

    /// <summary>
    /// A callback event for appsflyer deeplink failure, of type Action<string>
    /// </summary>
    public event Action<string> OnAppOpenAttributionFailureEvent;

    /// <summary>
    /// A callback event for Inapp purchases success validation, of type Action<string>
    /// </summary>
    public event Action<string> OnInAppBillingSuccessEvent;

    /// <summary>
    /// A callback event for Inapp purchase failure, of type Action<string>
    /// </summary>
    public event Action<string> OnInAppBillingFailureEvent;

    /// <summary>
    /// A Unity singleton
    /// </summary>
    public static AppsFlyerTrackerCallbacks GetInstance()
    {
        if (inst == null) {
            // This object is not marked DontDestroyOnLoad, so a scene change destroys it.
            // OnDestroy then clears inst, and the next call builds a new object that has none of
            // the earlier subscribers.
            var go = new GameObject("AppsFlyerTrackerCallbacks");
            inst = go.AddComponent<AppsFlyerTrackerCallbacks>();
        }
        return inst;
    }

    void Awake()
    {
        // AddComponent runs Awake at once, so inst is already this object when GetInstance assigns
        // it. An instance placed in a scene also takes over the reference here.
        inst = this;
    }

    void OnDestroy()
    {
        // Only the current instance clears the reference, so destroying a stale duplicate leaves
        // the live one reachable.
        if (inst == this) inst = null;
    }

    /// <summary>
    /// A default AppsFlyer callback method for receiving a conversion
    /// That method activates an event callback.
    /// If you want to add more callbacks lines you can change that method whatever you like.
    /// In addition, you can do the same thing in the other callback methods.
    /// </summary>
    /// <param name="conversionData">Conversion data</param>
    public void didReceiveConversionData(string conversionData) 
    {
        // Raising an event that has no subscribers would throw NullReferenceException, hence the
        // check in every callback.
        if (DidReceiveConversionDataEvent != null)
        {
            DidReceiveConversionDataEvent(conversionData);
        }
    }

    /// <summary>
    /// A default AppsFlyerTracker callback method for receiving conversion error
    /// That method activates an event callback.
    /// If you want to add more callbacks lines you can change that method whatever you like.
    /// In addition, you can do the same thing in the other callback methods.
    /// </summary>
    /// <param name="error">Conversion error</param>
    public void didReceiveConversionDataWithError(string error)
    {
        if (DidReceiveConversionDataWithErrorEvent != null)
        {
            DidReceiveConversionDataWithErrorEvent(error);
        }
    }

    /// <summary>
    /// A default AppsFlyer callback method for receiving validate Receipt result
    /// That method activates an event callback.
    /// If you want to add more callbacks lines you can change that method whatever you like.
    /// In addition, you can do the same thing in the other callback methods.
    /// </summary>
    /// <param name="validateResult">Validate Receipt result</param>
    public void didFinishValidateReceipt(string validateResult)
    {
        if (DidFinishValidateReceiptEvent != null)
        {
            DidFinishValidateReceiptEvent(validateResult);
        }
    }

    /// <summary>
    /// A default AppsFlyer callback method for receiving validate Receipt error
    /// That method activates an event callback.
    /// If you want to add more callbacks lines you can change that method whatever you like.
    /// In addition, you can do the same thing in the other callback methods.
    /// </summary>
    /// <param name="error">Validate Receipt error</param>
    public void didFinishValidateReceiptWithError(string error)
    {
        if (DidFinishValidateReceiptWithErrorEvent != null)
        {
            DidFinishValidateReceiptWithErrorEvent(error);
        }
    }

    /// <summary>
    /// A default Appsflyer callback method for receiving App Open Attribution
    /// </summary>
    /// <param name="validateResult">App Open Attribution result</param>
    public void onAppOpenAttribution(string validateResult)
    {
        if (OnAppOpenAttributionEvent != null)
        {
            OnAppOpenAttributionEvent(validateResult);
        }
    }

    /// <summary>
    /// A default AppsFlyer callback method for receiving App Open Attribution failure
    /// </summary>
    /// <param name="error"> App Open Attribution failure result</param>
    public void onAppOpenAttributionFailure(string error)
    {
        if (OnAppOpenAttributionFailureEvent != null)
        {
           OnAppOpenAttributionFailureEvent(error);
        }
    }

    /// <summary>
    /// A default AppsFlyer callback method for receiving Inapp purchases success validation
    /// </summary>
    /// <param name="res">InApp purchases success result</param>
    public void onInAppBillingSuccess(string res)
    {
        if(OnInAppBillingSuccessEvent != null)
        {
            OnInAppBillingSuccessEvent(res);
        }
    }

    /// <summary>
    /// A default AppsFlyer callback method for receiving Inapp purchases failure validation
    /// </summary>
    /// <param name="error">InApp purchase failure result</param>
    public void onInAppBillingFailure(string error)
    {   
        if(OnInAppBillingFailureEvent != null)
        {
            OnInAppBillingFailureEvent(error);
        }
    }
}
