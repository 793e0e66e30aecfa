/*
 * Shows the active sale as a dialog that scales in. Start calls Setup, which fills in the discount
 * and fills each slot with credits and prices from the "SalePage" packages, sorted by ascending
 * price. Setup also wires the buttons and starts a coroutine that refreshes the countdown every
 * second and closes the dialog once no sale is active. A purchase click queues a PurchaseExecutor
 * dialog for the chosen package. The executor's success hides this dialog's object and invokes the
 * callback stored by Initialize, and its close also closes this dialog. Close raises OnClosed
 * before the base close runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine.VIP.Data;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class SaleDialog : DialogView
{
    /// <summary>
    /// Slot count passed to GetPackagesForPage when requesting the sale packages.
    /// </summary>
    public const int NumberOfSlots = 3;

    public Transform scaleRoot;
    public tk2dTextMesh PercentageDiscount;
    public tk2dTextMesh BonusDiscountText;
    public tk2dTextMesh EndsInText;
    public tk2dTextMesh SaleTimer;
    public tk2dUIItem CloseButton;
    public tk2dSprite SaleText;
    public tk2dUIItem[] PurchaseButtons;
    public tk2dTextMesh[] CreditAmount;
    public tk2dTextMesh[] WasCost;
    public tk2dTextMesh[] NowCost;
    public tk2dTextMesh[] VIPPointText;

    public GameObject LeftBacking;
    public tk2dSprite LeftCoins;
    public GameObject RightBacking;
    public tk2dSprite RightCoins;

    public GameObject VIPStacking;
    public tk2dSprite VIPStackingIcon;
    public tk2dTextMesh VIPStackingAmount;

    public event System.Action OnClosed;

    /// <summary>
    /// Set through Initialize and invoked only after a purchase succeeds; if it is still null at
    /// that point, the call is skipped.
    /// </summary>
    Action OnPurchaseComplete;

    void Start()
    {
        Setup();
    }

    void Setup()
    {
        var activeSale = SaleManager.Instance.ActiveSale;
        // The discount is a fraction multiplied by 100, so 0.25 is shown as "25%".
        PercentageDiscount.text = string.Format("{0}%", activeSale.PercentageDiscount * 100);
        PercentageDiscount.Commit();

        CloseButton.OnClick += CloseButton_OnClick;

        // Throws after the discount text and close button are already set up, so a missing
        // VIPConfig leaves a partly filled dialog.
        var vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        if (vipConfig == null)
        {
            throw new InvalidOperationException("Unable to show VIP Purchase dialog as no VIPConfig exists in PlatformConstants");
        }

        // The tier is used later as a direct index into vipConfig.Tiers, and a tier of 0 hides the
        // stacking panel.
        var tier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User, vipConfig.Tiers);

        var packages = PlatformConstants.PurchaseManager.GetPackagesForPage("SalePage", NumberOfSlots);
        // Sorts ascending by price, so slot 0 gets the cheapest package; the click handlers read
        // this sorted list.
        packages.Sort((p1, p2) => p1.Price - p2.Price);

        // The loop length is set by PurchaseButtons, so packages, CreditAmount and WasCost need at
        // least that many entries; VIPPointText may be shorter and is checked below.
        for (int i = 0; i < PurchaseButtons.Length; ++i)
        {
            // Must be used to prevent closure over iterator value;
            var capturedIndex = i;
            // The lambda looks up packages[capturedIndex] at click time, using the copied index
            // rather than the loop variable.
            PurchaseButtons[i].OnClick += () => OnPurchaseClick(packages[capturedIndex]);

            var package = packages[i];
            CreditAmount[i].text = string.Format("{0:N0}", package.GetGrantValue("Credits"));
            CreditAmount[i].Commit();
            // Prices are in cents, so an OriginalPrice of 1999 shows "WAS $19.99".
            WasCost[i].text = string.Format("WAS ${0:0.00}", package.OriginalPrice / 100f);
            WasCost[i].Commit();

            var genericButton = PurchaseButtons[i].gameObject.GetComponent<GenericButton>();
            genericButton.SetText(string.Format("${0:0.00}", package.Price / 100f));

            // Slots past the end of VIPPointText keep their credit label as is and get no VIP
            // label.
            if (i >= VIPPointText.Length)
            {
                continue;
            }

            if (package.GetGrantValue("VIPPoints") > 0)
            {
                VIPPointText[i].gameObject.SetActive(true);
                VIPPointText[i].text = string.Format("+{0:n0} VIP", package.GetGrantValue("VIPPoints"));
            }
            else
            {
                // Since we don't need the VIP icon, lets make the text bolder
                VIPPointText[i].gameObject.SetActive(false);
                // Moves the credit label down one unit and sets its scale outright to 1.5 on y,
                // replacing any scale set in the prefab.
                CreditAmount[i].transform.localPosition = new Vector3(CreditAmount[i].transform.localPosition.x,
                    CreditAmount[i].transform.localPosition.y - 1,
                    CreditAmount[i].transform.localPosition.z);
                CreditAmount[i].transform.localScale = new Vector3(1.0f, 1.5f, 1.0f);
            }
        }

        // The coroutine keeps running while this component runs; it shows the timer and closes the
        // dialog when the sale ends.
        StartCoroutine(SaleCheckCoroutine());

        if (this.SaleText != null)
        {
            this.SaleText.SetSprite(activeSale.TitleGraphicOverride);
        }

        // The panel needs both a positive "AddsToVIP" experiment value and a non-zero tier;
        // otherwise it is hidden if present.
        if (UserManager.Instance.GetExperiment("AddsToVIP") > 0 && tier > 0)
        {
            if (this.VIPStacking != null)
            {
                this.VIPStacking.SetActive(true);
                var tierConfig = vipConfig.Tiers[tier];
                if (this.VIPStackingIcon != null)
                {
                    this.VIPStackingIcon.SetSprite(tierConfig.Name);
                }

                if (this.VIPStackingAmount != null)
                {
                    // CreditBonusPercent is a fraction, so 0.15 is shown as "15% CREDITS".
                    this.VIPStackingAmount.text = Mathf.Round(tierConfig.CreditBonusPercent * 100.0f) + "% CREDITS";
                }
            }
        }
        else if (this.VIPStacking != null)
        {
            this.VIPStacking.SetActive(false);
        }

        // Saves the authored scale, collapses the root to zero, then tweens it back to the saved
        // scale over 0.5 seconds.
        var endScale = scaleRoot.localScale;
        scaleRoot.localScale = Vector3.zero;
        HOTween.To(scaleRoot, 0.5f,
            new TweenParms().Prop("localScale", endScale));

        StatsManager.Instance.LogEvent("saleDialogView", new Dictionary<string, object> { { "sale", activeSale.Key } }, false);
    }

    public void Initialize(Action onPurchaseComplete)
    {
        OnPurchaseComplete = onPurchaseComplete;
    }

    /// <summary>
    /// Polls once a second. An empty remaining-time string hides the timer and the "ends in" label.
    /// The timer text is committed only when it changes.
    /// </summary>
    IEnumerator SaleCheckCoroutine()
    {
        while (true)
        {
            if (SaleManager.Instance.ActiveSale != null)
            {
                var timeRemaining = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
                SaleTimer.gameObject.SetActive(!string.IsNullOrEmpty(timeRemaining));
                if (EndsInText != null)
                {
                    EndsInText.gameObject.SetActive(!string.IsNullOrEmpty(timeRemaining));
                }

                if (SaleTimer.gameObject.activeSelf)
                {
                    if (timeRemaining != SaleTimer.text)
                    {
                        SaleTimer.text = timeRemaining;
                        SaleTimer.Commit();
                    }
                }
            }
            else
            {
                Close();
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Does nothing if no UILogic is found. With no active sale, the sale name passed to the
    /// executor is an empty string.
    /// </summary>
    public void OnPurchaseClick(PurchasePackage package)
    {
        var saleName = SaleManager.Instance.ActiveSale != null ? SaleManager.Instance.ActiveSale.Key : string.Empty;
        var UI= (UILogic) FindObjectOfType(typeof(UILogic));
        if (UI != null)
        {
            var executor = UI.DialogManager.CreateDialog<Assets.Payments.PurchaseExecutor>("PurchaseExecutor");
            // The executor may report success after this dialog is gone, so the object is captured
            // and null-checked before hiding it.
            var capturedGO = this.gameObject;
            executor.OnSuccess += () =>
            {
                if (capturedGO != null)
                {
                    capturedGO.SetActive(false);
                }

                if (this.OnPurchaseComplete != null)
                {
                    this.OnPurchaseComplete();
                }
            };

            // Closing the executor also closes this dialog, which raises OnClosed.
            executor.OnClose += this.Close;
            executor.Init(package, "saleDialog", saleName);

            UI.DialogManager.Queue(executor, true);
        }
    }

    /// <summary>
    /// Listeners are notified before the base close runs.
    /// </summary>
    public override void Close()
    {
        if (this.OnClosed != null)
        {
            this.OnClosed();
        }

        base.Close();
    }

    /// <summary>
    /// Closes first, then logs the cancel, using "n/a" when no sale is active.
    /// </summary>
    private void CloseButton_OnClick()
    {
        this.Close();

        var sale = SaleManager.Instance.ActiveSale;
        var saleName = sale != null ? sale.Key : "n/a";
        StatsManager.Instance.LogEvent("saleDialogCancel", new Dictionary<string, object> { { "sale", saleName } }, false);
    }
}
