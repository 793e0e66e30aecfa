/*
 * After a spin, this gives the spin to the challenge manager and then decides which challenge
 * dialog, if any, to show. When the DailyChallenges experiment is 1, it walks every challenge and
 * may request several completion dialogs plus a summary one. Otherwise it looks only at the active
 * challenge and shows either its completion dialog or its intro dialog. AutoComplete is off, so
 * the operation ends only through Complete, called either directly in Process or from
 * OnChallengeDialogClosed.
 */
using System.Collections;

public class ChallengeOnSpinResultOperation : MachineViewOperation
{
    private Engine.Spin Spin;
    private Engine.User User;
    private DialogView ChallengeDialog;
    private SimpleMachineView View;

    public ChallengeOnSpinResultOperation(SimpleMachineView view, Engine.Spin spin, Engine.User user) : base(view)
    {
        Skippable = false;
        AutoComplete = false;
        View = view;
        this.Spin = spin;
        this.User = user;
    }

    protected override System.Collections.IEnumerator Process()
    {
        ChallengeManager.Instance.OnSpinResult(this.Spin, this.Config, View.Root.UI);

        // This is read after OnSpinResult has been given this spin.
        var challenge = ChallengeManager.Instance.ActiveChallenge;

        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            if (!(ChallengeManager.Instance.IsDailyChallengesCompleted(User)))
            {
                int challengesCompleted = 0;
                int challengesRedeemed = 0;
                var challenges = ChallengeManager.Instance.GetChallenges();
                // Only challenges that are both completed and repeatable are counted. Each such
                // challenge that is not yet redeemed requests its own completion dialog, so one
                // pass can open several.
                foreach (var ch in challenges)
                {
                    var data = ChallengeManager.Instance.FetchOrCreateUserData(User, ch);
                    // check if complete
                    if (data.Completed && ch.Repeatable)
                    {
                        challengesCompleted++;
                        if (data.Redeemed)
                        {
                            challengesRedeemed++;
                        }
                        else
                        {
                            ChallengeManager.Instance.InitChallengeDialog(View.Root.UI, ch, "completion", OnChallengeDialogClosed, true);
                        }
                    }
                }
                // Both counts must reach the requirement. With a requirement of 3, three completed
                // but two redeemed opens nothing here. Once all three are redeemed, a completion
                // dialog is requested with a null challenge.
                if (challengesCompleted >= Engine.GameConfig.Instance.ManagedGameConfig.DailyChallengeRequiredNum
                    && challengesRedeemed >= Engine.GameConfig.Instance.ManagedGameConfig.DailyChallengeRequiredNum)
                {
                    ChallengeManager.Instance.InitChallengeDialog(View.Root.UI, null, "completion", OnChallengeDialogClosed, false);
                }
            }
            // This runs whether or not dialogs were requested above, so the daily path does not
            // wait for them to close.
            Complete();
        }
        else if (challenge != null)
        {
            // check for completion
            if (ChallengeManager.Instance.IsCompleted(challenge))
            {
                ChallengeManager.Instance.InitChallengeDialog(View.Root.UI, challenge, "completion", OnChallengeDialogClosed, false);
            }
            // if challenge still active, check if we need to show the introduction
            else
            {
                // The intro dialog passes the machine name instead of "completion". It appears
                // only while the user lacks the per-challenge seen flag; otherwise the operation
                // finishes at once.
                if (!User.HasFlag("ChallengeDialogSeen_" + challenge.Key))
                {
                    ChallengeManager.Instance.InitChallengeDialog(View.Root.UI, challenge, View.Root.GetMachineName(), OnChallengeDialogClosed, false);
                }
                else
                {
                    this.Complete();
                }
            }
        }
        else
        {
            Complete();
        }

        yield break;

    }

    /// <summary>
    /// This is the close callback given to every InitChallengeDialog call. It completes the
    /// operation and unsubscribes from the manager's current dialog. It refreshes the slot machine
    /// challenge UI only when the experiment is 0 and each link from View down to
    /// CurrentSlotMachineUI is non-null.
    /// </summary>
    protected void OnChallengeDialogClosed()
    {
        Complete();
        ChallengeManager.Instance.CurrentChallengeDialog.OnDialogClosed -= this.OnChallengeDialogClosed;

        if (UserManager.Instance.GetExperiment("DailyChallenges") == 0 && View != null && View.Root != null && View.Root.UI != null && View.Root.UI.CurrentSlotMachineUI != null)
        {
            View.Root.UI.CurrentSlotMachineUI.UpdateChallengeUI();
        }
    }
}
