using System;
using System.Collections.Generic;

/// <summary>
/// Stand-in for the device's app store: every product answers unpaid. Only a test's own call to
/// MarkPaidForTest marks a product paid, and it reports that purchase as completed.
/// </summary>
public static class AppStore
{
    private static readonly HashSet<string> paid = new HashSet<string>();

    /// <summary>Raised with the product id when a purchase completes.</summary>
    public static event Action<string> PurchaseCompleted;

    public static bool IsPurchased(string productId)
    {
        return paid.Contains(productId);
    }

    /// <summary>Test only: marks the product paid and reports the purchase completed.</summary>
    public static void MarkPaidForTest(string productId)
    {
        paid.Add(productId);
        if (PurchaseCompleted != null)
        {
            PurchaseCompleted(productId);
        }
    }

    /// <summary>Test only: forgets every purchase, as on a fresh device.</summary>
    public static void ResetForTest()
    {
        paid.Clear();
    }
}
