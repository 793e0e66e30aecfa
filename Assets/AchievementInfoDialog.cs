/*
 * Fills a dialog with one achievement's title, description, credit reward and progress. Clicking
 * the okay button fires the OnClose callback once and then closes the dialog.
 */
using UnityEngine;

public class AchievementInfoDialog : DialogView {
    public tk2dTextMesh ProgressText;
    public tk2dClippedSprite ProgressFill;
    public tk2dTextMesh Title;
    public tk2dTextMesh Description;
    public tk2dTextMesh CreditReward;
    public tk2dUIItem OkayButton;

    public System.Action OnClose;

    private void Start() {
        if (OkayButton != null) {
            OkayButton.OnClick += OkayButton_OnClick;
        }
    }

    void OkayButton_OnClick() {
        if (OnClose != null) {
            OnClose.Invoke();
        }
        // Clearing the callback after it runs means each assignment fires at most once.
        OnClose = null;
        Close();
    }

    public void Build(Engine.Config.Achievement achievement, Engine.User user) {
        if (achievement == null) {
            return;
        }

        Title.text = achievement.Title;
        Description.text = achievement.Description;
        CreditReward.text = achievement.CreditReward.ToString();

        string key = achievement.GetResourceKey();
        // Progress is the user's count for the achievement's resource key. It is forced to the
        // goal once the completion key exists and capped at the goal, so 7 of a goal of 5 shows "5
        // / 5".
        int current = (int)user.GetResource(key).Count;
        int goal = achievement.Count;
        if (user.Resources.ContainsKey(achievement.GetCompletionKey())) {
            current = goal;
        }
        if (current > goal) {
            current = goal;
        }
        ProgressText.text = string.Format("{0} / {1}", current, goal);

        
        // The clip rect's width is set to the fraction done, so 3 of 4 gives a width of 0.75.
        float fill = (float)current / (float)goal;
        if (ProgressFill != null) {
            Rect r = ProgressFill.ClipRect;
            r.width = fill;
            ProgressFill.ClipRect = r;
        }
    }
}
