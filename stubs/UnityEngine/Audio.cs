// Stand-in for Unity's audio (AudioSource, AudioClip): the speakers are a device, so nothing sounds;
// a source only keeps time in frames, and PlayerLoop.Listing prints the clips playing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(float length) { this.length = length; }
		public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float panLevel;
		private bool m_bPlaying;
		private bool m_bPaused;
		private float m_Time;
		private float m_Delay;

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public bool isPlaying { get { return m_bPlaying && !m_bPaused; } }

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			if (clip == null) return;
			if (!m_bPaused) m_Time = m_bPlaying ? 0f : m_Time;
			m_bPlaying = true;
			m_bPaused = false;
			m_Delay = delay;
		}

		public void Stop() { m_bPlaying = false; m_bPaused = false; m_Time = 0f; }
		public void Pause() { if (m_bPlaying) m_bPaused = true; }

		// one frame of playback
		internal void Tick(float dt)
		{
			if (!isPlaying || clip == null) return;
			if (m_Delay > 0f) { m_Delay -= dt; return; }
			m_Time += dt;
			if (m_Time >= clip.length)
			{
				if (loop) m_Time -= clip.length;
				else Stop();
			}
		}

		internal bool IsSounding { get { return isPlaying && m_Delay <= 0f; } }
	}
}
