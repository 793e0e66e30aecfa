namespace Engine.Config
{
    /// <summary>
    /// A goal of Count occurrences of Action (an AchievementAction name) on Target. Progress is the
    /// user resource named by GetResourceKey; completion is recorded under GetCompletionKey.
    /// </summary>
    public class Achievement
    {
        public Achievement()
        {
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public double CreditReward { get; set; }
        public string Action { get; set; }
        public string Target { get; set; }
        public int Count { get; set; }
        public int Group { get; set; }

        public string GetResourceKey()
        {
            return BuildResourceKey(Action, Target);
        }

        /// <summary>
        /// A null or empty target gives the same key, so achievements without a target share the
        /// progress of their action.
        /// </summary>
        public static string GetResourceKey(AchievementAction action, string target)
        {
            return BuildResourceKey(action.ToString(), target);
        }

        public string GetCompletionKey()
        {
            return GetResourceKey() + "_" + Count + "_Group" + Group + "_Complete";
        }

        public static string GetGroupCompletionKey(int group)
        {
            return "AchievementGroup_" + group + "_Complete";
        }

        /// <summary>
        /// Records the completion and flags it for the next spin with an AchievementCompleteBuff.
        /// </summary>
        public void Complete(User user)
        {
            user.GetResource(GetCompletionKey()).Count = 1;
            user.BuffManager.ActiveBuffs.Add(new AchievementCompleteBuff { Active = true, Achievement = this });
        }

        private static string BuildResourceKey(string action, string target)
        {
            return string.IsNullOrEmpty(target) ? "Achievement_" + action : "Achievement_" + action + "_" + target;
        }
    }
}
