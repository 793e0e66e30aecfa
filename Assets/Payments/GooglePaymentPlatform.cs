/*
 * Handles Android store payments. It starts the store library once per process, requests product
 * data, buys consumable products and reconciles purchases left unconsumed. Each Purchase records
 * its SKU in the user's PotentiallyUnconsumedSkus and queues the attempt. Each verification event
 * from the store dequeues the oldest attempt and posts its receipt to a validation server. In
 * strict granting mode an attempt completes only after the server echoes its platform id;
 * otherwise it completes as soon as the store reports success, and verification only records
 * stats. Leftover consumption runs only after both InitPackages and DoGameStartActions have been
 * called, in either order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Assets.Payments;
using Engine;
using UnityEngine;

namespace Assets.Payments
{
    public class GooglePaymentPlatform : PaymentPlatform
    {
        
        /// <summary>
        /// Makes sure PollInitPackages is started only once per instance.
        /// </summary>
        private bool m_pollingStarted = false;
        /// <summary>
        /// Attempts waiting for a verification event, oldest first. The event handler pairs each
        /// event with the head of this queue, so the pairing relies on events arriving in purchase
        /// order.
        /// </summary>
        private Queue<PurchaseAttempt> RecentAttempts { get; set; } = new Queue<PurchaseAttempt>();

        /// <summary>
        /// Set by each InitPackages call and cleared by ConsumeLeftoverItems, so leftovers are
        /// consumed at most once per initialisation.
        /// </summary>
        private bool m_canConsume = false;
        /// <summary>
        /// These static flags are shared by every instance. The config and event subscription
        /// happen once per process, and ExperimentsLoaded stays true once the game has started.
        /// </summary>
        private static  bool didInitConfig = false;
        private static bool ExperimentsLoaded = false;

        #region implemented abstract members of PaymentsPlatform

        public override void ReceiveIAPProducts(List<IAPProduct> products)
        {
            base.ReceiveIAPProducts(products);

            // For a null or empty list the base call has already scheduled a retry. A non-null
            // list, even an empty one, still goes on to the leftover check and starts polling.
            if (products != null)
            {
                CheckIfReadyToConsumeLeftoverItems();

                if (!m_pollingStarted)
                {
                    UnityRunner.Instance.StartCoroutine(PollInitPackages());
                    m_pollingStarted = true;
                }
            }
        }

        public override void DoGameStartActions()
        {
            ExperimentsLoaded = true;
            CheckIfReadyToConsumeLeftoverItems();
        }

        /// <summary>
        /// Requires DidInit and the static ExperimentsLoaded flag. ConsumeLeftoverItems adds its
        /// own m_canConsume guard, so nothing is consumed before InitPackages has run.
        /// </summary>
        public void CheckIfReadyToConsumeLeftoverItems()
        {
            if (DidInit && ExperimentsLoaded)
            {
                ConsumeLeftoverItems();
            }
        }

        public override void InitPackages(string[] packageIds)
        {
            Debug.Log("Initializing packages: [" + String.Join(", ", packageIds) + "]");
            if (!didInitConfig)
            {
                GooglePaymentConfig config = PlatformConstants.GetConfig<GooglePaymentConfig>();

                // Without a config the library is not given a store key, but the event is still
                // subscribed and the flag is still set, so this block is not attempted again.
                if (config != null)
                {
                    IAP.init(config.StoreKey);
                }
                GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
                didInitConfig = true;
            }
            
            m_canConsume = true;

            // The same id array fills both id parameters. The result arrives later through
            // ReceiveIAPProducts.
            IAP.requestProductData(packageIds, packageIds, ReceiveIAPProducts);
        }

        /// <summary>
        /// Runs for as long as the runner does. Every 10 seconds it asks for re-initialisation, and
        /// RetryInitPackages allows only one waiting retry at a time, spaced at least 5 seconds
        /// apart.
        /// </summary>
        public IEnumerator PollInitPackages()
        {
            while (true)
            {
                yield return new WaitForSeconds(10f);
                Debug.Log("Polling packages...");
                    
                UnityRunner.Instance.StartCoroutine(RetryInitPackages());
            }
        }

        public override void Purchase(PurchaseAttempt attempt)
        {

            // Queued before the store call so that the verification event for this purchase can
            // find it.
            RecentAttempts.Enqueue(attempt);

            var resources = attempt.Package.CalculateAllResourcesGranted();
            var skuName = attempt.Package.PlatformId;

            // unconsume code
            if (UserManager.Instance.User.PotentiallyUnconsumedSkus.ContainsKey(skuName))
            {
                UserManager.Instance.User.PotentiallyUnconsumedSkus.Remove(skuName);
            }

            // The record saves the name, price and resource grants as they are now, so an
            // unconsumed purchase can later be rebuilt from these values. Any older record for the
            // same SKU is removed first.
            UserManager.Instance.User.PotentiallyUnconsumedSkus.Add(skuName, new LeftOverPurchase{ Name = attempt.Package.Name, Price = (float)attempt.Package.Price, ResourceGrants = resources });
            // Strict mode is read once here, so the callback uses the setting that was in force
            // when the purchase began.
            var isStrictMode = UserManager.Instance.StrictPurchaseGranting();

            IAP.purchaseConsumableProduct(skuName, 
                (success, transactionResult, error) => 
                {
                    if (success) 
                    {
                        // In strict mode, completion is left to VerifyAndroidPurchase, and the
                        // attempt stays queued for the verification event.
                        if (!isStrictMode)
                        {
                            attempt.TriggerComplete();                            
                        }

                        //unconsume code
                        if (UserManager.Instance.User.PotentiallyUnconsumedSkus.ContainsKey(skuName))
                        {
                            UserManager.Instance.User.PotentiallyUnconsumedSkus.Remove(skuName);
                        }
                    } 
                    else 
                    {    
                        attempt.TriggerError(error);
                        // Rebuilds the queue without this attempt while keeping the others in
                        // order, so a later verification event is not paired with a failed
                        // purchase.
                        RecentAttempts = new Queue<PurchaseAttempt>(RecentAttempts.Where(recent => recent != attempt));
                        UnityRunner.Instance.StartCoroutine(RetryInitPackages());

                    }
                });
        }

        /// <summary>
        /// Goes through every purchase the store library still holds. If a saved record exists, the
        /// package is rebuilt from the values saved at purchase time and the record is removed;
        /// otherwise the current package with that platform id is used.
        /// </summary>
        private void ConsumeLeftoverItems()
        {
            if (!m_canConsume)
                return;

            // Prevent double consumption
            m_canConsume = false;

            var user = UserManager.Instance.User;

            foreach (var purchase in IAP.androidPurchasedItems)
            {
                
                PurchasePackage package;
                
                if (user.PotentiallyUnconsumedSkus.ContainsKey(purchase.productId))
                {
                    LeftOverPurchase leftOverPurchase = user.PotentiallyUnconsumedSkus[purchase.productId];
                    
                    package = PurchasePackageFactory.BuildLeftOverPackage(leftOverPurchase.Name, purchase.productId, leftOverPurchase.Price, leftOverPurchase.ResourceGrants);
                    user.PotentiallyUnconsumedSkus.Remove(purchase.productId);

                }
                else
                {
                    package = PlatformConstants.PurchaseManager.GetPackageByPlatformId(purchase.productId);
                }

                // Products with no known package are consumed anyway and only logged. The log is
                // at error level unless the DisablePackageClearError experiment is 1.
                if (package == null)
                {
                    var savedPurchase = purchase; // copy local to prevent capturing a loop variable in closure below
                    IAP.consumeProduct(savedPurchase.productId, 
                        (success, transactionResult, error) => 
                        {                          
                            var errorMessage = "Could not find package for " + savedPurchase.productId + " but consuming it anyways to clear the queue.";
                            if (UserManager.Instance.GetExperiment("DisablePackageClearError") == 1)
                            {
                                Debug.Log(errorMessage);
                            }
                            else
                            {
                                Debug.LogError(errorMessage);
                            }
                        });

                    continue;
                }

                // The consume result is only logged, and the grant below goes ahead whether or not
                // consumption succeeded.
                IAP.consumeProduct(package.PlatformId, (success, transactionResult, error) =>
                {
                    if (success)
                        Debug.Log("Consumed product after-the-fact successfully: " + transactionResult.ProductId);
                    else
                        Debug.Log("Failed to consume product after-the-fact successfully: " + package.PlatformId + " " + error);
                });

                // A fresh attempt tagged LeftOver carries the grant. It completes at once, or in
                // strict mode only after the server verifies the stored receipt JSON and
                // signature.
                var tempAttempt = new PurchaseAttempt();
                tempAttempt.Package = package;
                tempAttempt.Source = "LeftOver";
                tempAttempt.Detail = string.Empty;

                if (!UserManager.Instance.StrictPurchaseGranting())
                {
                    tempAttempt.TriggerComplete();
                }
                else
                {
                    UnityRunner.Instance.StartCoroutine(VerifyAndroidPurchase(purchase.originalJson, purchase.signature, tempAttempt));
                }
            }
        }

        private void GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string data, string signature)
        {
            // With no queued attempt the event is ignored; otherwise the oldest attempt is paired
            // with this receipt.
            if (RecentAttempts != null && RecentAttempts.Count > 0)
            {
                UnityRunner.Instance.StartCoroutine(VerifyAndroidPurchase(data,signature,RecentAttempts.Dequeue()));
            }
        }

        /// <summary>
        /// Posts the receipt data, signature, product id and app prefix, then waits for the
        /// response text. A network error records an Unknown result and neither completes nor flags
        /// anything. A response equal to the platform id is tracked as Real and, in strict mode,
        /// completes the attempt. Any other text marks the purchase invalid and is tracked as Fake.
        /// </summary>
        private IEnumerator VerifyAndroidPurchase(string data, string signature, PurchaseAttempt attempt)
        {
            
            var formData = new WWWForm();
            formData.AddField("data", data);
            formData.AddField("signature",signature);
            formData.AddField("product", attempt.Package.PlatformId);
            formData.AddField("app", PlatformConstants.APP_PREFIX);

            // Send a request off
            var verificationEndpoint = new WWW("https://payments.example/androidReceiptValidator.dhd", formData);

            // Wait for a response
            yield return verificationEndpoint;

            // Have to track macro stats HERE rather than in purchase() so that verification values are accurate
            var package = attempt.Package;
            
            
            if (package != null)
            {
                var quantity = package.GetGrantValue("Credits");
                var vipPoints = package.GetGrantValue("VIPPoints");

                if (!String.IsNullOrEmpty(verificationEndpoint.error))
                {
                    StatsManager.Instance.TrackPurchaseVerification(package.PlatformId, quantity, package.Price, vipPoints, PurchaseVerificationResult.Unknown, attempt);
                }
                else
                {
                    if (UserManager.Instance.StrictPurchaseGranting() && verificationEndpoint.text == package.PlatformId)
                    {
                        attempt.TriggerComplete();
                    }

                    if (verificationEndpoint.text != attempt.Package.PlatformId)
                    {
                        UserManager.Instance.MarkInvalidPurchase();
                    }

                     StatsManager.Instance.TrackPurchaseVerification(package.PlatformId, quantity, package.Price, vipPoints, verificationEndpoint.text == package.PlatformId ? PurchaseVerificationResult.Real : PurchaseVerificationResult.Fake, attempt);
                }
                
            }
            else
            {
                Debug.LogError("Could not track payment verification; can't convert package to valid CreditPackage object.");
            }
            
        }

        #endregion
    }

}
