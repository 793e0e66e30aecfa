/*
 * Tracks a quest entirely through the user's resources. Progress is read from TrackedResource.
 * Completion and collection are stored as resources whose names are derived from the quest Name,
 * with any count of at least 1 meaning set. Update records completion once progress reaches
 * ResourceTarget. Collect pays credits and experience only when the quest is completed and not yet
 * collected, so Update has to run first and a second Collect returns 0.
 */
using System;

namespace Engine
{
    public class Quest
    {
        public Quest() { }

        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string TrackedResource { get; set; }
        public double ResourceTarget { get; set; }
        public string ClearedResourceOnComplete { get; set; }
        public double RewardCredits { get; set; }
        public string RewardExpSize { get; set; }
        public bool AllOrNothing { get; set; }

        public string GetCompletionToken()
        {
            // Example: Name "Spin100" gives "Quest_Spin100_Completed"; the collection token
            // follows the same pattern.
            return "Quest_" + Name + "_Completed";
        }

        public string GetCollectionToken()
        {
            return "Quest_" + Name + "_Collected";
        }

        public bool IsCompleted(User user)
        {
            if (user.GetResource(GetCompletionToken()).Count > 0)
            {
                return true;
            }

            return false;
        }

        public bool Update(User user, out bool above50)
        {
            // Returns true only on the call that first reaches the target. above50 is false only
            // while progress is under half the target, e.g. 40 of 100; 60 of 100 leaves it true.
            above50 = true;

            if (IsCompleted(user))
                return false;

            if (user.GetResource(TrackedResource).Count >= ResourceTarget)
            {
                // Writes the count directly instead of going through UpdateResource.
                user.GetResource(GetCompletionToken()).Count = 1;
                return true;
            }
            else
            {
                if (user.GetResource(TrackedResource).Count < ResourceTarget / 2)
                {
                    above50 = false;
                }
            }

            return false;

        }

        public bool IsCollected(User user)
        {
            return user.GetResource(GetCollectionToken()).Count >= 1;
        }

        public double Collect(User user)
        {
            if (IsCompleted(user) == true)
            {
                if (IsCollected(user) == false)
                {
                    // Credits and experience are granted before the collection flag is set, then
                    // ClearedResourceOnComplete, if named, is reset to 0.
                    user.UpdateResource(new Resource() { Name = Resource.DEFAULT_CREDITS_RESOURCE, Count = RewardCredits });
                    user.UpdateResource(new Resource() { Name = "Exp", Count = GetExpReward(user) });
                    user.GetResource(GetCollectionToken()).Count = 1;

                    if (string.IsNullOrEmpty(ClearedResourceOnComplete) == false)
                    {
                        user.GetResource(ClearedResourceOnComplete).Count = 0;
                    }

                    return RewardCredits;
                }
            }

            return 0;
        }

        public double GetExpReward(User user)
        {
            double res = 0;

            // A null or unrecognised size falls through to the small reward.
            switch (RewardExpSize)
            {
                case "large":
                    res = user.Level.QuestLargeReward;
                    break;
                case "medium":
                    res = user.Level.QuestMediumReward;
                    break;
                default:
                    res = user.Level.QuestSmallReward;
                    break;
            }

            return res;
        }
    }
}
