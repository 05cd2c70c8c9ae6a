using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Decodes a song file (WAV, OGG or MP3) for the prescan: each step turns the next 1024 mono
/// samples at 44.1 kHz into their power spectrum in fft.
/// </summary>
public class MediaPlayer
{
	public const int Rate = 44100;
	public float[] fft = new float[512];

	static MediaPlayer instance;
	Source source;
	float[] block = new float[1024];
	static double[] re = new double[1024], im = new double[1024];

	public static MediaPlayer Instance
	{
		get {
			if (instance == null)
			{
				instance = new MediaPlayer();
			}
			return instance;
		}
	}

	public void StartPrescan(string path)
	{
		if (source != null)
		{
			source.Dispose();
		}
		source = Source.Open(path);
	}

	/// <summary>
	/// Returns 1 while samples were decoded (a short last block is padded with silence), 0 at the
	/// end of the song or when nothing could be opened.
	/// </summary>
	public int GetFFT512KISS()
	{
		int n = source == null ? 0 : source.ReadMono(block);
		if (n == 0)
		{
			StartPrescan(null);
			Array.Clear(fft, 0, fft.Length);
			return 0;
		}
		Array.Clear(block, n, block.Length - n);
		PowerSpectrum(block, fft);
		return 1;
	}

	/// <summary>
	/// Hann-windowed radix-2 FFT of samples (1024); power[k] is the squared amplitude of bin k, so
	/// a full-scale sine gives about 1 in its bin.
	/// </summary>
	public static void PowerSpectrum(float[] samples, float[] power)
	{
		int n = samples.Length;
		for (int i = 0; i < n; i++)
		{
			re[i] = samples[i] * (0.5 - 0.5 * Math.Cos(2 * Math.PI * i / (n - 1)));
			im[i] = 0;
		}
		for (int i = 1, j = 0; i < n; i++)
		{
			int bit = n >> 1;
			for (; (j & bit) != 0; bit >>= 1) j ^= bit;
			j ^= bit;
			if (i < j)
			{
				double t = re[i]; re[i] = re[j]; re[j] = t;
			}
		}
		for (int len = 2; len <= n; len <<= 1)
		{
			double wr = Math.Cos(-2 * Math.PI / len), wi = Math.Sin(-2 * Math.PI / len);
			for (int i = 0; i < n; i += len)
			{
				double cr = 1, ci = 0;
				for (int k = 0; k < len / 2; k++)
				{
					int a = i + k, b = a + len / 2;
					double tr = re[b] * cr - im[b] * ci, ti = re[b] * ci + im[b] * cr;
					re[b] = re[a] - tr; im[b] = im[a] - ti;
					re[a] += tr; im[a] += ti;
					double t = cr * wr - ci * wi; ci = cr * wi + ci * wr; cr = t;
				}
			}
		}
		double scale = 16.0 / ((double)n * n);
		for (int k = 0; k < power.Length && k < n / 2; k++)
		{
			power[k] = (float)((re[k] * re[k] + im[k] * im[k]) * scale);
		}
	}

	/// <summary>
	/// An open song file: its decoder, reported length, and a mono mix resampled to 44.1 kHz.
	/// </summary>
	public class Source : IDisposable
	{
		public int channels, rate;
		public double seconds;
		Func<float[], int, int, int> read;
		IDisposable owner;
		float[] frames = new float[0];
		int have, used;
		double pos;
		float s0, s1;
		bool primed, ended;

		/// <summary>
		/// Null (and an error in the log) when the file is missing or not WAV, OGG or MP3.
		/// </summary>
		public static Source Open(string path)
		{
			if (path == null)
			{
				return null;
			}
			Source s = new Source();
			try
			{
				byte[] head = new byte[12];
				using (FileStream fs = File.OpenRead(path))
				{
					fs.Read(head, 0, head.Length);
				}
				string tag = Encoding.ASCII.GetString(head, 0, 4);
				if (tag == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE")
				{
					s.OpenWav(path);
				}
				else if (tag == "OggS")
				{
					NVorbis.VorbisReader v = new NVorbis.VorbisReader(path);
					s.owner = v; s.read = v.ReadSamples;
					s.channels = v.Channels; s.rate = v.SampleRate; s.seconds = v.TotalTime.TotalSeconds;
				}
				else if (tag.StartsWith("ID3") || (head[0] == 0xFF && (head[1] & 0xE0) == 0xE0))
				{
					NLayer.MpegFile m = new NLayer.MpegFile(path);
					s.owner = m; s.read = m.ReadSamples;
					s.channels = m.Channels; s.rate = m.SampleRate; s.seconds = m.Duration.TotalSeconds;
				}
				else
				{
					throw new InvalidDataException("not a WAV, OGG or MP3 file");
				}
				if (s.channels < 1 || s.rate < 1)
				{
					throw new InvalidDataException("no audio stream");
				}
				return s;
			}
			catch (Exception e)
			{
				s.Dispose();
				Debug.LogError("MediaPlayer: cannot decode " + path + ": " + e.Message);
				return null;
			}
		}

		void OpenWav(string path)
		{
			BinaryReader br = new BinaryReader(File.OpenRead(path));
			owner = br;
			br.BaseStream.Position = 12;
			int fmt = 0, bits = 0;
			long left = -1;
			while (left < 0)
			{
				string id = Encoding.ASCII.GetString(br.ReadBytes(4));
				uint size = br.ReadUInt32();
				long next = br.BaseStream.Position + size + (size & 1);
				if (id == "fmt ")
				{
					fmt = br.ReadUInt16(); channels = br.ReadUInt16(); rate = br.ReadInt32();
					br.ReadBytes(6); bits = br.ReadUInt16();
					if (fmt == 0xFFFE && size >= 26)
					{
						br.ReadBytes(8); fmt = br.ReadUInt16();
					}
					br.BaseStream.Position = next;
				}
				else if (id == "data")
				{
					left = Math.Min(size, br.BaseStream.Length - br.BaseStream.Position);
				}
				else
				{
					br.BaseStream.Position = next;
				}
			}
			int bps = bits / 8;
			if (!(fmt == 1 && bps >= 1 && bps <= 4) && !(fmt == 3 && bps == 4) || channels < 1)
			{
				throw new InvalidDataException("unsupported WAV format " + fmt + "/" + bits + " bits");
			}
			seconds = left / (double)(bps * channels) / rate;
			byte[] raw = new byte[0];
			read = (buf, off, count) => {
				int want = (int)Math.Min(count, left / bps);
				if (raw.Length < want * bps) raw = new byte[want * bps];
				int got = br.Read(raw, 0, want * bps) / bps;
				left -= got * bps;
				for (int i = 0, p = 0; i < got; i++, p += bps)
				{
					buf[off + i] = fmt == 3 ? BitConverter.ToSingle(raw, p)
						: bps == 1 ? (raw[p] - 128) / 128f
						: bps == 2 ? BitConverter.ToInt16(raw, p) / 32768f
						: bps == 3 ? ((raw[p + 2] << 24 | raw[p + 1] << 16 | raw[p] << 8) >> 8) / 8388608f
						: BitConverter.ToInt32(raw, p) / 2147483648f;
				}
				return got;
			};
		}

		bool Next(out float v)
		{
			v = 0;
			if (used >= have)
			{
				if (frames.Length == 0) frames = new float[4096 * channels];
				have = read(frames, 0, frames.Length) / channels;
				used = 0;
				if (have <= 0) return false;
			}
			for (int c = 0, b = used * channels; c < channels; c++) v += frames[b + c];
			v /= channels;
			used++;
			return true;
		}

		/// <summary>
		/// Fills dst with the next mono samples at 44.1 kHz (linear resampling when the file's rate
		/// differs) and returns how many were written; 0 at the end.
		/// </summary>
		public int ReadMono(float[] dst)
		{
			if (!primed)
			{
				primed = true;
				ended = !Next(out s0) || !Next(out s1);
			}
			double step = rate / (double)Rate;
			int n = 0;
			while (n < dst.Length && !ended)
			{
				dst[n++] = s0 + (s1 - s0) * (float)pos;
				for (pos += step; pos >= 1 && !ended; pos -= 1)
				{
					s0 = s1;
					ended = !Next(out s1);
				}
			}
			return n;
		}

		public void Dispose()
		{
			if (owner != null) owner.Dispose();
			owner = null;
			ended = true;
		}
	}
}
