// Stand-in for the game engine's Material (UnityEngine API): a shader and its values held as a property bag.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<int, object> values = new Dictionary<int, object>();
		internal Renderer owner;

		public Shader shader { get; set; }
		/// <summary>
		/// This starts at 2000 whatever the shader, whereas Unity reports the shader's own queue
		/// until a value is set.
		/// </summary>
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			values = new Dictionary<int, object>(source.values);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>
		/// An unset or unknown property quietly reads as default(T) here, whereas Unity logs an
		/// error when the shader lacks the property.
		/// </summary>
		T Get<T>(string n) { return values.TryGetValue(Shader.PropertyToID(n), out object v) && v is T t ? t : default(T); }
		void Set(string n, object v) { values[Shader.PropertyToID(n)] = v; }

		public void SetColor(string n, Color c) { Set(n, c); }
		public Color GetColor(string n) { return Get<Color>(n); }
		public void SetFloat(string n, float f) { Set(n, f); }
		public void SetVector(string n, Vector4 v) { Set(n, v); }
		public void SetTexture(string n, Texture t) { Set(n, t); }
		public Texture GetTexture(string n) { return Get<Texture>(n); }

		internal override Object CloneAsset() { return new Material(this); }
	}
}
