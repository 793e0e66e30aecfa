// Stand-in for the in-app billing plugin: Google Play billing events.
using System;

public static class GoogleIABManager
{
    // (purchase data, signature) of a paid purchase, for receipt verification.
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

    internal static void RaisePurchaseCompleteAwaitingVerification(string data, string signature)
    {
        if (purchaseCompleteAwaitingVerificationEvent != null)
        {
            purchaseCompleteAwaitingVerificationEvent(data, signature);
        }
    }
}
