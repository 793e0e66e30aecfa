/*
 * Tests three small components: the fade-in effect on tk2d sprites and text meshes, the scroll
 * prompt tied to a scrollable area's pages, and the audio trigger that plays when it starts. Each
 * test starts the game runtime, builds GameObjects and components in code, and advances simulated
 * time with Runtime.RunFor or RunFrames before checking colours, positions or whether a source is
 * playing. AudioTrigger.PlayedKeys is static and shared between tests, so the audio test empties
 * it before building triggers.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.GameTestSupport;
using static Game.Tests.Game.Machine.MachineScreen;

namespace Game.Tests.Game.Machine
{
    public class SmallEffectTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FadeInMakesItsSpriteOrTextInvisibleThenFadesItBackAfterTheDelayAgainOnEachEnable(bool textMesh)
        {
            GameTestSupport.Start();
            var go = new GameObject("Label");
            // The object is inactive while components are added, so the fade's enable handling
            // first runs at the SetActive(true) inside the loop.
            go.SetActive(false);
            // Alpha 0.8 rather than 1 lets the check tell a restored colour from a fully opaque
            // one.
            var own = new Color(1f, 0.5f, 0.5f, 0.8f);
            if (textMesh)
            {
                go.AddComponent<tk2dTextMesh>().color = own;
            }
            else
            {
                go.AddComponent<tk2dSprite>().color = own;
            }
            VFX_FadeIn fade = go.AddComponent<VFX_FadeIn>();
            fade.StartDelay = 0.5f;
            // Reads the colour back from whichever component this case installed.
            System.Func<Color> shown = () => textMesh ? go.GetComponent<tk2dTextMesh>().color : go.GetComponent<tk2dSprite>().color;

            // Two passes prove the fade restarts on each enable and not only the first.
            for (int enable = 0; enable < 2; enable++)
            {
                go.SetActive(true);
                // On enable only alpha drops to zero; the RGB part of the own colour is kept.
                Assert.Equal(new Color(1f, 0.5f, 0.5f, 0f), shown());
                // The two runs bracket the restore: alpha is still exactly 0 at 1.45 s after
                // enable, and the full own colour is back by 1.55 s.
                Runtime.RunFor(1.45f);
                Assert.Equal(0f, shown().a);
                Runtime.RunFor(0.1f);
                Assert.Equal(own, shown());
                // Deactivating between passes makes the next SetActive(true) raise enable again.
                go.SetActive(false);
            }
        }

        [Fact]
        public void FadeInWithoutReplayShowsItsSpriteOnEachLaterEnableAndFinishesAFadeCutShort()
        {
            GameTestSupport.Start();
            var go = new GameObject("Label");
            go.SetActive(false);
            var own = new Color(1f, 0.5f, 0.5f, 0.8f);
            tk2dSprite sprite = go.AddComponent<tk2dSprite>();
            sprite.color = own;
            // StartDelay keeps its default here, and ReplayOnActivate is turned off.
            go.AddComponent<VFX_FadeIn>().ReplayOnActivate = false;

            go.SetActive(true);
            // The first fade runs only 0.5 s before the object is disabled, cutting it short.
            Runtime.RunFor(0.5f);
            go.SetActive(false);
            go.SetActive(true);
            // After the second enable plus 1.05 s the sprite holds its own colour, so the
            // cut-short fade was finished rather than left partway.
            Runtime.RunFor(1.05f);
            Assert.Equal(own, sprite.color);
            go.SetActive(false);
            go.SetActive(true);
            // On a later enable the own colour shows at once, with no frames run.
            Assert.Equal(own, sprite.color);
        }

        [Fact]
        public void FadeInWarnsWithTheObjectsPathWhenThereIsNothingToFade()
        {
            GameTestSupport.Start();
            var panel = new GameObject("Panel");
            var label = new GameObject("Label");
            label.transform.parent = panel.transform;
            // Logged returns the log text written during the action; the path lists each
            // ancestor's name with a " /" prefix, outermost first.
            Assert.Contains("without a tk2dSprite or tk2dTextMesh:  /Panel /Label", Logged(() => label.AddComponent<VFX_FadeIn>()));
        }

        private static ScrollPrompt Prompt(int page, tk2dUIScrollableArea area)
        {
            var go = new GameObject("Prompt");
            // The sprite is added before the prompt, so the prompt finds a tk2dSprite on its
            // object.
            go.AddComponent<tk2dSprite>();
            ScrollPrompt prompt = go.AddComponent<ScrollPrompt>();
            prompt.pageNumber = page;
            prompt.Area = area;
            return prompt;
        }

        [Fact]
        public void TheScrollPromptBobsOnPageZeroIsHiddenOnOthersAndActivateDeactivateAndPageLandingsSwitchIt()
        {
            GameTestSupport.Start();
            var area = new GameObject("Area").AddComponent<tk2dUIScrollableArea>();
            ScrollPrompt first = Prompt(0, area), second = Prompt(1, area);
            // After 1.05 s the page-0 prompt is opaque and has moved to y = -5, while the page-1
            // prompt stays transparent at the origin.
            Runtime.RunFor(1.05f);
            Assert.Equal((1f, new Vector3(0, -5, 0)), (first.GetComponent<tk2dSprite>().color.a, first.transform.localPosition));
            Assert.Equal((0f, Vector3.zero), (second.GetComponent<tk2dSprite>().color.a, second.transform.localPosition));

            // Activate and Deactivate change alpha immediately, with no frame run in between.
            first.Deactivate();
            second.Activate();
            Assert.Equal((0f, 1f), (first.GetComponent<tk2dSprite>().color.a, second.GetComponent<tk2dSprite>().color.a));
            Runtime.RunFor(1.05f);
            Assert.Equal(new Vector3(0, -5, 0), second.transform.localPosition);

            // The area lands on page 0, as a scroll does.
            var landed = (System.Action<int>)typeof(tk2dUIScrollableArea).GetField("OnPageLanded", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(area);
            // OnPageLanded is a non-public instance field, so it is read by reflection; invoking
            // it with 0 shows the page-0 prompt and hides the page-1 one.
            landed(0);
            Assert.Equal((1f, 0f), (first.GetComponent<tk2dSprite>().color.a, second.GetComponent<tk2dSprite>().color.a));
        }

        private static AudioSource Trigger(string key, float probability, bool oncePerSession)
        {
            var go = new GameObject("Trigger");
            // The AudioSource goes on before the trigger; the helper returns it so the test can
            // read isPlaying.
            AudioSource source = go.AddComponent<AudioSource>();
            AudioTrigger trigger = go.AddComponent<AudioTrigger>();
            (trigger.Key, trigger.Probability, trigger.OncePerSession) = (key, probability, oncePerSession);
            return source;
        }

        [Fact]
        public void AnAudioTriggerPlaysOnStartWithItsProbabilityAndOncePerSessionPerKeyWhenAsked()
        {
            GameTestSupport.Start();
            // PlayedKeys outlives a test, so an earlier test's keys would block the
            // once-per-session plays here.
            AudioTrigger.PlayedKeys.Clear();
            AudioSource never = Trigger("Intro", 0, false), once = Trigger("Intro", 1, true);
            // One frame lets the first two triggers start, recording "Intro" before the next three
            // exist.
            Runtime.RunFrames(1);
            AudioSource again = Trigger("Intro", 1, true), other = Trigger("Outro", 1, true), always = Trigger("Intro", 1, false);
            Runtime.RunFrames(1);
            // Probability 0 never plays; the first once-per-session "Intro" plays; a later
            // once-per-session "Intro" is blocked; "Outro" is a new key and plays; a trigger not
            // limited to once per session plays even though "Intro" was recorded.
            Assert.Equal(new[] { false, true, false, true, true }, new[] { never, once, again, other, always }.Select(s => s.isPlaying));
        }
    }
}
