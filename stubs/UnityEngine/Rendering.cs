// Stand-in for Unity's rendering, sound and animation types (UnityEngine, UnityEngine.Audio). They hold their
// values and draw or play nothing; Animation evaluates its clips' curves and Sample applies them to the
// transforms by path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> Values = new Dictionary<string, object>();
		public Material() { }
		public Material(Material source) { Values = new Dictionary<string, object>(source.Values); name = source.name; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string n, Color c) { Values[n] = c; }
		public void SetFloat(string n, float f) { Values[n] = f; }
		public void SetVector(string n, Vector4 v) { Values[n] = v; }
		public Color GetColor(string n) { object v; return Values.TryGetValue(n, out v) ? (Color)v : Color.white; }
		public float GetFloat(string n) { object v; return Values.TryGetValue(n, out v) ? (float)v : 0; }
		internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }
	}

	public class Texture : Object { public int width = 64, height = 64; }
	public class Texture2D : Texture { public Texture2D(int w, int h) { width = w; height = h; } }
	public enum RenderTextureFormat { ARGB32 }
	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth and format arguments are ignored here and not stored, unlike Unity's
		/// RenderTexture, which keeps both.
		/// </summary>
		public RenderTexture(int w, int h, int depth, RenderTextureFormat format) { width = w; height = h; }
	}
	/// <summary>
	/// Blit has an empty body in this stub, so the destination keeps whatever it held, unlike
	/// Unity, which renders the source into it.
	/// </summary>
	public static class Graphics { public static void Blit(Texture source, RenderTexture dest) { } }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		List<int[]> SubMeshes = new List<int[]> { new int[0] };
		public int[] triangles { get { return SubMeshes.SelectMany(s => s).ToArray(); } set { SubMeshes = new List<int[]> { value }; } }
		public int subMeshCount
		{
			get { return SubMeshes.Count; }
			set { while (SubMeshes.Count < value) SubMeshes.Add(new int[0]); if (SubMeshes.Count > value) SubMeshes.RemoveRange(value, SubMeshes.Count - value); }
		}
		public int vertexCount { get { return vertices.Length; } }
		public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
		public void SetNormals(List<Vector3> n) { normals = n.ToArray(); }
		/// <summary>
		/// The channel argument is ignored, so every call overwrites the same uv array, unlike
		/// Unity, which writes channel 1 to uv2, 2 to uv3 and so on.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> u) { uv = u.ToArray(); }
		public void SetTriangles(List<int> t, int submesh) { SetTriangles(t.ToArray(), submesh); }
		public void SetTriangles(int[] t, int submesh) { if (submesh >= SubMeshes.Count) subMeshCount = submesh + 1; SubMeshes[submesh] = (int[])t.Clone(); }
		public int[] GetTriangles(int submesh) { return (int[])SubMeshes[submesh].Clone(); }
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds();
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)ShallowCopy();
			m.name = name + "(Clone)";
			m.SubMeshes = SubMeshes.Select(s => (int[])s.Clone()).ToList();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_Materials = new Material[0];
		bool m_Instanced;
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); m_Instanced = false; } }
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; m_Instanced = false; } }
		public Material material
		{
			get
			{
				if (!m_Instanced) { m_Materials = m_Materials.Select(m => m == null ? new Material() : new Material(m)).ToArray(); if (m_Materials.Length == 0) m_Materials = new[] { new Material() }; m_Instanced = true; }
				return m_Materials[0];
			}
			set { sharedMaterial = value; m_Instanced = true; }
		}
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				if (f == null || f.sharedMesh == null || f.sharedMesh.vertexCount == 0) return new Bounds(transform.position, transform.lossyScale);
				Bounds lb = f.sharedMesh.bounds;
				// Only the two opposite corners are transformed, so under rotation this box can be
				// smaller than Unity's world bounds, which enclose every corner of the local box.
				Bounds b = new Bounds(transform.TransformPoint(lb.min), Vector3.zero);
				b.Encapsulate(transform.TransformPoint(lb.max));
				return b;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;
		public float orthographicSize = 5;
		public bool allowMSAA = true;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		// Orthographic projection of the screen onto the plane in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize * 2, w = h * aspect;
			// The camera's rotation is ignored and z is added as-is, unlike Unity, which projects
			// along the camera's own axes.
			return transform.position + new Vector3((p.x / Screen.width - 0.5f) * w, (p.y / Screen.height - 0.5f) * h, p.z);
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1;
		// As in Unity, a particle system plays from its start unless its prefab says otherwise.
		public bool playOnAwake = true;
		bool? m_Playing;
		public bool isPlaying { get { return m_Playing ?? playOnAwake; } }
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		internal float m_RateOverDistance;
		internal Burst[] m_Bursts = new Burst[0];
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public struct EmissionModule
		{
			ParticleSystem System;
			internal EmissionModule(ParticleSystem p) { System = p; }
			public float rateOverDistance { get { return System.m_RateOverDistance; } set { System.m_RateOverDistance = value; } }
			public void SetBursts(Burst[] bursts) { System.m_Bursts = bursts; }
		}
		public struct Burst
		{
			public float time; public short count;
			public Burst(float time, short count) { this.time = time; this.count = count; }
		}
	}

	public class AudioSource : Behaviour
	{
		public float pitch = 1;
		public bool isPlaying { get; private set; }
		public int playCount;
		public void Play() { isPlaying = true; playCount++; }
		public void Stop() { isPlaying = false; }
	}

	public enum WrapMode { Default = 0 }

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
		// Linear between keys, held before the first and after the last.
		public float Evaluate(float t)
		{
			// Unity interpolates along each key's tangents, so values between keys can differ from
			// these straight lines.
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return b.time == a.time ? b.value : a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
				}
			return keys[keys.Length - 1].value;
		}
	}

	public class AnimationClip : Object
	{
		internal List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>> Curves = new List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>>();
		public WrapMode wrapMode;
		public bool legacy;
		public float length { get { return Curves.Count == 0 ? 0 : Curves.Max(c => c.Value.Value.keys.Length == 0 ? 0 : c.Value.Value.keys.Last().time); } }
		public void SetCurve(string path, Type type, string property, AnimationCurve curve)
		{
			Curves.RemoveAll(c => c.Key == path && c.Value.Key == property);
			Curves.Add(new KeyValuePair<string, KeyValuePair<string, AnimationCurve>>(path, new KeyValuePair<string, AnimationCurve>(property, curve)));
		}
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time;
		public WrapMode wrapMode;
		public bool enabled;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public List<AnimationClip> Clips = new List<AnimationClip>();
		Dictionary<string, AnimationState> States = new Dictionary<string, AnimationState>();
		AnimationState Playing;

		public void AddClip(AnimationClip c, string n) { c.name = n; Clips.RemoveAll(x => x.name == n); Clips.Add(c); States.Remove(n); }
		public AnimationState this[string n]
		{
			get
			{
				AnimationState s;
				if (!States.TryGetValue(n, out s))
				{
					AnimationClip c = Clips.FirstOrDefault(x => x.name == n) ?? (clip != null && clip.name == n ? clip : null);
					if (c == null) return null;
					States[n] = s = new AnimationState { clip = c, name = n, wrapMode = c.wrapMode };
				}
				return s;
			}
		}
		/// <summary>
		/// Nothing here advances the state's time, which Unity does each frame, so the pose changes
		/// only when time is set and Sample is called.
		/// </summary>
		public bool Play(string n) { AnimationState s = this[n]; if (s == null) return false; Playing = s; s.enabled = true; return true; }
		public void Stop() { if (Playing != null) Playing.enabled = false; Playing = null; }
		public void Rewind(string n) { AnimationState s = this[n]; if (s != null) s.time = 0; }

		// Applies the playing clip at its time to the transforms under this object.
		public void Sample()
		{
			if (Playing == null) return;
			Dictionary<Transform, Quaternion> rotations = new Dictionary<Transform, Quaternion>();
			foreach (var c in Playing.clip.Curves)
			{
				Transform t = c.Key == string.Empty ? transform : transform.Find(c.Key);
				if (t == null) continue;
				float v = c.Value.Value.Evaluate(Playing.time);
				string p = c.Value.Key;
				int axis = "xyzw".IndexOf(p[p.Length - 1]);
				if (p.StartsWith("m_LocalPosition")) { Vector3 lp = t.localPosition; lp[axis] = v; t.localPosition = lp; }
				else if (p.StartsWith("m_LocalScale")) { Vector3 ls = t.localScale; ls[axis] = v; t.localScale = ls; }
				else if (p.StartsWith("m_LocalRotation"))
				{
					Quaternion q = rotations.ContainsKey(t) ? rotations[t] : t.localRotation;
					if (axis == 0) q.x = v; else if (axis == 1) q.y = v; else if (axis == 2) q.z = v; else q.w = v;
					rotations[t] = q;
				}
			}
			foreach (var r in rotations)
			{
				Quaternion q = r.Value;
				float m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
				r.Key.localRotation = m > 0 ? new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m) : Quaternion.identity;
			}
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		Dictionary<string, float> Values = new Dictionary<string, float>();
		/// <summary>
		/// This returns true for any name, unlike Unity, which returns false for a parameter that
		/// is not exposed.
		/// </summary>
		public bool SetFloat(string n, float v) { Values[n] = v; return true; }
		public bool GetFloat(string n, out float v) { return Values.TryGetValue(n, out v); }
	}
}
