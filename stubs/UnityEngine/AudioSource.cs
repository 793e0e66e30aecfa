// Stand-in for the Unity engine: a sound player. Nothing is heard; it keeps its state.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        public AudioClip clip { get; set; }

        // Placeholder clips have no length, so a sound plays until it is paused or stopped.
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
