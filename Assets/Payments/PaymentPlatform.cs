/*
 * Base class for store platforms. Subclasses supply the init, game-start and purchase behaviour.
 * The base handles the product-data reply and the throttled re-initialisation that all platforms
 * share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

namespace Assets.Payments
{
    public abstract class PaymentPlatform
    {
        public  bool DidInit { get; protected set; }

        protected DateTime m_lastRetryInitTime;
        protected bool m_isAlreadyRetrying;

        public bool forceBadReceiptDebugFlag { get; set; }
        
        public abstract void InitPackages(string[] packageIds);
        public abstract void DoGameStartActions();
        public abstract void Purchase(PurchaseAttempt attempt);

        protected PaymentPlatform()
        {
            m_lastRetryInitTime = DateTime.MinValue;
            // DidInit starts true, and ReceiveIAPProducts sets it true again; nothing in this
            // class sets it false.
            DidInit = true;
        }

        public virtual void ReceiveIAPProducts(List<IAPProduct> products)
        {

            if (products == null || products.Count == 0)
            {
                Debug.Log("Received null / empty IAP back from requestProductData; retrying...");
                UnityRunner.Instance.StartCoroutine(RetryInitPackages());
            }
            else
            {
                Debug.Log("Successfully received: " + products.Count + " packages from requestProductData.");
                DidInit = true;
            }
        }

        /// <summary>
        /// Only one retry can wait at a time; calls made while one is waiting return at once and
        /// are dropped. Retries are spaced at least 5 seconds apart: with the last one at t=0, a
        /// call at t=2 waits until t=5. The first retry runs at once because the last retry time
        /// starts at DateTime.MinValue.
        /// </summary>
        public  IEnumerator RetryInitPackages()
        {
            if (!m_isAlreadyRetrying)
            {
                m_isAlreadyRetrying = true;

                yield return new WaitWhile(() => (DateTime.Now - m_lastRetryInitTime).TotalSeconds < 5);

                m_lastRetryInitTime = DateTime.Now;
                PlatformConstants.PurchaseManager.RetryInitPackages();
                m_isAlreadyRetrying = false;
            }
        }
    }

}
