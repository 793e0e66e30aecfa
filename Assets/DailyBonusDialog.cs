/*
 * Runs the daily bonus dialog. Init stores the streak and credit amounts, and Open turns them into
 * text plus a timed run of HOTween animations and sounds. A streak of one to five highlights that
 * day's tile. A longer streak flies the five day tiles off screen and pops in a streak counter
 * instead. Both paths then scale in the multiplier and VIP lines and count the total up through
 * the Credits property. The collect button stays hidden until that count ends; clicking it stops
 * the count, raises OnClose and closes, and Init must run before Open, which reads only the stored
 * fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class DailyBonusDialog : DialogView
{
	public tk2dTextMesh BonusText;
	public tk2dTextMesh MultiplierText;
	public tk2dTextMesh VIPText;
	public tk2dTextMesh TotalText;
	public tk2dSprite TitleSprite;
	public Transform StreakUnit;
	public tk2dTextMesh StreakText;
	public tk2dTextMesh StreakTextShadow;
	public List<tk2dSprite> DaySprites;
	public List<tk2dTextMesh> DayText;
	public tk2dUIItem CollectButton;
	public AudioClip DailyAudio;
	public AudioClip MultiplierAudio;
	public AudioClip VIPAudio;
	public AudioClip TotalAudio;
	public GameObject Lights;
	public GameObject Frame;

	/// <summary>
	/// Set only by Init and read by Open; Streak must be at least 1, because the short-streak path
	/// indexes DaySprites and DayText at Streak-1.
	/// </summary>
	protected int Streak;
	protected int Multiplier;
	protected double CreditBase;
	protected double VIPCredit;
	protected double TotalCredits;
	/// <summary>
	/// Backing value for Credits; it starts at 0, so the first count-up runs from zero to
	/// TotalCredits.
	/// </summary>
	private double credits;
	public float Volume = 1.0f;
	
	/// <summary>
	/// Raised from the collect click before Close, so subscribers run while the dialog is still
	/// open.
	/// </summary>
	public event Action OnClose;

	void Awake()
	{
		// Zero scale hides these three items, so the later scale-to-one tweens make them pop in
		// from nothing.
		StreakUnit.gameObject.transform.localScale = new Vector3(0, 0, 0);
		MultiplierText.gameObject.transform.localScale = new Vector3(0, 0, 0);
		VIPText.gameObject.transform.localScale = new Vector3(0, 0, 0);
		
		
		// Hide light effect and streak
		Lights.gameObject.SetActive(false);
		// Kept inactive until the long-streak path of Open turns it on.
		StreakUnit.gameObject.SetActive(false);
		
		// Hook up collect button event
		CollectButton.OnClick += CollectButton_OnClick;
    }
	
	void Start()
	{
	}
	
	/// <summary>
	/// Only stores the values; nothing is shown until Open runs.
	/// </summary>
	public void Init(int streakval, double creditBase, int multiplier, double vipCredit, double totalCredits)
	{
		this.Streak = streakval;
		this.CreditBase = creditBase;
		this.Multiplier = multiplier;
		this.VIPCredit = vipCredit;
		this.TotalCredits = totalCredits;
	}
	
	/// <summary>
	/// The start times all follow from the delays below: multiplier at 1.9s, VIP at 2.9s, the total
	/// count from 3.9s to 5.5s, and the collect button appears at 5.5s.
	/// </summary>
	public override void Open()
	{
		MultiplierText.text = "x" + Multiplier.ToString();
		BonusText.text = Astro.Util.CreditFormat(CreditBase);
		VIPText.text = Astro.Util.CreditFormat(VIPCredit);
		// The space leaves the total blank until the Credits tween starts writing to it.
		TotalText.text = " ";
		
		// Streak within the first five days: highlight today.
		if (this.Streak <= 5) 
		{
			// Streak 3, for example, picks the third tile and label.
			tk2dSprite day = DaySprites[this.Streak-1];
			tk2dTextMesh today = DayText[this.Streak-1];
			tk2dTextMesh tomorrow = null;
			
			// There is no next label after the last one, so with five labels a streak of 5 gets no
			// "Tomorrow".
			if (DayText.Count > this.Streak)
			{
				tomorrow = DayText[this.Streak];
			}
			
			day.color = new Color(1,1,1,1);
			today.color = new Color(1,1,1,1);
			today.text = "Today";
			if (tomorrow != null)
			{
				tomorrow.text = "Tomorrow";
			}
			
			// Rotate presentation
			HOTween.To(
				day.transform, 
				1, 
				new TweenParms()
					.Prop("localScale", new Vector3(2,2,2))		
					.Delay(.25f)
					.Ease(EaseType.EaseInOutElastic)
			);	
			// First pair: from 0.25s to 1.25s the tile grows to twice its size and tilts 10
			// degrees.
			HOTween.To(
				day.transform, 
				1, 
				new TweenParms()
					.Prop("localRotation", new Vector3(0,0,10))		
					.Delay(.25f)
					.Ease(EaseType.EaseInOutElastic)
			);
			
			// Second pair: from 1.5s it eases to 1.25 scale and no tilt, after the first pair has
			// finished, so the two pairs never fight over the transform.
			HOTween.To(
				day.transform, 
				1, 
				new TweenParms()
					.Prop("localScale", new Vector3(1.25f,1.25f,1.25f))		
					.Delay(1.5f)
					.Ease(EaseType.EaseOutElastic)
			);	
			HOTween.To(
				day.transform, 
				1, 
				new TweenParms()
					.Prop("localRotation", new Vector3(0,0,0))		
					.Delay(1.5f)
					.Ease(EaseType.EaseOutElastic)
			);	
		}
		else
		{
			// The three delays stagger the slide-out: the title and centre tile leave at 0.1s, the
			// inner pair at 0.175s and the outer pair at 0.25s. This path needs at least five
			// DaySprites.
			float slideInTime = 2;
			float sexyTime = .1f;
			float sexyTime2 = .175f;
			float sexyTime3 = .25f;
			
			// Hide the frame
			if (this.Frame != null && this.Frame.gameObject != null)
			{
				this.Frame.SetActive(false);
			}
						
			// The shadow copy gets the same number so the two labels line up; Commit applies the
			// new text to the meshes.
			StreakText.text =  this.Streak.ToString();
			StreakTextShadow.text = this.Streak.ToString();
			StreakText.Commit();
			StreakTextShadow.Commit();
			
			// Set streak streakview in motion
			StreakUnit.gameObject.SetActive(true);
			
			// Move title slide in
			HOTween.To(
                TitleSprite.transform, 
                slideInTime, // time
                new TweenParms()
                    .Prop("position", new Vector3(0, 1000, 0), true)
					.Delay(sexyTime)
                    .Ease(EaseType.Linear)
           );
		
			// Move days 1-5 slide in
			HOTween.To(
                DaySprites[0].transform, 
                slideInTime, // time
                new TweenParms()
                    .Prop("position",  new Vector3(-1000,250,0), true)
					.Delay(sexyTime3)
                    .Ease(EaseType.Linear)
           );
			// The true argument makes these offsets relative, so each tile moves from wherever it
			// is, for example tile 2 rises 1000 units.
			HOTween.To(
                DaySprites[1].transform, 
                slideInTime, // time
                new TweenParms()
                    .Prop("position",  new Vector3(-500,500,0), true)
					.Delay(sexyTime2)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[2].transform, 
                slideInTime, // time
                new TweenParms()
                    .Prop("position",  new Vector3(0,1000,0), true)
					.Delay(sexyTime)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[3].transform, 
                slideInTime, // time
                new TweenParms()
                    .Prop("position",  new Vector3(500,500,0), true)
					.Delay(sexyTime2)
                    .Ease(EaseType.Linear)
           );
			// The scale and rotation tweens below are also relative, so adding 360 degrees spins a
			// tile once.
			HOTween.To(
                DaySprites[4].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("position",  new Vector3(1000,250,0), true)
					.Delay(sexyTime3)
                    .Ease(EaseType.Linear)
           );
		
		  // Scale 1-5 Days
			HOTween.To(
                DaySprites[0].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("localScale",  new Vector3(10,9,0), true)
					.Delay(sexyTime3)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[1].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("localScale",  new Vector3(5,4,0), true)
					.Delay(sexyTime2)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[2].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("localScale",  new Vector3(7,10,0), true)
					.Delay(sexyTime)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[3].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("localScale",  new Vector3(1,5,0), true)
					.Delay(sexyTime2)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[4].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("localScale",  new Vector3(10,3,0), true)
					.Delay(sexyTime3)
                    .Ease(EaseType.Linear)
           );
		
		   // Animate View
			HOTween.To(
                TitleSprite.transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("rotation", new Vector3(360 , 0f , 0f), true)
					.Delay(sexyTime)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[0].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("rotation", new Vector3(360, 0f , 0f), true)
					.Delay(sexyTime3)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[1].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("rotation", new Vector3(0f, 360f , 0f), true)
					.Delay(sexyTime2)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[2].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("rotation", new Vector3(0f, 0f , 360f), true)
					.Delay(sexyTime)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[3].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("rotation", new Vector3(90f, 360f , 90f), true)
					.Delay(sexyTime2)
                    .Ease(EaseType.Linear)
           );
			HOTween.To(
                DaySprites[4].transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("rotation", new Vector3(90f, 360f , 90f), true)
					.Delay(sexyTime3)
                    .Ease(EaseType.Linear)
           );
		 
				// Scale in the Streak Unit
			  HOTween.To(
                StreakUnit.transform, 
                slideInTime, 
                new TweenParms()
                    .Prop("localScale", new Vector3(1, 1 , 1))
					.Delay(sexyTime)
                    .Ease(EaseType.EaseOutElastic)
           );
		}
		
		// These tweens run on both paths, after either day animation has had time to play.
		HOTween.To(
			MultiplierText.transform, 
			1, 
			new TweenParms()
				.Prop("localScale", new Vector3(1,1,1))		
				.Delay(1.9f)
				.Ease(EaseType.EaseOutElastic)
		);
		
		// At 3s the multiplier fades from its current colour to a yellow tint over 0.75s.
		HOTween.To(
            MultiplierText, 
            0.75f, 
            new TweenParms()
                .Prop("color", new Color(1f, 0.97f, 0.43f))		
				.Delay(3)
                .Ease(EaseType.Linear)
        );
		
		
		HOTween.To(
			VIPText.transform, 
			1, 
			new TweenParms()
				.Prop("localScale", new Vector3(1,1,1))		
				.Delay(2.9f)
				.Ease(EaseType.EaseOutElastic)
		);
		
		// HOTween finds "Credits" by name and PlugDouble handles the double type, so renaming the
		// property breaks the count-up. Each step goes through the setter and redraws TotalText.
		HOTween.To(
			this, 			
			1.6f, 
			new TweenParms()
				.Prop("Credits", new PlugDouble(TotalCredits))
				.Delay(3.9f)
				.Ease(EaseType.Linear)
				.OnComplete(delegate() {
					// The button comes back only here, once the count reaches TotalCredits.
					CollectButton.gameObject.SetActive(true);
				})
		);
				
		gameObject.SetActive(true);
		// Hidden on every Open so the player cannot collect before the total has counted up.
		CollectButton.gameObject.SetActive(false);
		
		// Play sounds
		Sequence seq = new Sequence();
		// The sounds land at 0.5s, 1.5s, 2.5s and 3.5s, each close to the item it goes with.
		seq.AppendInterval(0.5f);
		seq.AppendCallback(() =>
		{ 
			SlotsAudioManager.Instance.Play(DailyAudio, Volume, 0, -1);
		});
		seq.AppendInterval(1f);
		seq.AppendCallback(() =>
		{ 
			SlotsAudioManager.Instance.Play(MultiplierAudio, Volume, 0, -1);
		});
		seq.AppendInterval(1f);
		seq.AppendCallback(() =>
		{ 
			SlotsAudioManager.Instance.Play(VIPAudio, Volume, 0, -1);
		});
		seq.AppendInterval(1f);
		seq.AppendCallback(() =>
		{ 
			SlotsAudioManager.Instance.Play(TotalAudio, Volume, 0, -1);
			// The lights come on with the final sound, just before the total starts counting.
			Lights.gameObject.SetActive(true);
		});
		seq.Play();
	}
	
	/// <summary>
	/// HOTween.Kill(this) stops the Credits count-up, the only tween in this class that targets the
	/// dialog. The day tile tweens target transforms and keep running.
	/// </summary>
	private void CollectButton_OnClick()
	{
		// Stop tweens that are still playing
		HOTween.Kill(this);
		
		// Close with callback
		if (OnClose != null)
			OnClose();
		
		// Close gracefully
		Close();
	}
	
    public double Credits
    {
        get { return this.credits; }
        set
        {
            this.credits = value;
            // Commit pushes the new text to the mesh right away, so each tween step shows up.
            TotalText.text = Astro.Util.CreditFormat(this.credits);
            TotalText.Commit();
        }
    }
}
