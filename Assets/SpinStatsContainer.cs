/*
 * One row of per-symbol spin winnings. Init sets the name and picture, then rolls the winnings up
 * over three seconds. Increment tweens the RollupAmount property, and its setter rewrites the
 * label on each step, floored to whole credits.
 */
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

public class SpinStatsContainer : MonoBehaviour
{
	public tk2dSprite SymbolPic;
	public tk2dTextMesh SymbolName;
	public tk2dTextMesh SymbolWinnings;

	/// <summary>
	/// Killed before each new rollup so only one tween drives RollupAmount at a time.
	/// </summary>
	private Sequence TweenSequence;
	private double TargetAmount = 0;
	private double rollup = 0;

	public double RollupAmount
	{
		get { return rollup; }
		set
		{
			rollup = value;
			FormatAmount(rollup);
		}
	}

	public void Init(Symbol symbol, tk2dSpriteCollectionData artset, double amount, string machineName)
	{
		if (SymbolName != null)
		{
			SymbolName.text = symbol.Name;
		}
		if (SymbolPic != null && artset != null && machineName != null)
		{
			UserManager.Instance.SetUpgradedSymbolAsset(symbol, SymbolPic, artset, machineName);
		}
		if (SymbolWinnings != null)
		{
			Increment(amount, false, 3.0f);
		}
	}

	public void Increment(double creditAmount, bool delta = false, float durationSeconds = 1.0f)
	{
		if (TweenSequence != null)
		{
			TweenSequence.Kill();
		}

		double value = 0;
		if (delta == false)
		{
			value = creditAmount;
		}
		else
		{
			// Adds to the previous target, not to the shown value: with a target of 100 shown
			// mid-roll at 60, a delta of 50 rolls toward 150 from 60.
			value = TargetAmount + creditAmount;
		}

		TargetAmount = value;

		TweenSequence = new Sequence();
		TweenSequence.Append(HOTween.To(this, durationSeconds, new TweenParms().Prop("RollupAmount", new PlugDouble(TargetAmount))
			.Ease(EaseType.Linear)));
		TweenSequence.Play();
	}

	private void FormatAmount(double creditAmount)
	{
		if (SymbolWinnings != null)
		{
			SymbolWinnings.text = Util.CreditFormat(Mathf.Floor((float)creditAmount), false, false, Util.DecimalFormat.NoDecimals);
		}
	}
}
