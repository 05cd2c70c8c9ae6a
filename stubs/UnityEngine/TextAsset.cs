// Stand-in for the game engine's TextAsset (UnityEngine API): the contents of a text or binary asset file.
using System.Text;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }

		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public override string ToString() { return text; }
	}
}
