/*
 * These tests cover three machine meters: SpinStatsContainer's symbol art and winnings counter,
 * MachineLevelUI's animated level bar, and AdventureIMP's stepped progress indicator with its goal
 * pulse. Each component is built on fresh GameObjects with named tk2d children, and its animations
 * are driven by moving the test runtime with RunFor past each duration.
 */
using System.Collections.Generic;
using Engine;
using Engine.Config;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Machine.MachineScreen;

namespace Game.Tests.Game.Machine
{
    public class MachineMeterTests
    {
        [Fact]
        public void SpinStatsShowTheSymbolsUpgradedArtAndCountItsWinningsUpThenOnByDeltas()
        {
            User user = GameTestSupport.Start();
            // A level-1 upgrade of symbol A on this machine makes Init pick the sprite "a_1"
            // instead of the symbol's art asset "a".
            user.UpdateResource(new Resource { Name = "SymbolLevel_" + Name + "_A", Count = 1 });
            var stats = new GameObject("Stats").AddComponent<SpinStatsContainer>();
            stats.SymbolName = Child<tk2dTextMesh>(stats, "SymbolName");
            stats.SymbolPic = Child<tk2dSprite>(stats, "SymbolPic");
            stats.SymbolWinnings = Child<tk2dTextMesh>(stats, "Winnings");
            // The collection holds both the base sprite and the upgraded sprite, so Init can
            // choose between them.
            var art = tk2dSpriteCollectionData.CreateFromTexture(null, tk2dSpriteCollectionSize.PixelsPerMeter(100), new[] { "a", "a_1" }, null, null);

            stats.Init(new Symbol { Name = "A", ArtAsset = "a" }, art, 1234, Name);
            Assert.Equal("A", Text("SymbolName"));
            Assert.Contains("SymbolPic  \"sprite: a_1\"", Runtime.DumpScreen());
            // The winnings count up from zero and reach 1234 within about three seconds.
            Runtime.RunFor(3.1f);
            Assert.Equal("1,234", Text("Winnings"));

            // A delta adds to the last target, even while the count toward it still runs.
            stats.Increment(100, true);
            // The second delta also adds to the target: 1,234 + 100 + 100 gives 1,434 once the
            // count settles.
            stats.Increment(100, true);
            Runtime.RunFor(1.1f);
            Assert.Equal("1,434", Text("Winnings"));
            // Without the second argument the counter does not add, and it settles on 50 rather
            // than 1,484.
            stats.Increment(50);
            Runtime.RunFor(1.1f);
            Assert.Equal("50", Text("Winnings"));
        }

        private static MachineLevelUI LevelBar()
        {
            GameTestSupport.Start();
            // The machine levels need 0, 100 and 300 experience, so level 2 spans 100 to 300 and
            // level 3 is the highest.
            GameConfig.Instance.Levels = new List<Level> { new Level { LevelNum = 1, RequiredExp = 0 }, new Level { LevelNum = 2, RequiredExp = 1000 } };
            GameConfig.Instance.MachineLevels = new List<MachineLevel>
            {
                new MachineLevel { Level = 1, RequiredXP = new double[] { 0 } },
                new MachineLevel { Level = 2, RequiredXP = new double[] { 100 } },
                new MachineLevel { Level = 3, RequiredXP = new double[] { 300 } },
            };
            var ui = new GameObject("MachineLevel").AddComponent<MachineLevelUI>();
            ui.Rarity = 1;
            ui.LevelBar = Child<tk2dClippedSprite>(ui, "Bar");
            ui.LevelBrightBar = Child<tk2dClippedSprite>(ui, "BrightBar");
            ui.LevelGlowBar = Child<tk2dSlicedSprite>(ui, "GlowBar");
            ui.LevelText = Child<tk2dTextMesh>(ui, "Level");
            Runtime.RunFrames(1);
            return ui;
        }

        [Fact]
        public void TheMachineLevelBarFadesItsBrightBarsInGrowsToTheNewExpThenFadesThemOut()
        {
            MachineLevelUI ui = LevelBar();
            Assert.False(ui.LevelBrightBar.gameObject.activeSelf || ui.LevelGlowBar.gameObject.activeSelf);

            ui.StartAnimation(200, 0.5f);
            // Starting the animation shows the bright bar and the glow bar. The glow bar is fully
            // opaque by 0.95 seconds, and the level text is still empty at that point.
            Assert.True(ui.LevelBrightBar.gameObject.activeSelf && ui.LevelGlowBar.gameObject.activeSelf);
            Runtime.RunFor(0.95f);
            Assert.Equal(1f, ui.LevelGlowBar.color.a);
            Assert.Equal("", Text("Level"));
            Runtime.RunFor(0.8f);
            // Level 2 of 100 to 300 experience, half full.
            Assert.Equal(("2", 0.5f, 123f), (Text("Level"), ui.LevelBar.ClipRect.width, ui.LevelGlowBar.dimensions.x));
            // The bright bar ends at the same half-full width as the main bar: (200 − 100) / (300
            // − 100) = 0.5.
            Assert.Equal(0.5f, ui.LevelBrightBar.ClipRect.width);
            Runtime.RunFor(0.8f);
            // After the grow, both bright bars fade out and are hidden, and BarAlpha returns to 0.
            Assert.False(ui.LevelBrightBar.gameObject.activeSelf || ui.LevelGlowBar.gameObject.activeSelf);
            Assert.Equal(0f, ui.BarAlpha);
        }

        [Fact]
        public void TheMachineLevelBarStopsAtTheHighestLevelAndIgnoresUnchangedExp()
        {
            MachineLevelUI ui = LevelBar();
            // An experience of 5000 is past every machine level, so the bar stops full at level 3,
            // and Exp ends at 1000.
            ui.StartAnimation(5000, 0);
            Runtime.RunFor(1.3f);
            Assert.Equal(1000, ui.Exp);
            Assert.Equal(("3", 1f, 226f), (Text("Level"), ui.LevelBar.ClipRect.width, ui.LevelGlowBar.dimensions.x));
            Runtime.RunFor(0.8f);

            // Passing the same experience again starts no animation, so the bright bar stays
            // hidden.
            ui.StartAnimation(1000, 0);
            Assert.False(ui.LevelBrightBar.gameObject.activeSelf);
        }

        [Fact]
        public void TheProgressMeterResumesFromTheSavedCountStepsWithItsEffectAndSoundAndPulsesTheGoalOnCompletion()
        {
            User user = GameTestSupport.Start();
            var sound = new AudioClip();
            // The meter's step sound is loaded under this resource path and played through
            // SlotsAudioManager's AudioSource.
            Runtime.RegisterResource("Audio/InMachineProgress", sound);
            var meter = new GameObject("Meter").AddComponent<AdventureIMP>();
            meter.StepVector = new Vector3(10, 0, 0);
            meter.Indicator = new GameObject("Indicator");
            meter.Goal = new GameObject("Goal");
            meter.IndicatorMoveVFX = meter.Indicator.AddComponent<ParticleSystem>();
            // A saved count of 3 with a step of 10 along x means that Initialize moves the
            // indicator to 30 within about half a second.
            user.UpdateResource(new Resource { Name = "InMachineProgress_" + Name, Count = 3 });

            meter.Initialize(Name);
            Runtime.RunFor(0.55f);
            Assert.Equal(new Vector3(30, 0, 0), meter.Indicator.transform.localPosition);

            // Each step plays the move effect and the sound, and moves the indicator one
            // StepVector further, to 40. The effect stops once the move is done.
            meter.IncrementIndicator();
            Assert.True(meter.IndicatorMoveVFX.isPlaying);
            AudioSource played = SlotsAudioManager.Instance.GetComponent<AudioSource>();
            Assert.True(played.isPlaying && played.clip == sound);
            Runtime.RunFor(0.55f);
            Assert.Equal(new Vector3(40, 0, 0), meter.Indicator.transform.localPosition);
            Assert.False(meter.IndicatorMoveVFX.isPlaying);

            meter.Complete();
            Runtime.RunFor(1.05f);
            // Completing the meter pulses the goal, and it ends at a scale of 1.2 after about a
            // second.
            Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), meter.Goal.transform.localScale);
        }
    }
}
