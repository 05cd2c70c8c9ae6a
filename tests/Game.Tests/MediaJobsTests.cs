using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// A mod's files reload while the code editor is open; intro and preview videos; from the start.
[Collection("Engine")]
public class MediaJobsTests
{
	// Runs the start on a private data folder holding the shipped data, modes and skins; files(root) adds the test's own.
	static Player.Runner Boot(string name, Action<string> files, string keys, int frames)
	{
		Fresh.Reset();
		var root = Fresh.Folder(name, true, true);
		Directory.CreateDirectory(root + "/Data/Music");
		files(root);
		return Fresh.Start(root + "/Data", root + "/Data", keys, frames);
	}

	// A tiny Ogg movie: the Theora (16x16, 10 fps) and Vorbis (22050 Hz mono) identification headers, then each stream's
	// last page with its end granule.
	static byte[] Ogv(int seconds)
	{
		var s = new MemoryStream();
		var th = new byte[42];
		Encoding.Latin1.GetBytes("\x80theora\x03\x02\x01").CopyTo(th, 0);
		th[11] = th[13] = 1; th[16] = th[19] = 16; th[25] = 10; th[29] = 1; th[32] = th[35] = 1; th[41] = 6 << 5;
		var vo = new byte[30];
		Encoding.ASCII.GetBytes("\x01vorbis").CopyTo(vo, 0);
		vo[11] = 1; BitConverter.GetBytes(22050).CopyTo(vo, 12); vo[28] = 0xB8; vo[29] = 1;
		Page(s, 1, 2, 0, 0, th);
		Page(s, 2, 2, 0, 0, vo);
		Page(s, 1, 4, (long)seconds * 10 << 6, 1, new byte[0]);
		Page(s, 2, 4, seconds * 22050L, 1, new byte[0]);
		return s.ToArray();
	}

	static void Page(Stream s, int serial, byte flags, long granule, int seq, byte[] data)
	{
		var p = new byte[28 + data.Length];
		Encoding.ASCII.GetBytes("OggS").CopyTo(p, 0);
		p[5] = flags;
		BitConverter.GetBytes(granule).CopyTo(p, 6);
		BitConverter.GetBytes(serial).CopyTo(p, 14);
		BitConverter.GetBytes(seq).CopyTo(p, 18);
		p[26] = 1; p[27] = (byte)data.Length;
		data.CopyTo(p, 28);
		uint crc = 0;
		foreach (var b in p) { crc ^= (uint)b << 24; for (int k = 0; k < 8; k++) crc = (crc & 0x80000000) != 0 ? crc << 1 ^ 0x04C11DB7 : crc << 1; }
		BitConverter.GetBytes(crc).CopyTo(p, 22);
		s.Write(p, 0, p.Length);
	}

	static byte[] Png(int size)
	{
		var t = new Texture2D(size, size);
		t.SetPixels(Enumerable.Repeat(Color.red, size * size).ToArray());
		return t.EncodeToPNG();
	}

	[Fact]
	public void AModesPictureReloadsIntoItsMaterialWhenTheFileChangesWhileTheEditorIsOpen()
	{
		string pic = null;
		var r = Boot("media_hotload", root => { File.WriteAllBytes(pic = root + "/mods/wakeboard/uigraphic.jpg", Png(2)); File.WriteAllBytes(root + "/Data/Music/tone.wav", Fresh.Wav(5, 22050, i => 8000 * (1 + Math.Sin(i / 7000.0)) * Math.Sin(i * 0.125))); }, "wait,return,wait", 60);
		var material = UIGamepadManager.instance.activeControl.GetComponentInChildren<RingDesignMaterialPointer>().renderer.material;
		Assert.Equal(2, material.mainTexture.width);
		r.Queue("return,wait,return,wait,down,down,return,wait,wait,wait,right,wait,return,wait,backquote,wait");
		Fresh.Run(r, 400);
		Assert.Equal("GameplayTricky", Application.loadedLevelName);
		Assert.True(CodeEditor.editorOpen);
		File.WriteAllBytes(pic, Png(4));
		File.SetLastWriteTime(pic, DateTime.Now.AddMinutes(1));
		Fresh.Run(r, 200);
		Assert.Equal(4, material.mainTexture.width);
		r.Queue("backquote,wait");
		Fresh.Run(r, 30);
		Assert.False(CodeEditor.editorOpen);
	}

	[Fact]
	public void TheIntroMovieGoesOnToTheTitleWhenItEndsAndAModesPreviewPlaysWhileHovered()
	{
		// An intro movie in the data folder, a preview movie in the default mode, and a second mode to move the focus to.
		var r = Boot("media_videos", root => { File.WriteAllBytes(root + "/Data/Intro.ogv", Ogv(2)); File.WriteAllBytes(root + "/mods/wakeboard/uivid.ogv", Ogv(1)); Directory.CreateDirectory(root + "/mods/extra"); File.Copy(root + "/mods/wakeboard/wakeboard.lua", root + "/mods/extra/extra.lua"); }, "", 110);
		Assert.Equal(new[] { "Intro" }, Fresh.Scenes(r));
		var intro = GameObject.Find("IntroMovie");
		Assert.True(((MovieTexture)intro.renderer.material.mainTexture).isPlaying && intro.audio.isPlaying);
		Fresh.Run(r, 20);
		Assert.Equal(new[] { "Intro", "TitleScreen" }, Fresh.Scenes(r));
		r.Queue("wait,return,wait");
		Fresh.Run(r, 100);
		Assert.Contains("focus: wakeboard", r.report);
		var preview = UIGamepadManager.instance.activeControl.GetComponentInChildren<VideoSurface>();
		Assert.True(preview.renderer.enabled && ((MovieTexture)preview.renderer.material.mainTexture).isPlaying && preview.audio.isPlaying);
		r.Queue("right,wait");
		Fresh.Run(r, 60);
		Assert.False(preview.renderer.enabled || preview.audio.isPlaying);
	}
}
