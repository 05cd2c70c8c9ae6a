// Stand-in for the game engine's MovieTexture (UnityEngine API): an Ogg Theora movie's size, length and play clock; no picture or sound is decoded.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class MovieTexture : Texture
	{
		readonly WWW source;
		bool parsed, playing;
		float duration_, position, lastTick;
		AudioClip audio;

		internal MovieTexture(WWW source) { this.source = source; }

		public bool loop { get; set; }
		public bool isReadyToPlay { get { return Parse(); } }
		public float duration { get { Parse(); return duration_; } }
		public AudioClip audioClip { get { Parse(); return audio; } }

		public bool isPlaying
		{
			get
			{
				if (!playing) return false;
				float now = Time.realtimeSinceStartup;
				position += now - lastTick;
				lastTick = now;
				if (position >= duration_)
				{
					if (loop && duration_ > 0f) position %= duration_;
					else { playing = false; position = 0f; }
				}
				return playing;
			}
		}

		public void Play() { if (!isPlaying && Parse()) { playing = true; lastTick = Time.realtimeSinceStartup; } }
		public void Pause() { if (isPlaying) playing = false; }
		public void Stop() { playing = false; position = 0f; }

		// Reads the Ogg pages: the Theora header gives the picture size, frame rate and granule shift, the Vorbis
		// header the sound's rate and channels; the last granule position of each stream gives its length.
		bool Parse()
		{
			if (parsed) return true;
			if (source == null || !source.isDone) return false;
			parsed = true;
			byte[] b = source.bytes ?? new byte[0];
			Dictionary<int, string> kind = new Dictionary<int, string>();
			Dictionary<int, long> last = new Dictionary<int, long>();
			double fps = 0; int shift = 0, rate = 0, channels = 0, first = 0;
			for (int p = 0; p + 27 <= b.Length && Encoding.ASCII.GetString(b, p, 4) == "OggS";)
			{
				long granule = BitConverter.ToInt64(b, p + 6);
				int serial = BitConverter.ToInt32(b, p + 14), nseg = b[p + 26], size = 0;
				if (p + 27 + nseg > b.Length) break;
				for (int i = 0; i < nseg; i++) size += b[p + 27 + i];
				int d = p + 27 + nseg;
				if (d + size > b.Length) break;
				if ((b[p + 5] & 2) != 0 && size >= 42 && b[d] == 0x80 && Encoding.ASCII.GetString(b, d + 1, 6) == "theora")
				{
					kind[serial] = "theora";
					w = b[d + 14] << 16 | b[d + 15] << 8 | b[d + 16];
					h = b[d + 17] << 16 | b[d + 18] << 8 | b[d + 19];
					long num = (long)b[d + 22] << 24 | (long)b[d + 23] << 16 | (long)b[d + 24] << 8 | b[d + 25];
					long den = (long)b[d + 26] << 24 | (long)b[d + 27] << 16 | (long)b[d + 28] << 8 | b[d + 29];
					fps = den > 0 ? (double)num / den : 0;
					shift = ((b[d + 40] << 8 | b[d + 41]) >> 5) & 31;
					first = b[d + 9] == 0 ? 1 : 0;
				}
				else if ((b[p + 5] & 2) != 0 && size >= 16 && b[d] == 1 && Encoding.ASCII.GetString(b, d + 1, 6) == "vorbis")
				{
					kind[serial] = "vorbis";
					channels = b[d + 11];
					rate = BitConverter.ToInt32(b, d + 12);
				}
				if (granule >= 0) last[serial] = granule;
				p = d + size;
			}
			double length = 0;
			foreach (KeyValuePair<int, long> l in last)
			{
				if (!kind.TryGetValue(l.Key, out string k)) continue;
				if (k == "theora" && fps > 0) length = Math.Max(length, ((l.Value >> shift) + (l.Value & ((1L << shift) - 1)) + first) / fps);
				if (k == "vorbis" && rate > 0) length = Math.Max(length, (double)l.Value / rate);
			}
			duration_ = (float)length;
			// The clip's samples are all zeros, sized only to the computed length, whereas Unity's
			// audioClip carries the movie's decoded sound.
			if (rate > 0 && channels > 0) audio = new AudioClip { name = name, data = new float[(long)(length * rate) * channels], channelCount = channels, rate = rate };
			return true;
		}
	}
}
