/*
 * Lets the player pick between two bets on a progressive-jackpot machine. The qualifying bet is
 * the config's MinBet, and the other bet is the first entry of the bets for the player's level.
 * Init must run first: it loads the config, wires both buttons and labels them. Either press sets
 * the user's bet and the machine UI's bet, enables the progressive UI, closes the dialog, then
 * shows a green or red toaster. ShouldShowBetSelect returns true only for machines whose
 * progressive config exists and whose default bet is below MinBet.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class SimpleProgressiveBetDialog : DialogView
{
    public tk2dUIItem QualifyingBtn;
    public tk2dUIItem NonQualifyingBtn;
    public tk2dTextMesh GrandJackpotText;

    private double m_qualifyingBetAmount;
    private double m_nonQualifyingBetAmount;
    private string m_machineName;
    private BaseMachineSpecificUI m_machineUI;
    private ProgressiveJackpotConfig m_machineProgressiveJackpotConfig;

    public void Init(SlotConfig slotConfig, BaseMachineSpecificUI machineUI)
    {
        m_machineName = slotConfig.Name;
        m_machineUI = machineUI;

        m_machineProgressiveJackpotConfig = GameConfig.Instance.GetProgressiveConfigForMachine(m_machineName);

        // Handlers are attached to OnDown, so they fire on press rather than on a full click.
        QualifyingBtn.OnDown += QualifyingButonClicked;
        NonQualifyingBtn.OnDown += NonQualifyingClicked;
        StatsManager.Instance.LogEvent("ProgressiveBetSelectDialogView", new Dictionary<string, object> { { "Machine", m_machineName } }, false);

        var betAmounts = Util.GetBets(UserManager.Instance.User.Level.LevelNum, slotConfig);

        // Requires at least one bet for the player's level.
        m_nonQualifyingBetAmount = betAmounts[0].BetAmount;
        // Init does not null-check the progressive config, unlike ShouldShowBetSelect.
        m_qualifyingBetAmount = m_machineProgressiveJackpotConfig.MinBet;

        QualifyingBtn.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0:n0}", m_qualifyingBetAmount);
        NonQualifyingBtn.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0:n0}", m_nonQualifyingBetAmount);
    }

    private void QualifyingButonClicked()
    {
        StatsManager.Instance.LogEvent("ProgressiveBetSelectDialog", new Dictionary<string, object> { { "QualifyingBet", true }, { "Machine", m_machineName }, { "Amount", m_qualifyingBetAmount } }, false);
        HandleBetPress(m_qualifyingBetAmount);
        m_machineUI.ShowGreenProgressiveToaster();
    }

    private void NonQualifyingClicked()
    {
        // The red toaster is told the qualifying bet, the one to play to qualify.
        StatsManager.Instance.LogEvent("ProgressiveBetSelectDialog", new Dictionary<string, object> { { "QualifyingBet", false }, { "Machine", m_machineName }, { "Amount", m_nonQualifyingBetAmount } }, false);
        HandleBetPress(m_nonQualifyingBetAmount);
        m_machineUI.ShowRedProgressiveToaster(m_qualifyingBetAmount);
    }

    private void HandleBetPress(double betAmount)
    {
        UserManager.Instance.SetBet(betAmount);
        m_machineUI.Bet = betAmount;
        m_machineUI.ModifyProgressiveUI(true);
        Close();
    }

    void Update()
    {
        // Skips all work until Init has set the machine name.
        if (GrandJackpotText == null || m_machineName == null)
        {
            return;
        }

        // The grand jackpot is shown only when its cap is positive, and is re-read and formatted
        // to two decimals every frame.
        if (m_machineProgressiveJackpotConfig.GrandJackpotCap > 0)
        {
            GrandJackpotText.text = string.Format("{0:n2}", UserManager.Instance.User.GetJackpot(m_machineName, "GrandJackpot"));
        }
    }

    public static bool ShouldShowBetSelect(SlotConfig slotConfig)
    {
        var progConfig = GameConfig.Instance.GetProgressiveConfigForMachine(slotConfig.Name);
        if (progConfig == null)
            return false;
        var defaultBet = UserManager.Instance.GetDefaultBet(slotConfig);

        // For example, a default bet of 100 with a MinBet of 500 returns true and shows the
        // dialog.
        return defaultBet < progConfig.MinBet;
    }
}
