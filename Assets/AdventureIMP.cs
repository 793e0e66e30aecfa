/*
 * Shows in-machine progress as an indicator that moves one StepVector per increment from a start
 * position. Each move plays a particle effect and a sound, and completion pulses the goal object.
 * m_count is loaded from the user's stored resource and sets every target position.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class AdventureIMP : InMachineProgressMeter {
    public Vector3  StartPoisition;
    public Vector3  StepVector;
    public GameObject   Indicator;
    public GameObject   Goal;
    public ParticleSystem   IndicatorMoveVFX;

    protected int   m_count;

    public override void Initialize(string machineName) {
        base.Initialize(machineName);

        IndicatorMoveVFX.Stop();
        m_count     = (int)UserManager.Instance.User.GetResource(this.NamespacedResource).Count;
        // A stored count of 3 places the indicator at StartPoisition + 3 * StepVector. A count of
        // 0 leaves it where the scene put it.
        if (m_count > 0)
            HOTween.To(Indicator.transform, StepAnimationTime, "localPosition", StartPoisition + m_count * StepVector);
    }

    public override void    IncrementIndicator() {
        ++m_count;
        MoveIndicator();
    }
    protected virtual void  MoveIndicator() {
        IndicatorMoveVFX.Play();
        SlotsAudioManager.Instance.PlaySound("InMachineProgress", m_machineName, 1f, 0f);

        // Killing the indicator's running tweens first stops an unfinished step from fighting the
        // new one.
        HOTween.Kill(Indicator.transform);
        var seq = new Sequence(new SequenceParms().OnComplete(() => IndicatorMoveVFX.Stop()));
        seq.Append(HOTween.To(Indicator.transform, StepAnimationTime, "localPosition", StartPoisition + m_count * StepVector));
        seq.Play();
    }

    public override void    Complete() {
        StartCoroutine(CompletionAnimation());
    }
    protected virtual IEnumerator   CompletionAnimation() {
        // Pulses the goal to 1.2 scale and back endlessly until the wait ends and the tween is
        // killed.
        var loop    = HOTween.To(
            Goal.transform,
            1.0f,
            new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Loops(-1, LoopType.Yoyo)
        );
        yield return new WaitForSeconds(CompletionAnimationTime);
        HOTween.Kill(Goal.transform);
        yield return null;
    }

    public override void    Reset() {
        // The duration grows with the count, so the return trip keeps the same per-step speed.
        HOTween.To(Indicator.transform, StepAnimationTime * m_count, "localPosition", StartPoisition);
        m_count = 0;
    }

}
