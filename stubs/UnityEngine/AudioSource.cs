// Stand-in for the game engine's AudioSource (UnityEngine API): playing state and play position advancing with the frame clock; no sound is output.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour, IFrameTick
	{
		bool playing, paused;
		float position, oneShotLeft, lastTick;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying { get { return playing || oneShotLeft > 0f; } }
		public float time { get { return position; } set { position = value; } }

		public void Play()
		{
			if (clip == null) return;
			if (!paused) position = 0f;
			playing = true; paused = false;
			lastTick = Time.realtimeSinceStartup;
		}
		public void Pause() { if (playing) { playing = false; paused = true; } }
		public void Stop() { playing = paused = false; position = 0f; oneShotLeft = 0f; }

		// A one-shot plays over the source's clip without changing it; it only keeps isPlaying true for its length.
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (c == null) return;
			if (!isPlaying) lastTick = Time.realtimeSinceStartup;
			oneShotLeft = Mathf.Max(oneShotLeft, c.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f));
		}

		// Audio runs in real time, unaffected by Time.timeScale, as in the engine.
		void IFrameTick.FrameTick()
		{
			float now = Time.realtimeSinceStartup, dt = now - lastTick;
			lastTick = now;
			if (oneShotLeft > 0f) oneShotLeft -= dt;
			if (!playing || clip == null) return;
			position += dt * pitch;
			if (position < clip.length) return;
			if (loop && clip.length > 0f) position %= clip.length;
			else { playing = false; position = 0f; }
		}
	}
}
