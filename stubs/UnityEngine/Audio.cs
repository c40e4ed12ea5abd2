// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): they keep their state (clip, loop, volume, playing, paused) and play nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip() { }

		/// <summary>
		/// Always 0 here; Unity gives the clip's length in seconds.
		/// </summary>
		public float length { get { return 0f; } }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip m_Clip;
		[SerializeField]
		private bool m_Loop;
		[SerializeField]
		private float m_Volume = 1f;

		private bool playing;
		private bool paused;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = System.Math.Clamp(value, 0f, 1f); } }

		public bool isPlaying { get { return playing && !paused; } }

		public void Play()
		{
			playing = m_Clip != null;
			paused = false;
		}

		public void Pause()
		{
			if (playing)
				paused = true;
		}

		public void UnPause()
		{
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
		}

		public void PlayOneShot(AudioClip clip) { }

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
