// Stand-in for the game engine's AudioClip (UnityEngine API): sound held as interleaved float samples; WAV files are read.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float[] data = new float[0];
		internal int channelCount = 1, rate = 44100;

		public int channels { get { return channelCount; } }
		public int frequency { get { return rate; } }
		public int samples { get { return data.Length / channelCount; } }
		public float length { get { return (float)samples / rate; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, data = new float[lengthSamples * channels], channelCount = channels, rate = frequency };
		}

		// Copies interleaved samples in from offsetSamples (in sample frames), as far as the clip reaches.
		public bool SetData(float[] samples, int offsetSamples)
		{
			int o = offsetSamples * channelCount;
			if (o < 0 || o > data.Length) return false;
			Array.Copy(samples, 0, data, o, Math.Min(samples.Length, data.Length - o));
			return true;
		}

		// Reads a RIFF WAVE file of 8/16/24/32-bit PCM or 32-bit float samples; null when the file is not one.
		public static AudioClip LoadFromFile(string path)
		{
			try
			{
				using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
				{
					if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") return null;
					r.ReadInt32();
					if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") return null;
					int format = 0, ch = 0, sr = 0, bits = 0;
					while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
					{
						string id = Encoding.ASCII.GetString(r.ReadBytes(4));
						int size = r.ReadInt32();
						long next = r.BaseStream.Position + size + (size & 1);
						if (id == "fmt ")
						{
							format = r.ReadUInt16(); ch = r.ReadUInt16(); sr = r.ReadInt32(); r.ReadInt32(); r.ReadUInt16(); bits = r.ReadUInt16();
							if (format == 0xFFFE && size >= 26) { r.ReadBytes(8); format = r.ReadUInt16(); }
						}
						else if (id == "data" && ch > 0)
						{
							byte[] b = r.ReadBytes((int)Math.Min(size, r.BaseStream.Length - r.BaseStream.Position));
							int bps = bits / 8, n = b.Length / bps;
							float[] s = new float[n - n % ch];
							for (int i = 0; i < s.Length; i++)
							{
								int o = i * bps;
								if (format == 3 && bits == 32) s[i] = BitConverter.ToSingle(b, o);
								else if (format != 1) return null;
								else if (bits == 8) s[i] = (b[o] - 128) / 128f;
								else if (bits == 16) s[i] = BitConverter.ToInt16(b, o) / 32768f;
								else if (bits == 24) s[i] = ((b[o] << 8 | b[o + 1] << 16 | b[o + 2] << 24) >> 8) / 8388608f;
								else if (bits == 32) s[i] = BitConverter.ToInt32(b, o) / 2147483648f;
								else return null;
							}
							return new AudioClip { name = Path.GetFileNameWithoutExtension(path), data = s, channelCount = ch, rate = sr };
						}
						r.BaseStream.Position = next;
					}
					return null;
				}
			}
			catch (IOException) { return null; }
			catch (UnauthorizedAccessException) { return null; }
		}
	}
}
