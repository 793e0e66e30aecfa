/*
 * Dialog that runs one purchase from start to finish. Init must supply the package, source and
 * detail before Unity calls Start. Start hides both child dialogs and starts TryPurchase.
 * TryPurchase asks the purchase manager for an attempt, waits for it to leave Pending, updates the
 * user's purchase records on completion, then passes control to ShowSuccess or ShowError. Closing
 * goes through OnCloseInternal or the error button, and the OnSuccess, OnError and OnClose
 * callbacks let the caller react.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Payments;

namespace Assets.Payments
{
    public class PurchaseExecutor : DialogView
    {
        public System.Action OnSuccess { get; set; }
        public System.Action OnError { get; set; }
        public System.Action OnClose { get; set; }

        public PurchaseMessageDialog MessageDialog;
        public PurchaseCelebrationDialog CelebrationDialog;

        private PurchasePackage m_package;
        /// <summary>
        /// Filled by ShowSuccess from the attempt. OnCloseInternal reads it to decide whether to
        /// run the follow-up offer.
        /// </summary>
        private IPackageModule m_granted;
        private string m_source;
        private string m_detail;
        private bool m_showCelebration;

        public void Init(PurchasePackage package, string source, string detail = "", bool showCelebration = true)
        {
            m_package = package;
            m_source = source;
            m_detail = detail;
            m_showCelebration = showCelebration;
        }

        void Start()
        {
            MessageDialog.gameObject.SetActive(false);
            CelebrationDialog.gameObject.SetActive(false);

            // Runs on the shared UnityRunner rather than on this dialog, so the wait lasts as long
            // as that runner does.
            UnityRunner.Instance.StartCoroutine(TryPurchase(m_package, m_source, m_detail));
        }

        private IEnumerator TryPurchase(PurchasePackage package, string source, string detail)
        {
            var attempt = PlatformConstants.PurchaseManager.Purchase(package, source,detail);
            ShowWaiting(attempt);

            
            // After 30 seconds the error is shown once, but polling carries on every frame. If the
            // attempt completes later, success is shown as well: completion at 40 seconds shows
            // the error at 30 and success at 40.
            var timeout = System.DateTime.UtcNow + System.TimeSpan.FromSeconds(30);
            bool timedOut = false;
            while (attempt.State == PurchaseAttempt.PurchaseState.Pending)
            {
                if (System.DateTime.UtcNow >= timeout && !timedOut)
                {
                    ShowError(attempt);
                    timedOut = true;
                }
                yield return null;
            }

            if (attempt.State == PurchaseAttempt.PurchaseState.Complete)
            {
                // LargestPurchase keeps the highest price seen, while LastPurchase is always
                // overwritten with this price.
                if (package.Price > UserManager.Instance.User.GetResource("LargestPurchase").Count)
                {
                    UserManager.Instance.User.GetResource("LargestPurchase").Count = package.Price;
                }
                UserManager.Instance.User.GetResource("LastPurchase").Count = package.Price;

                if(RTTournamentManager.Instance.IsConnected)
                    RTTournamentManager.Instance.Rejoin();

                ShowSuccess(attempt);
            }
            else if (!timedOut)
            {
                // Any final state other than Complete shows the error, unless the timeout has
                // already shown it.
                ShowError(attempt);
            }
        }

        public void ShowWaiting(PurchaseAttempt attempt)
        {
            if (MessageDialog != null) MessageDialog.ShowWaiting();
        }

        public void ShowSuccess(PurchaseAttempt attempt)
        {
            m_granted = attempt.Granted;
            UILogic uui = Object.FindObjectOfType<UILogic>();
            PurchaseUILogic purchaseUI = Object.FindObjectOfType<PurchaseUILogic>();

            UserManager.Instance.User.SetDate("SpecialDealEnd", System.DateTime.UtcNow);
            if (purchaseUI != null)
                purchaseUI.ToggleBuyButtons(false);

            // Queued SpecialDealDialog instances are closed, and all other queued dialogs are left
            // in place.
            List<DialogView> queuedDialogs = uui.DialogManager.GetQueuedDialogs().ToList();
            for (int i = 0; i < queuedDialogs.Count; i++)
            {
                if (queuedDialogs[i] is SpecialDealDialog)
                {
                    queuedDialogs[i].Close();
                }
            }
            
            if (m_showCelebration)
            {
                // The celebration dialog is preferred and hides the message dialog; the message
                // dialog's success view is the fallback. Either close button leads to
                // OnCloseInternal.
                if (CelebrationDialog != null)
                {
                    if (MessageDialog != null)
                    {
                        MessageDialog.gameObject.SetActive(false);
                    }
                    CelebrationDialog.gameObject.SetActive(true);
                    CelebrationDialog.SetData(m_granted);
                    CelebrationDialog.CloseButton.OnClick += OnCloseInternal;
                }
                else if (MessageDialog != null)
                {
                    MessageDialog.ShowSuccess();
                    MessageDialog.CloseButton.OnClick += OnCloseInternal;
                }

                PiggyBankLobbyLogic logic = Object.FindObjectOfType<PiggyBankLobbyLogic>();
                // The piggy bank display is refreshed only when the PiggyBank experiment is 1 and
                // the lobby logic exists.
                if (logic != null && UserManager.Instance.GetExperiment("PiggyBank") == 1)
                {
                    logic.UpdateCurrentPiggyBank();
                    logic.UpdateCoinStack();
                }

                // Recalculating the credits ensures the user is up to date on their money.
                // A change in cash only happens when money is granted;
                // i.e. this only occurs after a success.
                if(uui.CurrentSlotMachineUI != null)
                {
                    uui.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
                    if(uui.CurrentSlotMachineUI is HourlyMachineSpecificUI)
                        (uui.CurrentSlotMachineUI as HourlyMachineSpecificUI).UpdateResources();
                    else if (uui.CurrentSlotMachineUI is MissionMachineSpecificUI)
                        (uui.CurrentSlotMachineUI as MissionMachineSpecificUI).UpdateSecondaryResource();
                }
                LobbyMissionLogic mLogic = Object.FindObjectOfType<LobbyMissionLogic>();
                if (mLogic != null)
                {
                    mLogic.UpdateSecondaryResource();
                }
                SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
                SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip);
            }
            else
            {
                // Without a celebration the dialog closes right away, before OnSuccess runs.
                OnCloseInternal();
            }

            if (OnSuccess != null) OnSuccess();
            ChallengeManager.Instance.UpdatePurchaseChallenge(uui, UserManager.Instance.User, true);
        }

        /// <summary>
        /// Close runs first, which also refreshes VIP data. If the grant includes credits, buy-page
        /// success notifications are scheduled and any active offer for that trigger is loaded.
        /// OnClose runs last.
        /// </summary>
        private void OnCloseInternal()
        {
            Close();
            if (m_granted.GetGrantValue("Credits") > 0)
            {
                TriggerParams triggerParams = new TriggerParams();
                IncentiveManager.Instance.ScheduleTriggeredNotifications<BuyPageSuccessTrigger, TriggerParams>(triggerParams);

                SpecialOffer specialOffer = SpecialOfferManager.Instance.GetActiveOffer<BuyPageSuccessTrigger, TriggerParams>(new TriggerParams());
                if (specialOffer != null)
                {
                    UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(specialOffer));
                }
            }

            if (OnClose != null) OnClose();
        }

        public override void Close()
        {
            UserManager.Instance.UpdateVIPData();
            base.Close();
        }

        /// <summary>
        /// With a message dialog, closing and OnError wait for its close button; without one, both
        /// happen at once. A buy-page cancel offer is then shown unless the package name contains
        /// "auto".
        /// </summary>
        private void ShowError(PurchaseAttempt attempt)
        {
            if (MessageDialog != null)
            {
                MessageDialog.ShowError(attempt.Package.PlatformId);
                MessageDialog.CloseButton.OnClick += () => {
                    if (this.gameObject != null) Close();
                    if (OnError != null) OnError();

                };
            }
            else
            {
                Close();
                if (OnError != null) OnError();
            }

            SpecialOffer specialOffer = SpecialOfferManager.Instance.GetActiveOffer<BuyPageCancelTrigger, TriggerParams>(new TriggerParams());
            if (specialOffer != null && !m_package.Name.Contains("auto"))
            {
                UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(specialOffer));
            }
        }
    }

}
