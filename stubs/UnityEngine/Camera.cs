// Stand-in for the game engine's Camera (UnityEngine API): viewport and projection maths from its transform; renders nothing.
using System;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }

		// The enabled camera tagged MainCamera on an active object.
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

		public Rect pixelRect
		{
			get
			{
				float sw = targetTexture != null ? targetTexture.width : Screen.width, sh = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				float x0 = Mathf.Clamp01(r.xMin), y0 = Mathf.Clamp01(r.yMin), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
				return new Rect(x0 * sw, y0 * sh, (x1 - x0) * sw, (y1 - y0) * sh);
			}
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }

		// Camera space looks down -z, as in the engine.
		public Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; } }
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float hh = orthographicSize, hw = hh * aspect;
				return Matrix4x4.Ortho(-hw, hw, -hh, hh, nearClipPlane, farClipPlane);
			}
		}

		// False only when all eight corners lie outside one plane of the view volume (clip space).
		internal bool Sees(Bounds b)
		{
			Matrix4x4 m = projectionMatrix * worldToCameraMatrix;
			Vector3 lo = b.min, hi = b.max;
			int[] outside = new int[6];
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
				Vector3 c = m.MultiplyPoint3x4(p);
				float w = m.m30 * p.x + m.m31 * p.y + m.m32 * p.z + m.m33;
				for (int k = 0; k < 3; k++) { if (c[k] < -w) outside[2 * k]++; if (c[k] > w) outside[2 * k + 1]++; }
			}
			foreach (int n in outside) if (n == 8) return false;
			return true;
		}

		// x, y in 0..1 across the camera's rect; z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(p);
			Vector3 ndc = projectionMatrix.MultiplyPoint(v);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 vp = WorldToViewportPoint(p);
			Rect r = pixelRect;
			return new Vector3(r.x + vp.x * r.width, r.y + vp.y * r.height, vp.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = projectionMatrix.inverse.MultiplyPoint(new Vector3(p.x * 2f - 1f, p.y * 2f - 1f, 1f));
			if (orthographic) c.z = -p.z;
			else c *= p.z / -c.z;
			return cameraToWorldMatrix.MultiplyPoint3x4(c);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return ViewportToWorldPoint(new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z));
		}
	}
}
