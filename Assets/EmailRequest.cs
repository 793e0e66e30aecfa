/*
 * Asks the player for an email address in return for a credit reward. Start writes the reward
 * amount into the prompt and starts with the submit button off, and OnEmailInput turns it back on
 * only while the text passes IsValidEmail. On submit, the address is stored on the user's stats,
 * logged and sent to the API. The reward is then added to the user's credits at once, without
 * waiting for the API reply, before the slot UI is refreshed and the dialog closes.
 */
using System;
using System.Net.Mail;
using UnityEngine;

using Astro;
using Astro.Api;
using Astro.Api.Requests;

public class EmailRequest : DialogView 
{
    // Fallback reward used when no config value is available
    private const int DEFAULT_REWARD = 1000;

	public tk2dUITextInput EmailInputBox;   
	public tk2dUIItem SubmitButton;
    public tk2dTextMesh RewardText;

	void Start () 
    {	
        // The "XXX" marker in the prompt is replaced with the reward in N0 format, for example
        // 1000 shown with group separators.
        RewardText.text = RewardText.text.Replace("XXX", GetCreditReward().ToString("N0"));
        RewardText.Commit();

        EmailInputBox.enabled = true;
		EmailInputBox.Text = string.Empty;
        ToggleSendButtonEnabled(false);

        StatsManager.Instance.QuickEvent("emailRequestDialogView");
	}
		
	void SubmitButtonClick() 
    {
        // The same check gates the button, but it is run again here on the current text.
        if (IsValidEmail()) 
        {
            string input = EmailInputBox.Text;

            UserManager.Instance.User.Stats.RegisteredEmail = input;

            StatsManager.Instance.LogEvent(
                "emailRequestSubmit",
                new System.Collections.Generic.Dictionary<string, object>
                {
                    { "email", input }
                },
                false
            );

            AstroCore.Api.SubmitEmailAddress(new SubmitEmailAddressRequest { Email = input }, SubmitEmailAddressHandler(input));

            // The reward is granted even if the API call later fails or times out; those handlers
            // only log.
            int creditsToAward = GetCreditReward();
            UserManager.Instance.User.Credits += creditsToAward;
            StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "emailRequest", creditsToAward);
            UpdateCredits();

            Close();
        }
        else
        {
            ToggleSendButtonEnabled(false);
        }
    }

	public void ClearButtonPressed() 
    {
		EmailInputBox.Text = string.Empty;
        ToggleSendButtonEnabled(false);
	}

    public void OnEmailInput()
    {
        ToggleSendButtonEnabled(IsValidEmail());
    }

    private bool IsValidEmail()
    {
        try
        {
            var addr = new System.Net.Mail.MailAddress(EmailInputBox.Text);
            // MailAddress throws on text it cannot parse, which the catch turns into false. The
            // host must contain a dot, and its first dot must come before the last two characters.
            // For example, "b.co" has its dot at 1 < 2, so it passes; "bc.d" has its dot at 2, not
            // < 2, so it fails.
            return !string.IsNullOrEmpty(addr.Host) && addr.Host.Contains(".") && addr.Host.IndexOf(".") < addr.Host.Length - 2;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private void ToggleSendButtonEnabled(bool enable)
    {
        var buttonState = enable ? "ui_button_chrome_green" : "ui_button_chrome_gray";
        // Disabling the collider stops the button from registering clicks; the sprite swap only
        // changes its look.
        SubmitButton.GetComponent<Collider>().enabled = enable;
        var chrome = SubmitButton.GetComponentInChildren<tk2dSlicedSprite>();
        if (chrome)
        {
            chrome.SetSprite(buttonState);
        }
    }

    /// <summary>
    /// The three delegates handle success, error and timeout. Only success records the address, and
    /// the other two log the same failure event.
    /// </summary>
    private AstroHandler SubmitEmailAddressHandler(string emailAddress)
    {
        return new AstroHandler(delegate(Astro.Api.Responses.IAstroResponse response)
        {
            UnityEngine.Debug.Log("Successfully submitted email: " + emailAddress);
            RocketNetwork.EmailAddresses.Add(emailAddress);
        },
        delegate(Astro.Api.Responses.ErrorResponse e)
        {
            UnityEngine.Debug.Log("Failed to submit email: " + emailAddress);
            StatsManager.Instance.QuickEvent("emailRequestFailed");
        },
        delegate(Astro.Api.Responses.ErrorResponse e)
        {
            UnityEngine.Debug.Log("Timed out trying to submit email: " + emailAddress);
            StatsManager.Instance.QuickEvent("emailRequestFailed");
        });
    }

    private void UpdateCredits()
    {
        // If no UILogic exists in the scene, the displayed credits are simply not refreshed.
        UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic)); 

        if (uiLogic != null && uiLogic.CurrentSlotMachineUI != null)
        {
			uiLogic.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
        }
    }

    private int GetCreditReward()
    {
        SweepstakesConfig config = PlatformConstants.GetConfig<SweepstakesConfig>();
        // With no SweepstakesConfig available, the reward falls back to 1000.
        return config == null ? DEFAULT_REWARD : config.EmailCollectionReward;
    }

}
