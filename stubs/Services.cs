// Stand-ins for the engine's ad, analytics and billing services. They are not those services:
// ads are always ready and always watched to the end, analytics events are logged, and every
// purchase answers unpaid.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId) => Debug.Log("Ad shown: " + placementId);

        /// <summary>Plays the ad stand-in; the viewer watches it to the end.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Show(placementId);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Logs one line naming its event and the fields of source that it sends.</summary>
    public class AnalyticsEventTracker : Component
    {
        public string eventName;
        public Component source;
        public string[] parameters = new string[0];

        public void TriggerEvent()
        {
            var values = parameters.Select(p => p + "=" + source.GetType().GetField(p, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(source));
            Debug.Log("Analytics event " + eventName + " " + string.Join(" ", values));
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
        public Product(string id) => definition = new ProductDefinition { id = id };
    }

    /// <summary>A store button. The billing stand-in never takes payment: every purchase answers
    /// PaymentDeclined to the failure handler.</summary>
    public class IAPButton : Component
    {
        public string productId;
        public Action<Product, PurchaseFailureReason> onPurchaseFailed;

        public void PurchaseProduct() => onPurchaseFailed?.Invoke(new Product(productId), PurchaseFailureReason.PaymentDeclined);
    }
}
