/*
 * These tests cover BGManager, which shows the elements and background sprite of each machine
 * screen, scales its sprite to the screen, and runs slot, ambient, bonus and free-spin music with
 * fades and ducking. Each test builds a new manager with Background and then runs one frame so the
 * component has started before the calls under test. Timed behaviour is checked by moving the test
 * runtime with RunFor to just past each fade or duck length.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.GameTestSupport;
using static Game.Tests.Game.Machine.MachineScreen;

namespace Game.Tests.Game.Machine
{
    public class BGManagerTests
    {
        /// <summary>
        /// Starts a new session and sets MuteMusic on the returned user before the component
        /// exists, so the mute setting is already in place when the manager first runs.
        /// RandomizeSlotMusic is off, and the spin-tied test asserts a fixed track order under that
        /// setting. Every audio source is a child of the manager's own object.
        /// </summary>
        private static BGManager Background(bool musicTiedToSpin = false, bool muted = false)
        {
            GameTestSupport.Start().MuteMusic = muted;
            var go = new GameObject("BG");
            go.AddComponent<tk2dSprite>();
            BGManager bg = go.AddComponent<BGManager>();
            bg.startingScale = new Vector3(1, 1, 1);
            bg.MusicTiedToSpin = musicTiedToSpin;
            bg.RandomizeSlotMusic = false;
            bg.SlotMusic = Child<AudioSource>(bg, "SlotMusic");
            bg.AlternateSlotMusic = new[] { Child<AudioSource>(bg, "AltMusic") };
            bg.BonusMusic = Child<AudioSource>(bg, "BonusMusic");
            bg.FreeSpinMusic = Child<AudioSource>(bg, "FreeSpinMusic");
            bg.AmbientSound = Child<AudioSource>(bg, "Ambient");
            // The two custom transitions are named after trade sources, and both start hidden. The
            // transitions test expects only the one matching the trade dialog's TradeSource to
            // appear.
            bg.CustomTransitions = new[] { "GemsTransition", "CoinsTransition" }.Select(n => Hidden(bg, n)).ToList();
            return bg;
        }

        /// <summary>
        /// Creates the object as a sprite child and deactivates it at once, so any element or
        /// transition found active afterwards was activated by the manager.
        /// </summary>
        private static GameObject Hidden(Component parent, string name)
        {
            GameObject go = Child<tk2dSprite>(parent, name).gameObject;
            go.SetActive(false);
            return go;
        }

        [Fact]
        public void EachScreenShowsOnlyItsElementsAndItsBackgroundAndTheBackgroundScalesToTheScreen()
        {
            BGManager bg = Background();
            // The order of this array matches the element arrays assigned below, so index i is
            // both the show method and the only element it should leave active.
            var screens = new (string Name, Action Show)[]
            {
                ("Main", bg.Normal), ("FreeSpin", bg.FreeSpin), ("Bonus", bg.Bonus), ("Progressive", bg.Progressive), ("DoubleOrNothing", bg.DoubleOrNothing),
            };
            GameObject[] elements = screens.Select(s => Hidden(bg, s.Name + "Element")).ToArray();
            (bg.MainSlotElements, bg.FreeSpinSlotElements, bg.BonusElements, bg.ProgressiveElements, bg.DoubleOrNothingElements) =
                (new[] { elements[0] }, new[] { elements[1] }, new[] { elements[2] }, new[] { elements[3] }, new[] { elements[4] });
            (bg.MainBGSprite, bg.FreeSpinBGSprite, bg.BonusBGSprite, bg.ProgressiveBGSprite, bg.DoubleOrNothingBGSprite) = ("main", "freespin", "bonus", "progressive", "double");
            Runtime.RunFrames(1);
            // 1280x720 against the 1024x768 the art was made for.
            Assert.Equal(4f / 3, bg.GetComponent<tk2dSprite>().scale.x, 4);

            for (int i = 0; i < screens.Length; i++)
            {
                screens[i].Show();
                // After each show method, exactly element i is active. For example, Bonus (i = 2)
                // expects false, false, true, false, false.
                Assert.Equal(Enumerable.Range(0, 5).Select(j => j == i), elements.Select(e => e.activeSelf));
            }
            // The loop ends on DoubleOrNothing, so the sprite is "double". Normal then brings back
            // "main" and plays the slot and ambient sounds.
            Assert.Contains("BG  \"sprite: double\"", Runtime.DumpScreen());
            bg.Normal();
            Assert.Contains("BG  \"sprite: main\"", Runtime.DumpScreen());
            Assert.True(bg.SlotMusic.isPlaying && bg.AmbientSound.isPlaying);
        }

        [Fact]
        public void BonusAndFreeSpinMusicMayBeLeftUnassigned()
        {
            BGManager bg = Background();
            (bg.BonusMusic, bg.FreeSpinMusic) = (null, null);
            Runtime.RunFrames(1);
            Assert.True(bg.AmbientSound.isPlaying);
            bg.DuckBGAudio(4);
            Assert.Equal(0.3f, bg.SlotMusic.volume);
        }

        [Fact]
        public void TransitionsShowForTheirFeatureOrTradeAndHideTogether()
        {
            BGManager bg = Background();
            bg.FreeSpinTransition = Hidden(bg, "FreeSpinTransition");
            // The pick-reward dialog keeps this free-spin transition active until the dialog
            // closes.
            bg.FreeSpinTransition.AddComponent<TempleGatesFreespinTransition>();
            bg.BonusTransition = Hidden(bg, "BonusTransition");
            bg.ProgressiveTransition = Hidden(bg, "ProgressiveTransition");
            Runtime.RunFrames(1);

            // The temple gates stay up while the player picks, and go with the dialog.
            PickRewardTransitionDialog pick = new GameObject("Pick").AddComponent<PickRewardTransitionDialog>();
            bg.ShowFreeSpinTransition(pick);
            Assert.True(bg.FreeSpinTransition.activeSelf);
            pick.Close();
            Assert.False(bg.FreeSpinTransition.activeSelf);

            TradeDialog trade = new GameObject("Trade").AddComponent<TradeDialog>();
            trade.TradeSource = "Coins";
            // For a trade dialog, the free-spin transition stays hidden, and the custom transition
            // named by TradeSource ("Coins") shows instead.
            bg.ShowFreeSpinTransition(trade);
            bg.ShowBonusTransition(null);
            bg.ShowProgressiveTransition(null);
            // Runtime.Find is the visibility check here. Gems is not found, while Coins, Bonus and
            // Progressive are, even though the bonus and progressive calls were given no dialog.
            Assert.Equal(new[] { false, true, true, true }, new[] { "GemsTransition", "CoinsTransition", "BonusTransition", "ProgressiveTransition" }.Select(n => Runtime.Find(n) != null));
            Assert.False(bg.FreeSpinTransition.activeSelf);

            // One call hides every transition, so no object with "Transition" in its name is left
            // in the screen dump.
            bg.HideTransition();
            Assert.DoesNotContain("Transition", Runtime.DumpScreen());
        }

        [Fact]
        public void TriggerEffectsSpawnEachPrefabOfTheTriggerPointAndLogTheMissingOnes()
        {
            BGManager bg = Background();
            GameObject win = Prefab<tk2dSprite>("WinBurst").gameObject;
            GameObject coins = Prefab<tk2dSprite>("Coins").gameObject;
            // The null entry sits between two prefabs, so the test shows that spawning goes on
            // past it and that the trigger point's name is logged.
            bg.BigWinPrefabs = new[] { win, null, coins };
            Runtime.RunFrames(1);

            // No prefabs are assigned for StandardWin, so nothing spawns.
            bg.TriggerEffects(TriggerPoint.StandardWin);
            Assert.Null(Runtime.Find("WinBurst(Clone)"));
            string log = Logged(() => bg.TriggerEffects(TriggerPoint.BigWin));
            Assert.NotNull(Runtime.Find("WinBurst(Clone)"));
            Assert.NotNull(Runtime.Find("Coins(Clone)"));
            Assert.Contains("null prefab in array: BigWin", log);
        }

        [Fact]
        public void MusicTiedToSpinsPlaysFromSpinStartAndFadesOutAtSpinEndThenTheNextTrackPlays()
        {
            BGManager bg = Background(musicTiedToSpin: true);
            Runtime.RunFrames(1);
            // When music is tied to spins, the slot music object stays inactive until the first
            // spin.
            Assert.False(bg.SlotMusic.gameObject.activeSelf);

            bg.SpinStart();
            // The first spin plays the alternate track at full volume, not SlotMusic.
            AudioSource first = bg.AlternateSlotMusic[0];
            Assert.True(first.isPlaying);
            Assert.Equal(1f, first.volume);
            bg.SpinEnd();
            // SpinEnd fades out over about two seconds. At 2.05 seconds the track has stopped and
            // MusicVolume is 0.
            Runtime.RunFor(2.05f);
            Assert.False(first.isPlaying);
            Assert.Equal(0f, bg.MusicVolume);

            bg.SpinStart();
            // The next spin moves on to SlotMusic at volume 1.
            Assert.True(bg.SlotMusic.isPlaying);
            Assert.Equal(1f, bg.SlotMusic.volume);
        }

        [Fact]
        public void MusicFadesAndDucksForLongSoundsThenComesBack()
        {
            BGManager bg = Background();
            Runtime.RunFrames(1);
            // Fading to zero over one second also stops the ambient sound, and fading back to one
            // restarts it.
            bg.FadeBGAudioToZero(1);
            Runtime.RunFor(1.05f);
            Assert.Equal((0f, 0f, false), (bg.MusicVolume, bg.SlotMusic.volume, bg.AmbientSound.isPlaying));
            bg.FadeBGAudioToOne(1);
            Runtime.RunFor(1.05f);
            Assert.Equal((1f, true), (bg.MusicVolume, bg.AmbientSound.isPlaying));

            // A 2-second duck leaves the volume at 1, while a 4-second duck drops it to 0.3. The
            // volume is still 0.3 just past 4 seconds and is back at 1 by about 5.1 seconds.
            bg.DuckBGAudio(2);
            Assert.Equal(1f, bg.MusicVolume);
            bg.DuckBGAudio(4);
            Assert.Equal(0.3f, bg.MusicVolume);
            Runtime.RunFor(4.05f);
            Assert.Equal(0.3f, bg.MusicVolume);
            Runtime.RunFor(1.05f);
            Assert.Equal(1f, bg.MusicVolume);
        }

        [Fact]
        public void MutedMusicStaysSilentThroughFadesAndDucks()
        {
            BGManager bg = Background(muted: true);
            Runtime.RunFrames(1);
            Assert.Equal(0f, bg.MusicVolume);
            bg.FadeBGAudioToOne(1);
            bg.DuckBGAudio(4);
            Runtime.RunFor(5.1f);
            // A muted session starts at 0, and neither a fade up nor a duck raises either volume
            // over 5.1 seconds.
            Assert.Equal((0f, 0f), (bg.MusicVolume, bg.SlotMusic.volume));
        }
    }
}
