/*
 * Payment platform that does no store work. InitPackages only marks the platform as initialised,
 * and DoGameStartActions and Purchase take no action. The empty constructor relies on the base
 * class, which already sets DidInit.
 */
using UnityEngine;
using Assets.Payments;

namespace Assets.Payments
{
    public class FacebookPaymentPlatform : PaymentPlatform
    {
        
        #region implemented abstract members of PaymentsPlatform

        public FacebookPaymentPlatform()
        {
        }

        public override void InitPackages(string[] packageIds)
        {
            DidInit = true;
        }

        public override void DoGameStartActions()
        {
            
        }

        public override void Purchase(PurchaseAttempt attempt)
        {
        }

        #endregion
    }
}
