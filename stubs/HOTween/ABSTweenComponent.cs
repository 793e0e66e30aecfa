// Stand-in for the HOTween tween library: what tweens and sequences share (play, kill, stepping).
namespace Holoville.HOTween
{
    public abstract class ABSTweenComponent
    {
        internal float StartTime;
        internal bool IsKilled;

        public LoopType loopType { get; set; }

        // Seconds from start to completion, which is where the next part of a sequence begins.
        internal abstract float Length { get; }

        public void Play()
        {
            if (!IsKilled)
            {
                HOTween.Add(this);
            }
        }

        public void Kill()
        {
            IsKilled = true;
            HOTween.Remove(this);
        }

        // Brings the component to `elapsed` seconds after its start; true once it has completed.
        internal abstract bool Update(float elapsed);

        internal abstract void KillTarget(object target);
    }
}
