/*
 * iOS payment platform whose InitPackages only logs the ids and sets DidInit; Purchase and
 * DoGameStartActions take no action. VerifyiOSPurchase posts a receipt to a validation server. It
 * then settles the first recent attempt whose package platform id matches the product.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Payments;
using System.Linq;

namespace Assets.Payments
{
      public class IOSPaymentPlatform : PaymentPlatform
  {
    public IOSPaymentPlatform()
    {
      RecentAttempts = new List<PurchaseAttempt>();
    }
    
    private List<PurchaseAttempt> RecentAttempts { get; set; }
    #region implemented abstract members of PaymentPlatform

    public override void DoGameStartActions()
    {

    }

    public override void InitPackages(string[] packageIds)
    {
      Debug.Log("Initializing packages: [" + string.Join(", ", packageIds) + "]");
      DidInit = true;
    }

    public override void Purchase(PurchaseAttempt attempt)
    {

    }

    private IEnumerator VerifyiOSPurchase(string receipt, string product)
    {
      var formData = new WWWForm();
      formData.AddField("receipt", receipt);
      formData.AddField("product", product);
      formData.AddField("app", PlatformConstants.APP_PREFIX);

      // Send a request off
      var verificationEndpoint = new WWW("https://payments.example/itunesReceiptValidator.php", formData);

      // Wait for a response
      yield return verificationEndpoint;

      // Attempts are matched by product id, not by queue order. A response with no matching
      // attempt is dropped without any stats.
      if (RecentAttempts.Count == 0)
      {
        yield break;
      }
      
      // Retrieve and remove the attempt, based on product ID.
      var attempt = RecentAttempts.FirstOrDefault(a => a.Package.PlatformId == product);

      if (attempt == null)
      {
        yield break;
      }

      RecentAttempts.Remove(attempt);
      
      var package = attempt.Package;

      if (package != null)
      {
        var quantity = package.GetGrantValue("Credits");
        var vipPoints = package.GetGrantValue("VIPPoints");
        // A network error marks the purchase invalid and is tracked as Unknown. A response other
        // than the product id also marks it invalid and is tracked as Fake. Only an exact match is
        // tracked as Real, and in strict mode that match completes the attempt.
        if (!string.IsNullOrEmpty(verificationEndpoint.error))
        {
          UserManager.Instance.MarkInvalidPurchase();
          StatsManager.Instance.TrackPurchaseVerification(package.PlatformId, quantity, package.Price, vipPoints, PurchaseVerificationResult.Unknown, attempt);
        }
        else 
        {
          if (verificationEndpoint.text != product)
          {
            UserManager.Instance.MarkInvalidPurchase();
            StatsManager.Instance.TrackPurchaseVerification(package.PlatformId, quantity, package.Price, vipPoints, PurchaseVerificationResult.Fake, attempt);
          }
          else
          {
            if (UserManager.Instance.StrictPurchaseGranting())
            {
              attempt.TriggerComplete();
            }
            
            StatsManager.Instance.TrackPurchaseVerification(package.PlatformId, quantity, package.Price, vipPoints, PurchaseVerificationResult.Real, attempt);
          }
        }
      }
      else
      {
        Debug.LogError("Could not track payment verification; package object null.");
      }
    }

    #endregion
  }

}
