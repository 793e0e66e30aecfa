/*
 * Drives a slot machine's background object. It keeps the tk2d background sprite scaled to the
 * screen's aspect ratio, swaps the sprite and element groups for each screen mode, spawns effect
 * prefabs for trigger points, and runs background music. Start gathers the slot tracks into
 * AllSlotMusic, and GetSlotMusicIndex picks the current track for MusicVolume, Normal and the spin
 * methods, so those need Start to have run. Fades and ducking tween the MusicVolume property by
 * name. Mode switches kill those tweens and then reapply the user's mute setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Each value selects one element group in ScreenSwitch; the mode methods such as FreeSpin and
/// Bonus pass the matching value.
/// </summary>
public enum ScreenType
{
    MainSlot,
    Bonus,
    Progressive,
    FreeSpinSlot,
    DoubleOrNothing
}
//This is component of BG. This script causes BG to resize itself.
[ExecuteInEditMode]
public class BGManager : MonoBehaviour {

    /// <summary>
    /// Sprite scale at a 4:3 screen. Rescale multiplies its x and y by how much wider the screen is
    /// than 4:3.
    /// </summary>
    public Vector3 startingScale;
    //Let this class control the BGM.
    public bool MusicTiedToSpin;
    /// <summary>
    /// When true, GetSlotMusicIndex uses the random index instead of the sequential one.
    /// </summary>
    public bool RandomizeSlotMusic = true;
    public AudioSource BonusMusic;
    public AudioSource ProgressiveMusic;
    public AudioSource FreeSpinMusic;
    public AudioSource SlotMusic;
    //Alternative music to loop through with spins
    public AudioSource[] AlternateSlotMusic;
    //When MusicTiedToSpin is true, this script stops all sounds when spinning could toggle this when transition music moves over in castles
    public bool StopCurrentSoundsOnSpin;
    
    public AudioSource AmbientSound;

    /// <summary>
    /// Chooses Stop over Pause when a spin ends, so the next Play starts the track from the
    /// beginning instead of resuming it.
    /// </summary>
    public bool RestartMusicOnSpin;
    /// <summary>
    /// Built in Start with SlotMusic at index 0. The alternate tracks are appended only when
    /// MusicTiedToSpin is set.
    /// </summary>
    private List<AudioSource> AllSlotMusic;
    private int RandomSlotMusicIndex;
    /// <summary>
    /// Only ever incremented, by SpinStart. GetSlotMusicIndex wraps it into range with a modulo.
    /// </summary>
    private int SlotMusicIndex;

    public GameObject FreeSpinTransition;
    public GameObject BonusTransition;
    public GameObject ProgressiveTransition;
    /// <summary>
    /// ShowFreeSpinTransition matches these by name substring against a trade dialog's TradeSource.
    /// HideTransition turns all of them off.
    /// </summary>
    public List<GameObject> CustomTransitions;

    //Sprites
    public string MainBGSprite;
    /// <summary>
    /// Sprite names passed to tk2dSprite.SetSprite by the mode methods; a null or empty name leaves
    /// the current sprite in place.
    /// </summary>
    public string BonusBGSprite;
    public string ProgressiveBGSprite;
    public string FreeSpinBGSprite;
    public string DoubleOrNothingBGSprite;

    //Transitions sounds and types
    public string FreeSpinTransitionSound;
    public string BonusTransitionSound;
    public string ProgressiveTransitionSound;
    public string FreeSpinTransitionType;
    public string BonusTransitionType;
    public string ProgressiveTransitionType;
    
    public string WinBGAnimation;
    public string BigWinBGAnimation;
    public string ShiftingBGAnimation;

    /// <summary>
    /// ScreenSwitch loops over these groups without null checks on the arrays or their entries.
    /// </summary>
    public GameObject[] MainSlotElements;
    public GameObject[] FreeSpinSlotElements;
    public GameObject[] BonusElements;
    public GameObject[] ProgressiveElements;
    public GameObject[] DoubleOrNothingElements;

    /// <summary>
    /// TriggerEffects instantiates every entry of the array that matches the trigger point. Null
    /// entries are logged and skipped.
    /// </summary>
    public GameObject[] StartFreeSpinEntranceTransitionPrefabs;
    public GameObject[] MidFreeSpinEntranceTransitionPrefabs;
    public GameObject[] EndFreeSpinEntranceTransitionPrefabs;

    public GameObject[] StartBonusEntranceTransitionPrefabs;
    public GameObject[] MidBonusEntranceTransitionPrefabs;
    public GameObject[] EndBonusEntranceTransitionPrefabs;

    public GameObject[] StartProgressiveEntranceTransitionPrefabs;
    public GameObject[] MidProgressiveEntranceTransitionPrefabs;
    public GameObject[] EndProgressiveEntranceTransitionPrefabs;

    public GameObject[] StartFreeSpinExitTransitionPrefabs;
    public GameObject[] MidFreeSpinExitTransitionPrefabs;
    public GameObject[] EndFreeSpinExitTransitionPrefabs;

    public GameObject[] StartBonusExitTransitionPrefabs;
    public GameObject[] MidBonusExitTransitionPrefabs;
    public GameObject[] EndBonusExitTransitionPrefabs;

    public GameObject[] StartProgressiveExitTransitionPrefabs;
    public GameObject[] MidProgressiveExitTransitionPrefabs;
    public GameObject[] EndProgressiveExitTransitionPrefabs;

    public GameObject[] StandardWinPrefabs;
    public GameObject[] BigWinPrefabs;
    public GameObject[] EpicWinPrefabs;
    public GameObject[] MegaWinPrefabs;
    public GameObject[] FiveOfAKindWinPrefabs;
    public GameObject[] BonusWinPrefabs;
    public GameObject[] AnimationCancelPrefabs;

    public GameObject[] AnticipationStartPrefabs;
    public GameObject[] AnticipationFailPrefabs;
    public GameObject[] AnticipationSuccessPrefabs;

    public GameObject[] LevelUpPrefabs;
    public GameObject[] AchievementCompletePrefabs;

    //member var for the current ratio.
    private float curRatio = -1f;
    /// <summary>
    /// Backing value for MusicVolume: the level the setter last applied.
    /// </summary>
    private float musicVol;
    /// <summary>
    /// Restore tween started by UnduckBGAudio, kept so a new duck can cancel it.
    /// </summary>
    private Tweener duckTween;

    void Start() {
        //check and see if we need to do a rescale.
        Rescale();

        // The bonus and progressive music objects start inactive.
        if (BonusMusic != null) BonusMusic.gameObject.SetActive(false);
        if (ProgressiveMusic != null) ProgressiveMusic.gameObject.SetActive(false);
        AllSlotMusic = new List<AudioSource>();
        AllSlotMusic.Add(SlotMusic);
        // Slot music tied to spins starts off; SpinStart switches the chosen track on.
        SlotMusic.gameObject.SetActive(!MusicTiedToSpin);

        // Without MusicTiedToSpin the list holds SlotMusic alone, so both indices resolve to 0.
        if (AlternateSlotMusic != null && AlternateSlotMusic.Length > 0 && MusicTiedToSpin) {
            foreach (AudioSource sound in AlternateSlotMusic) {
                AllSlotMusic.Add(sound);
                sound.gameObject.SetActive(false);
            }
        }

        SlotMusicIndex = 0;
        // The integer Random.Range excludes its upper bound, giving an index from 0 to Count-1.
        RandomSlotMusicIndex = Random.Range(0, AllSlotMusic.Count);

        if (AmbientSound != null) {
            AmbientSound.gameObject.SetActive(true);
        }

        // Must run after AllSlotMusic is built, because the MusicVolume setter indexes into it.
        UpdateSounds();
    }

    /// <summary>
    /// Maps the mute flag to volume 0 or 1 through the setter, so every music source and the
    /// ambient play/pause state change together.
    /// </summary>
    void UpdateSounds() {
        if (UserManager.Instance.User.MuteMusic) {
            MusicVolume = 0.0f;

        }
        else {
            MusicVolume = 1f;
        }
    }

    /// <summary>
    /// With [ExecuteInEditMode] this also runs in the editor. The ratio check in Rescale keeps
    /// repeated frames cheap.
    /// </summary>
    void Update() {
        //see if we have a new screen.
        Rescale();
    }

    /// <summary>
    /// Example: with startingScale (1,1,1) on a 16:9 screen, the ratio is 1.778 against a base of
    /// 1.333. The factor is 1.333, giving a scale of (1.333, 1.333, 1). x and y share the same
    /// factor, so the sprite keeps its proportions, and z is never changed.
    /// </summary>
    void Rescale() {
        //get the ratio of the screen.
        float ratio = (float)Screen.width / (float)Screen.height;
        //check to see if they are the same.
        if (ratio != curRatio) {
            //they are dif, resize.
            curRatio = ratio;
            //now do the resize logic.
            float baseRatio = 1024f / 768f;
            //calculate the new scale with the values given at start.
            Vector3 newScale = new Vector3(startingScale.x * ratio / baseRatio, startingScale.y * ratio / baseRatio, startingScale.z);
            //assign the new scale to the sprite.
            GetComponent<tk2dSprite>().scale = newScale;
        }
    }

    /// <summary>
    /// For a trade dialog, only the first custom transition whose name contains the TradeSource is
    /// shown; if none matches, nothing is shown. Any other dialog shows FreeSpinTransition. If that
    /// object has a TempleGatesFreespinTransition, it gets the dialog via an as-cast, which is null
    /// for other dialog types.
    /// </summary>
    public void ShowFreeSpinTransition(TransitionDialog dialog) {
        if (dialog != null && dialog is TradeDialog) {
            foreach (GameObject trans in CustomTransitions) {
                if (trans.name.Contains((dialog as TradeDialog).TradeSource)) {
                    trans.SetActive(true);
                    break;
                }
            }
        }
        else if (FreeSpinTransition != null) {
            FreeSpinTransition.SetActive(true);
            if (FreeSpinTransition.GetComponent<TempleGatesFreespinTransition>() != null) {
                FreeSpinTransition.GetComponent<TempleGatesFreespinTransition>().Init(dialog as PickRewardTransitionDialog);
            }
        }
    }
    public void ShowBonusTransition(TransitionDialog dialog) {
        if (BonusTransition != null) {
            BonusTransition.SetActive(true);
        }
    }
    public void ShowProgressiveTransition(TransitionDialog dialog) {
        if (ProgressiveTransition != null) {
            ProgressiveTransition.SetActive(true);
        }
    }

    /// <summary>
    /// Turns off every transition, whichever one was shown, so it can follow any Show call.
    /// </summary>
    public void HideTransition() {
        if (FreeSpinTransition != null) FreeSpinTransition.SetActive(false);
        if (BonusTransition != null) BonusTransition.SetActive(false);
        if (ProgressiveTransition != null) ProgressiveTransition.SetActive(false);

        foreach (GameObject trans in CustomTransitions) {
            trans.SetActive(false);
        }
    }

    /// <summary>
    /// The switch maps each trigger point to its prefab array and to a label used only in the
    /// null-entry log. Values without a case leave the array null, so nothing spawns.
    /// </summary>
    public void TriggerEffects(TriggerPoint trigger) {
        GameObject[] prefabArray;
        string triggerString = "Unknown";

        switch (trigger) {
            case TriggerPoint.StartFreeSpinEntrance:
                prefabArray = StartFreeSpinEntranceTransitionPrefabs;
                triggerString = "StartFreeSpinEntrance";
                break;
            case TriggerPoint.MidFreeSpinEntrance:
                prefabArray = MidFreeSpinEntranceTransitionPrefabs;
                triggerString = "MidFreeSpinEntrance";
                break;
            case TriggerPoint.EndFreeSpinEntrance:
                prefabArray = EndFreeSpinEntranceTransitionPrefabs;
                triggerString = "EndFreeSpinEntrance";
                break;
            case TriggerPoint.StartBonusEntrance:
                prefabArray = StartBonusEntranceTransitionPrefabs;
                triggerString = "StartBonusEntrance";
                break;
            case TriggerPoint.MidBonusEntrance:
                prefabArray = MidBonusEntranceTransitionPrefabs;
                triggerString = "MidBonusEntrance";
                break;
            case TriggerPoint.EndBonusEntrance:
                prefabArray = EndBonusEntranceTransitionPrefabs;
                triggerString = "EndBonusEntrance";
                break;
            case TriggerPoint.StartProgressiveEntrance:
                prefabArray = StartProgressiveEntranceTransitionPrefabs;
                triggerString = "StartProgressiveEntrance";
                break;
            case TriggerPoint.MidProgressiveEntrance:
                prefabArray = MidProgressiveEntranceTransitionPrefabs;
                triggerString = "MidProgressiveEntrance";
                break;
            case TriggerPoint.EndProgressiveEntrance:
                prefabArray = EndProgressiveEntranceTransitionPrefabs;
                triggerString = "EndProgressiveEntrance";
                break;
            case TriggerPoint.StartFreeSpinExit:
                prefabArray = StartFreeSpinExitTransitionPrefabs;
                triggerString = "StartFreeSpinExit";
                break;
            case TriggerPoint.MidFreeSpinExit:
                prefabArray = MidFreeSpinExitTransitionPrefabs;
                triggerString = "MidFreeSpinExit";
                break;
            case TriggerPoint.EndFreeSpinExit:
                prefabArray = EndFreeSpinExitTransitionPrefabs;
                triggerString = "EndFreeSpinExit";
                break;

            case TriggerPoint.StartBonusExit:
                prefabArray = StartBonusExitTransitionPrefabs;
                triggerString = "StartBonusExit";
                break;
            case TriggerPoint.MidBonusExit:
                prefabArray = MidBonusExitTransitionPrefabs;
                triggerString = "MidBonusExit";
                break;
            case TriggerPoint.EndBonusExit:
                prefabArray = EndBonusExitTransitionPrefabs;
                triggerString = "EndBonusExit";
                break;
            case TriggerPoint.StartProgressiveExit:
                prefabArray = StartProgressiveExitTransitionPrefabs;
                triggerString = "StartProgressiveExit";
                break;
            case TriggerPoint.MidProgressiveExit:
                prefabArray = MidProgressiveExitTransitionPrefabs;
                triggerString = "MidProgressiveExit";
                break;
            case TriggerPoint.EndProgressiveExit:
                prefabArray = EndProgressiveExitTransitionPrefabs;
                triggerString = "EndProgressiveExit";
                break;

            case TriggerPoint.StandardWin:
                prefabArray = StandardWinPrefabs;
                triggerString = "StandardWin";
                break;
            case TriggerPoint.BigWin:
                prefabArray = BigWinPrefabs;
                triggerString = "BigWin";
                break;
            case TriggerPoint.EpicWin:
                prefabArray = EpicWinPrefabs;
                triggerString = "EpicWin";
                break;
            case TriggerPoint.MegaWin:
                prefabArray = MegaWinPrefabs;
                triggerString = "MegaWin";
                break;
            case TriggerPoint.FiveOfAKindWin:
                prefabArray = FiveOfAKindWinPrefabs;
                triggerString = "FiveOfAKindWin";
                break;
            case TriggerPoint.AnticipationStart:
                prefabArray = AnticipationStartPrefabs;
                triggerString = "AnticipationStart";
                break;
            case TriggerPoint.AnticipationFail:
                prefabArray = AnticipationFailPrefabs;
                triggerString = "AnticipationFail";
                break;
            case TriggerPoint.AnticipationSuccess:
                prefabArray = AnticipationSuccessPrefabs;
                triggerString = "AnticipationSuccess";
                break;
            case TriggerPoint.LevelUp:
                prefabArray = LevelUpPrefabs;
                triggerString = "LevelUp";
                break;
            case TriggerPoint.AchievementComplete:
                prefabArray = AchievementCompletePrefabs;
                triggerString = "AchievementComplete";
                break;
            case TriggerPoint.BonusWin:
                prefabArray = BonusWinPrefabs;
                triggerString = "BonusWin";
                break;
            default:
                prefabArray = null;
                break;
        }

        if (prefabArray != null) {
            foreach (GameObject go in prefabArray) {
                if (go != null) {
                    // Instantiate with no parent or position puts each copy at the scene root with
                    // the prefab's own transform.
                    Instantiate(go);
                } else {
                    Debug.Log("TriggerEffects - null prefab in array: " + triggerString);
                }
            }
        }
    }

    /// <summary>
    /// All non-target groups are switched off first, then the target group is switched on. An
    /// object listed in two groups therefore ends up active whenever either group is the target.
    /// </summary>
    public void ScreenSwitch(ScreenType type) {
        if (type != ScreenType.Bonus) {
            foreach (GameObject go in this.BonusElements) {
                go.SetActive(false);
            }
        }

        if (type != ScreenType.Progressive) {
            foreach (GameObject go in this.ProgressiveElements) {
                go.SetActive(false);
            }
        }

        if (type != ScreenType.FreeSpinSlot) {
            foreach (GameObject go in this.FreeSpinSlotElements) {
                go.SetActive(false);
            }
        }

        if (type != ScreenType.MainSlot) {
            foreach (GameObject go in this.MainSlotElements) {
                go.SetActive(false);
            }
        }

        if (type != ScreenType.DoubleOrNothing) {
            foreach (GameObject go in this.DoubleOrNothingElements) {
                go.SetActive(false);
            }
        }

        if (type == ScreenType.Bonus) {
            foreach (GameObject go in this.BonusElements) {
                go.SetActive(true);
            }
        }

        if (type == ScreenType.Progressive) {
            foreach (GameObject go in this.ProgressiveElements) {
                go.SetActive(true);
            }
        }

        if (type == ScreenType.FreeSpinSlot) {
            foreach (GameObject go in this.FreeSpinSlotElements) {
                go.SetActive(true);
            }
        }

        if (type == ScreenType.MainSlot) {
            foreach (GameObject go in this.MainSlotElements) {
                go.SetActive(true);
            }
        }

        if (type == ScreenType.DoubleOrNothing) {
            foreach (GameObject go in this.DoubleOrNothingElements) {
                go.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Killing tweens on this component stops a running fade or duck restore from overwriting the
    /// volume UpdateSounds sets next. This and the other non-Normal modes change visuals and volume
    /// only; they don't start or stop slot tracks.
    /// </summary>
    public void FreeSpin() {
        HOTween.Kill(this);
        UpdateSounds();
        ScreenSwitch(ScreenType.FreeSpinSlot);
        if (FreeSpinBGSprite != null && FreeSpinBGSprite != "") {
            GetComponent<tk2dSprite>().SetSprite(FreeSpinBGSprite);
        }
    }

    /// <summary>
    /// Only this mode restarts slot music. With spin-tied music, every slot track is paused until
    /// SpinStart picks one. Otherwise every track is paused, the current one is played with the
    /// volume reapplied, and the ambient sound resumes.
    /// </summary>
    public void Normal() {
        HOTween.Kill(this);
        UpdateSounds();
        ScreenSwitch(ScreenType.MainSlot);
        if (MainBGSprite != null && MainBGSprite != "") {
            GetComponent<tk2dSprite>().SetSprite(MainBGSprite);
        }
        if (MusicTiedToSpin) {
            foreach (AudioSource sound in AllSlotMusic) {
                sound.Pause();
            }
        }
        else {
            foreach (AudioSource sound in AllSlotMusic) {
                
                sound.Pause();
            }
            int index = GetSlotMusicIndex();
            AllSlotMusic[index].Play();
            AllSlotMusic[index].volume = MusicVolume;

            if (AmbientSound != null) {
                AmbientSound.Play();
            }
        }

    }

    public void Bonus() {
        HOTween.Kill(this);
        UpdateSounds();
        ScreenSwitch(ScreenType.Bonus);
        if (BonusBGSprite != null && BonusBGSprite != "") {
            GetComponent<tk2dSprite>().SetSprite(BonusBGSprite);
        }
    }

    public void Progressive() {
        HOTween.Kill(this);
        UpdateSounds();
        ScreenSwitch(ScreenType.Progressive);
        if (ProgressiveBGSprite != null && ProgressiveBGSprite != "") {
            GetComponent<tk2dSprite>().SetSprite(ProgressiveBGSprite);
        }
    }

    public void DoubleOrNothing() {
        HOTween.Kill(this);
        UpdateSounds();
        ScreenSwitch(ScreenType.DoubleOrNothing);
        if (DoubleOrNothingBGSprite != null && DoubleOrNothingBGSprite != "") {
            GetComponent<tk2dSprite>().SetSprite(DoubleOrNothingBGSprite);
        }
    }

    /// <summary>
    /// Only acts when music is tied to spins. Killing tweens stops any SpinEnd fade still running,
    /// and UpdateSounds restores the volume. If the current track is still playing, it simply
    /// continues; a new track is chosen only once it has stopped, paused or finished.
    /// </summary>
    public void SpinStart() {
        if (MusicTiedToSpin) {
            HOTween.Kill(this);
            UpdateSounds();
            if (StopCurrentSoundsOnSpin) {
                SlotsAudioManager.Instance.Stop();
            }
            int index = GetSlotMusicIndex();
            if (!AllSlotMusic[index].isPlaying) {
                // Sequential example: with 3 tracks and SlotMusicIndex 2, it becomes 3, and
                // GetSlotMusicIndex wraps it to 0.
                SlotMusicIndex++;
                if (RandomizeSlotMusic) {
                    RandomSlotMusicIndex = Random.Range(0, AllSlotMusic.Count);
                }
                int newIndex = GetSlotMusicIndex();
                // Start deactivated the spin-tied tracks, so the chosen one comes back on here.
                AllSlotMusic[newIndex].gameObject.SetActive(true);
                // SetActive(true) doesn't activate the track if a parent is inactive, so playback
                // waits for activeInHierarchy.
                if (AllSlotMusic[newIndex].gameObject.activeInHierarchy) {
                    AllSlotMusic[newIndex].Play();
                    AllSlotMusic[newIndex].volume = MusicVolume;
                }
            }
        }
    }

    /// <summary>
    /// Fades the music to 0 over 2 seconds, then stops or pauses the track that was current when
    /// SpinEnd was called (the index is captured in the lambda). If music is muted, FadeBGAudio
    /// does nothing, so the callback never runs and the track is left as it is.
    /// </summary>
    public void SpinEnd() {
        if (MusicTiedToSpin) {
            int index = GetSlotMusicIndex();
            if (AllSlotMusic[index].gameObject.activeInHierarchy && AllSlotMusic[index].isPlaying) {
                FadeBGAudio(2f, 0.0f, () => {
                    if (RestartMusicOnSpin) {
                        AllSlotMusic[index].Stop();
                    }
                    else {
                        AllSlotMusic[index].Pause();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Same choice as SpinEnd but immediate; the volume is left unchanged.
    /// </summary>
    public void SpinEndInstant() {
        if (MusicTiedToSpin) {
            int index = GetSlotMusicIndex();
            if (AllSlotMusic[index].gameObject.activeInHierarchy && AllSlotMusic[index].isPlaying) {
                if (RestartMusicOnSpin) {
                    AllSlotMusic[index].Stop();
                }
                else {
                    AllSlotMusic[index].Pause();
                }
            }
        }
    }

    /// <summary>
    /// HOTween drives this property through the string "MusicVolume", so renaming it breaks every
    /// fade and duck. The setter writes the value to the bonus, free-spin and current slot sources.
    /// </summary>
    public float MusicVolume {
        get { return this.musicVol; }
        set {
            this.musicVol = value;
            if (BonusMusic != null) BonusMusic.volume = value;
            if (FreeSpinMusic != null) FreeSpinMusic.volume = value;
            int index = GetSlotMusicIndex();
            AllSlotMusic[index].volume = value;
            if (AmbientSound != null) {
                // The ambient sound plays only at exactly 1. Any value in between, such as a duck
                // at 0.3 or mid-fade, pauses it until a tween lands back on 1.
                if (value == 1f) {
                    AmbientSound.Play();
                }
                else {
                    AmbientSound.Pause();
                }
            }
        }
    }

    /// <summary>
    /// Picks the random or sequential index and wraps it with a modulo. For example, with 3 tracks
    /// an index of 7 gives 1. Start always adds SlotMusic, so Count is at least 1.
    /// </summary>
    public int GetSlotMusicIndex() {
        int index = SlotMusicIndex;
        if (RandomizeSlotMusic) {
            index = RandomSlotMusicIndex;
        }
        if (index >= AllSlotMusic.Count) {
            index = index % AllSlotMusic.Count;
        }
        return index;
    }

    /// <summary>
    /// Tweens MusicVolume to the target and then runs the callback. Killing tweens on this
    /// component first cancels any earlier fade or duck restore. When music is muted, nothing
    /// happens and the callback is never called.
    /// </summary>
    public void FadeBGAudio( float time, float target, System.Action callback) {
        if(!UserManager.Instance.User.MuteMusic )
        {
            HOTween.Kill( this );
            HOTween.To(this,
                       time,
                       new TweenParms().Prop( "MusicVolume", target ).OnComplete( () => {
                    if( callback != null )
                        callback();
                })
            );
        }
    }

    public void FadeBGAudioToZero(float time) {
        FadeBGAudio( time, 0f, null );
    }
    public void FadeBGAudioToOne(float time) {
        FadeBGAudio( time, 1f, null );
    }

    /// <summary>
    /// Only pauses longer than 3 seconds duck the music, and only when music isn't muted. The
    /// volume drops to 0.3 at once. Any restore tween in progress is killed so it can't raise the
    /// volume during the new duck, and the restore timer restarts. Example: DuckBGAudio(5) ramps
    /// back from 5 s to full at 6 s; a second DuckBGAudio(5) at 4 s moves full volume to 10 s.
    /// </summary>
    public void DuckBGAudio(float time) {
        if (time > 3.0f && !UserManager.Instance.User.MuteMusic) {
            if (duckTween != null) {
                HOTween.Kill(duckTween);
                duckTween = null;
            }
            MusicVolume = 0.3f;
            // The coroutine is started by name because StopCoroutine with a string can only stop
            // coroutines started that way.
            StopCoroutine("UnduckBGAudio");
            StartCoroutine("UnduckBGAudio", time);
        }
    }

    public IEnumerator UnduckBGAudio(float time) {
        yield return new WaitForSeconds( time );
        // The restore takes one second, and it reaches 1, which also resumes the ambient sound.
        duckTween = HOTween.To(this, 1f, "MusicVolume", 1f);
    }

    /// <summary>
    /// Drops every audio, transition, sprite-name and prefab reference this component holds when it
    /// is destroyed.
    /// </summary>
    void OnDestroy() {
        BonusMusic = null;
        ProgressiveMusic = null;
        FreeSpinMusic = null;
        SlotMusic = null;
        AlternateSlotMusic = null;
        AllSlotMusic = null;
        AmbientSound = null;
        FreeSpinTransition = null;
        BonusTransition = null;
        ProgressiveTransition = null;
        CustomTransitions = null;
        MainBGSprite = null;
        BonusBGSprite = null;
        ProgressiveBGSprite = null;
        FreeSpinBGSprite = null;
        DoubleOrNothingBGSprite = null;
        FreeSpinTransitionSound = null;
        BonusTransitionSound = null;
        ProgressiveTransitionSound = null;
        FreeSpinTransitionType = null;
        BonusTransitionType = null;
        ProgressiveTransitionType = null;
        WinBGAnimation = null;
        BigWinBGAnimation = null;
        ShiftingBGAnimation = null;
        MainSlotElements = null;
        FreeSpinSlotElements = null;
        BonusElements = null;
        ProgressiveElements = null;
        DoubleOrNothingElements = null;
        StartFreeSpinEntranceTransitionPrefabs = null;
        MidFreeSpinEntranceTransitionPrefabs = null;
        EndFreeSpinEntranceTransitionPrefabs = null;
        StartBonusEntranceTransitionPrefabs = null;
        MidBonusEntranceTransitionPrefabs = null;
        EndBonusEntranceTransitionPrefabs = null;
        StartProgressiveEntranceTransitionPrefabs = null;
        MidProgressiveEntranceTransitionPrefabs = null;
        EndProgressiveEntranceTransitionPrefabs = null;
        StartFreeSpinExitTransitionPrefabs = null;
        MidFreeSpinExitTransitionPrefabs = null;
        EndFreeSpinExitTransitionPrefabs = null;
        StartBonusExitTransitionPrefabs = null;
        MidBonusExitTransitionPrefabs = null;
        EndBonusExitTransitionPrefabs = null;
        StartProgressiveExitTransitionPrefabs = null;
        MidProgressiveExitTransitionPrefabs = null;
        EndProgressiveExitTransitionPrefabs = null;
        StandardWinPrefabs = null;
        BigWinPrefabs = null;
        EpicWinPrefabs = null;
        MegaWinPrefabs = null;
        FiveOfAKindWinPrefabs = null;
        BonusWinPrefabs = null;
        AnimationCancelPrefabs = null;
        AnticipationStartPrefabs = null;
        AnticipationFailPrefabs = null;
        AnticipationSuccessPrefabs = null;
        LevelUpPrefabs = null;
        AchievementCompletePrefabs = null;
    }
}
