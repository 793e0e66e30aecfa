using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects on a small pool of AudioSources, unless the user has muted
/// sound. Created on first use and kept across scenes.
/// </summary>
public class SlotsAudioManager : MonoBehaviour
{
	private const int MaxSources = 8;

	private static SlotsAudioManager s_instance;

	private readonly List<AudioSource> m_sources = new List<AudioSource>();
	private int m_nextSource;

	// The latest play on each source. A play still waiting for its delay or duration gives up
	// once the source is stopped or reused.
	private readonly Dictionary<AudioSource, int> m_plays = new Dictionary<AudioSource, int>();
	private readonly HashSet<AudioSource> m_waiting = new HashSet<AudioSource>();

	public static SlotsAudioManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("SlotsAudioManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<SlotsAudioManager>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	public void Play(AudioClip clip)
	{
		Play(clip, 1f, 0f, -1f);
	}

	/// <summary>
	/// Plays the clip after delay seconds; a positive duration stops it after that many seconds,
	/// otherwise it plays to its end.
	/// </summary>
	public void Play(AudioClip clip, float volume, float delay, float duration)
	{
		if (clip == null || IsMuted())
		{
			return;
		}

		AudioSource source = NextSource();
		source.Stop();
		source.clip = clip;
		source.volume = volume;
		int play = ++m_plays[source];
		m_waiting.Add(source);
		StartCoroutine(PlayOn(source, play, delay, duration));
	}

	/// <summary>
	/// Plays a sound by name: the machine's own (Audio/machine/sound) if it has one, else the
	/// shared Audio/sound.
	/// </summary>
	public void PlaySound(string sound, string machine, float volume, float delay)
	{
		AudioClip clip = Resources.Load("Audio/" + machine + "/" + sound) as AudioClip;
		if (clip == null)
		{
			clip = Resources.Load("Audio/" + sound) as AudioClip;
		}
		Play(clip, volume, delay, -1f);
	}

	/// <summary>
	/// Stops every sound, including those still waiting for their delay.
	/// </summary>
	public void Stop()
	{
		foreach (AudioSource source in m_sources)
		{
			source.Stop();
			m_plays[source]++;
		}
		m_waiting.Clear();
	}

	private IEnumerator PlayOn(AudioSource source, int play, float delay, float duration)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		if (m_plays[source] != play)
		{
			yield break;
		}
		m_waiting.Remove(source);
		source.Play();

		if (duration > 0)
		{
			yield return new WaitForSeconds(duration);
			if (m_plays[source] == play)
			{
				source.Stop();
			}
		}
	}

	// A source neither playing nor waiting to, else a new one up to MaxSources, else the next in
	// turn.
	private AudioSource NextSource()
	{
		AudioSource free = m_sources.Find(s => !s.isPlaying && !m_waiting.Contains(s));
		if (free != null)
		{
			return free;
		}
		if (m_sources.Count < MaxSources)
		{
			AudioSource added = gameObject.AddComponent<AudioSource>();
			m_sources.Add(added);
			m_plays[added] = 0;
			return added;
		}
		AudioSource reused = m_sources[m_nextSource];
		m_nextSource = (m_nextSource + 1) % MaxSources;
		return reused;
	}

	private static bool IsMuted()
	{
		return UserManager.Instance.User != null && UserManager.Instance.User.MuteSound;
	}
}
