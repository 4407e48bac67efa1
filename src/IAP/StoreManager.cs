using System;
using UnityEngine;

namespace IAP
{
    /// <summary>
    /// The game's side of the app store: asks it what is paid for and reports completed purchases.
    /// </summary>
    public class StoreManager : MonoBehaviour
    {
        public static StoreManager Instance { get; private set; }

        /// <summary>
        /// Raised with the product id when a purchase completes.
        /// </summary>
        public event Action<string> InAppPurchuaseSuccess;

        private void Awake()
        {
            Instance = this;
            AppStore.PurchaseCompleted += HandlePurchaseCompleted;
        }

        private void OnDestroy()
        {
            AppStore.PurchaseCompleted -= HandlePurchaseCompleted;
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// The store's product id of an item.
        /// </summary>
        public static string ProductId(IAPItemID item)
        {
            return item.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Whether the item is paid for. No item here depends on another (no bundles), so this asks
        /// for the item alone.
        /// </summary>
        public bool ItemOrDependenciesPurchaseCheck(IAPItemID item)
        {
            return AppStore.IsPurchased(ProductId(item));
        }

        private void HandlePurchaseCompleted(string productId)
        {
            if (InAppPurchuaseSuccess != null)
            {
                InAppPurchuaseSuccess(productId);
            }
        }
    }
}
