/*
 * A machine feature component that, once the sibling SimpleMachineView has initialised, checks its
 * prefab links against the machine's multi-scatter jackpot config. Only when the linked module
 * count equals the config's jackpot count does it fill each module's count and reward texts and
 * hide the win graphic and glow. Every other mismatch is logged and the feature stays unset.
 * UpdateJackpotTexts is public, so it can be run again with a config to recompute the rewards for
 * the current bet.
 */
using Engine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiScatterJackpotFeatureView : MonoBehaviour
{
    #region Member Variables

    public GameObject WinGraphic;
    public GameObject JackpotModuleGlowVFX;
    /// <summary>
    /// Module index i is paired with MatchCounts[i] and Jackpots[i] of the config.
    /// </summary>
    public List<MultiScatterJackpotModule> JackpotModules;

    #endregion Member Variables

    #region Properties

    private SimpleMachineView MachineView { get; set; }
    private MultiScatterJackpotResult MultiScatterJackpotResult { get; set; }

    #endregion Properties

    #region Methods

    private void Start()
    {
        // The view must sit on the same GameObject; without it, the feature logs once and does
        // nothing further.
        MachineView = GetComponent<SimpleMachineView>();

        if (MachineView == null)
        {
            Debug.LogWarning("Failed to initialize MultiScatterJackpotFeatureView because the SimpleMachineView could not be found");
            return;
        }

        // All checks run inside the view's init callback, where MachineView.Machine.Config is
        // read.
        MachineView.SubscribeToInit(() =>
        {
            // A missing graphic link is only logged; setup continues regardless.
            if (WinGraphic == null ||
                JackpotModuleGlowVFX == null)
            {
                Debug.Log("Missing WinGraphic or JackpotModuleGlowVFX linkage in MultiScatterJackpotFeatureView for machine: " + MachineView.Machine.Config.Name);
            }

            if (this.JackpotModules != null)
            {
                var config = MachineView.Machine.Config.GetMultiScatterJackpotConfigForMachine(MachineView.Machine.Config.Name);
                if (config != null)
                {
                    // On a mismatch, Init is skipped entirely and the texts keep their prefab
                    // values. Equal counts mean Jackpots[i] exists for every module index.
                    if (this.JackpotModules.Count != config.Jackpots.Count)
                    {
                        Debug.LogWarning("Your Game.bytes for machine " + MachineView.Machine.Config.Name + " in the MulticatterJackpot tab has " + config.Jackpots.Count + " jackpots, but " + this.JackpotModules.Count + " is linked in the prefab.");
                    }
                    else
                    {
                        Init(config);
                    }
                }
                else
                {
                    Debug.LogWarning("Machine not found in the MultiScatterConfig tab in Game.bytes: " + MachineView.Machine.Config.Name);
                }
            }
            else
            {
                Debug.LogWarning("Missing JackpotModules linkage.  Make sure to drag the prefabs in to the slotmachine MultiScatterJackpotFeatureView! Feature Abort!");
            }
        });
    }

    private void Init(MultiScatterJackpotConfig multiScatterJackpotConfig)
    {
        UpdateJackpotTexts(multiScatterJackpotConfig);
        WinGraphic.SetActive(false);
        JackpotModuleGlowVFX.SetActive(false);
    }

    /// <summary>
    /// For each module, the count text shows MatchCounts[i] and the reward text shows Jackpots[i],
    /// scaled by the bet when EnableScale is on.
    /// </summary>
    public void UpdateJackpotTexts(MultiScatterJackpotConfig multiScatterJackpotConfig)
    {
        for (int i=0; i<JackpotModules.Count; i++)
        {
            if (JackpotModules[i] != null)
            {
                if (JackpotModules[i].CountText != null)
                {
                    JackpotModules[i].CountText.text = Convert.ToString(multiScatterJackpotConfig.MatchCounts[i]);
                }
                else
                {
                    Debug.LogWarning("multi scatter jackpot module " + i + " CountText is not linked in the prefab");
                }

                if (JackpotModules[i].RewardText != null)
                {
                    double rewardMulti = multiScatterJackpotConfig.Jackpots[i];
                    // With scaling on and a bet at or above MinBet, the reward becomes Jackpots[i]
                    // times BetAmount / MinBet and the text turns green. For example, 500 with
                    // MinBet 100 and a bet of 200 gives 1000. Below MinBet the reward stays
                    // unscaled and the text turns red.
                    if (multiScatterJackpotConfig.EnableScale)
                    {
                        if (UserManager.Instance.User.BetAmount >= multiScatterJackpotConfig.MinBet)
                        {
                            // Color components are on a 0 to 1 scale, so 255 is beyond full
                            // intensity, while color2 uses 100/255 for a darker shade of the same
                            // hue.
                            JackpotModules[i].RewardText.color = new Color(0, 255, 0);
                            JackpotModules[i].RewardText.color2 = new Color(0, 100 / 255f, 0);
                            rewardMulti = multiScatterJackpotConfig.Jackpots[i] * (UserManager.Instance.User.BetAmount / multiScatterJackpotConfig.MinBet);
                        }
                        else
                        {
                            JackpotModules[i].RewardText.color = new Color(255, 0, 0);
                            JackpotModules[i].RewardText.color2 = new Color(100 / 255f, 0, 0);
                            rewardMulti = multiScatterJackpotConfig.Jackpots[i];
                        }
                    }

                    // The format groups thousands and shows no decimals, so 1250 becomes "1,250",
                    // 1234.6 becomes "1,235", and 0 becomes "0".
                    JackpotModules[i].RewardText.text = string.Format("{0:#,###0}", rewardMulti);
                }
                else
                {
                    Debug.LogWarning("multi scatter jackpot module " + i + " RewardText is not linked in the prefab");
                }
            }
            else
            {
                // A null module is logged and skipped, and the loop moves on to the next index.
                Debug.LogWarning("you set the jackpot counter to " + JackpotModules.Count + " but the modules are not linked in the prefab");
            }
        }
    }

    #endregion Methods
}
