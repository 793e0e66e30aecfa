/*
 * Draws a machine's level progress bar. Setting Exp maps experience to a level through GameConfig
 * and clips the bars to the fraction earned toward the next level. StartAnimation fades in the
 * bright and glow overlays and tweens Exp, by property name, to the new value, capped at the
 * highest level's RequiredExp. It fades the overlays out again once the animating counter shows no
 * Exp tweens still running. The BarAlpha setter pushes its alpha to both overlays.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Engine;
using Engine.Config;

public class MachineLevelUI : MonoBehaviour
{
	public tk2dClippedSprite LevelBar;
	public tk2dClippedSprite LevelBrightBar;
	public tk2dSlicedSprite LevelGlowBar;
	public tk2dTextMesh LevelText;
    public int Rarity { get; set; }

    /// <summary>
    /// Counts the Exp tweens still running. The fade-out starts only when it returns to zero, so
    /// overlapping calls don't hide the overlays mid-grow.
    /// </summary>
    private int animating = 0;
    /// <summary>
    /// Holds the current fade-out tween so a new StartAnimation can kill it before fading in again.
    /// </summary>
    private Tweener existingExpGrow;

	// Use this for initialization
	void Start ()
	{
		LevelBrightBar.gameObject.SetActive(false);
		LevelGlowBar.gameObject.SetActive(false);
		BarAlpha = 0f;
	}

	public void StartAnimation (double newExp, float delay)
	{
		if (newExp == Exp)
		{
			return;
		}


		LevelBrightBar.gameObject.SetActive(true);
		LevelGlowBar.gameObject.SetActive(true);

		// If a bar has already been instantiated, terminate it, as we are overriding
		if (existingExpGrow != null)
		{
			HOTween.Kill(existingExpGrow);
			existingExpGrow = null;
		}
		
		// Fades the overlays in over 0.2 seconds after delay plus 0.2, and plays the collect sound
		// as the fade starts.
		HOTween.To(this, 0.2f, new TweenParms()
               .Delay(delay + 0.2f)
               .Prop("BarAlpha", 1f, false)
               .OnStart(() => {
				SlotsAudioManager.Instance.Play((Resources.Load("Audio/Diamonds_Collect") as AudioClip), 0.4f, 0.0f, -1.0f);
            }));

		Level highestLevel = GameConfig.Instance.HighestLevel();
	    // After capping, newExp may equal Exp, in which case only the fade-out is scheduled.
	    if (newExp > highestLevel.RequiredExp)
	    {
		    newExp = highestLevel.RequiredExp;
	    }
		
		if (newExp != Exp)
		{
			animating++;
			// The tween drives the Exp setter each frame, so the bar, glow and level text follow
			// the value.
			HOTween.To(this, 1f, new TweenParms()
	           .Delay(delay + 0.2f)
	           .Prop("Exp", new PlugDouble(newExp))
	           .OnComplete(() => {
				Exp = newExp;
				animating--;
	               if (animating == 0)
	               {
                       existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
                            .Prop("BarAlpha", 0f, false)
                            .OnComplete(() => {
                                LevelBrightBar.gameObject.SetActive(false);
						        LevelGlowBar.gameObject.SetActive(false);
                                existingExpGrow = null;
                            }));
	               }
	        }));
		}
		else
		{
			if (animating == 0)
			{
				existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
	                .Prop("BarAlpha", 0f, false)
	                .Delay(delay + 0.2f)
	                .OnComplete(() => {
	                    LevelBrightBar.gameObject.SetActive(false);
						LevelGlowBar.gameObject.SetActive(false);
	                    existingExpGrow = null;
	                }));
			}
		}		
	}
	
	private float barAlpha;
	public float BarAlpha
	{
		get
		{
			return barAlpha;
		}
		set
		{
			barAlpha = value;

			if (LevelGlowBar != null)
			{
				LevelGlowBar.color = new Color(1.0f, 1.0f, 1.0f, value);
			}
			if (LevelBrightBar != null)
			{
				LevelBrightBar.color = new Color(1.0f, 1.0f, 1.0f, value);
			}
		}
	}

	private double exp;
	public double Exp
	{
		get
		{
			return exp;
		}
		set
		{
			exp = value;
			MachineLevel machineLevel = GameConfig.Instance.GetMachineLevelForXP(value, Rarity);

			MachineLevel nextMachineLevel = null;
			// The next level is read at the index equal to the current level number. When Level
			// equals the count there is no next level, and the bar stays full.
			if (machineLevel.Level < GameConfig.Instance.MachineLevels.Count)
			{
				nextMachineLevel = GameConfig.Instance.MachineLevels[machineLevel.Level];
			}

			float percent = 1;
			if(nextMachineLevel != null)
			{
				// RequiredXP is indexed by Rarity-1, so Rarity must be at least 1. With thresholds
				// of 100 and 300, a value of 150 gives (150-100)/(300-100) = 0.25.
				percent = (float)((value-machineLevel.RequiredXP[Rarity-1])/(nextMachineLevel.RequiredXP[Rarity-1]-machineLevel.RequiredXP[Rarity-1]));
			}

			LevelBar.ClipRect = new Rect(0.0f, 0.0f, percent, 1.0f);
			LevelBrightBar.ClipRect = new Rect(0.0f, 0.0f, percent, 1.0f);

			// The glow runs from 20 wide at 0 percent to 226 at 100 percent, so 0.25 gives 71.5.
			// It never drops below 20.
			float glowWidth = 20.0f+(206.0f*percent);
			if(glowWidth < 20.0f)
				glowWidth = 20.0f;

		    LevelGlowBar.dimensions = new Vector2(glowWidth, 57.0f);

			LevelText.text = machineLevel.Level.ToString();
		}
	}
}
