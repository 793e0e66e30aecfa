/*
 * Checks quest progress, completion, collection and level-based experience rewards against a
 * two-level GameConfig. The constructor saves the shared GameConfig.Instance and installs the test
 * config, and Dispose puts the saved one back, so each test sees the same levels. The "GameConfig"
 * collection keeps xUnit from running these tests in parallel with other tests that swap the same
 * singleton.
 */
using System;
using Engine;
using Xunit;

namespace Game.Tests.Engine
{
    /// <summary>Quest experience reads the levels of the shared GameConfig.</summary>
    [Collection("GameConfig")]
    public class QuestTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the config in place
        /// before the test config replaces it.
        /// </summary>
        private readonly GameConfig m_saved = GameConfig.Instance;

        public QuestTests()
        {
            var config = new GameConfig();
            config.Levels.Add(new Level { LevelNum = 1, RequiredExp = 0, QuestSmallReward = 1, QuestMediumReward = 2, QuestLargeReward = 3 });
            // Level 2 starts at 1000 exp, so a new user with 0 exp is on level 1 and one with 1500
            // exp is on level 2.
            config.Levels.Add(new Level { LevelNum = 2, RequiredExp = 1000, QuestSmallReward = 10, QuestMediumReward = 20, QuestLargeReward = 30 });
            GameConfig.Instance = config;
        }

        public void Dispose()
        {
            GameConfig.Instance = m_saved;
        }

        [Fact]
        public void Quest_CompletesAtTheTargetAndPaysOnceWhenCollected()
        {
            var quest = new Quest { Name = "Spinner", TrackedResource = "Spins", ResourceTarget = 100, ClearedResourceOnComplete = "Spins", RewardCredits = 50, RewardExpSize = "medium" };
            var user = new User();
            bool above50;

            user.GetResource("Spins").Count = 40;
            Assert.False(quest.Update(user, out above50));
            Assert.False(above50);
            Assert.Equal(0, quest.Collect(user));
            user.GetResource("Spins").Count = 60;
            // 60 of the target 100 is past half, so above50 turns true while the quest is still
            // open.
            Assert.False(quest.Update(user, out above50));
            Assert.True(above50);
            Assert.False(quest.IsCompleted(user));

            user.GetResource("Spins").Count = 100;
            Assert.True(quest.Update(user, out above50));
            Assert.True(quest.IsCompleted(user));
            // Update reports completion only on the call that reaches the target; a second call at
            // 100 gives false.
            Assert.False(quest.Update(user, out above50));
            Assert.False(quest.IsCollected(user));

            Assert.Equal(50, quest.Collect(user));
            Assert.True(quest.IsCollected(user));
            // The quest pays 50 credits, 2 exp as the medium reward of level 1, and clears Spins
            // to 0.
            Assert.Equal(new double[] { 50, 2, 0 }, new[] { user.Credits, user.Exp, user.GetResource("Spins").Count });
            Assert.Equal(0, quest.Collect(user));
            Assert.Equal(50, user.Credits);
        }

        [Fact]
        public void Quest_ExpRewardComesFromTheUsersLevelBySize()
        {
            var user = new User();
            user.GetResource("Exp").Count = 1500;
            Func<string, double> reward = size => new Quest { RewardExpSize = size }.GetExpReward(user);

            // At 1500 exp the level 2 rewards apply, and a null size pays the small reward.
            Assert.Equal(new double[] { 30, 20, 10, 10 }, new[] { reward("large"), reward("medium"), reward("small"), reward(null) });
        }
    }
}
