// Stand-in for Unity's engine API (built-in components and assets: colliders, renderers, materials, camera, legacy
// Animation, audio, TextAsset, coroutine yield types). Not Unity: plain code written from the game's callers; no
// drawing and no sound, the state is kept and read back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// ------------------------------------------------------------------ coroutine yields

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_YieldFrame;
		internal float m_ResumeAt;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }
		public bool allowSceneActivation { get; set; }
		public AsyncOperation() { allowSceneActivation = true; }
	}

	// ------------------------------------------------------------------ physics shapes

	public class Collider : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			Vector3 n;
			if (!Hit(ray, out d, out n) || d > maxDistance) return false;
			hitInfo = new RaycastHit(this, ray.GetPoint(d), n, d);
			return true;
		}

		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			// For boxes and capsules the reported normal is just the reversed ray direction,
			// unlike Unity, which gives the normal of the surface that was hit.
			normal = -ray.direction;
			return bounds.IntersectRay(ray, out distance);
		}
		internal virtual bool OverlapsSphere(Vector3 center, float radius) { return bounds.SqrDistance(center) <= radius * radius; }
		internal virtual bool Overlaps(Collider other)
		{
			if (other is SphereCollider) return other.Overlaps(this);
			return bounds.Intersects(other.bounds);
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(m_Size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(m_Center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	// A body for the physics: trigger messages need one on either collider (or a parent of it), as in Unity.
	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(2f * r, 2f * r, 2f * r)); } }

		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			distance = 0f;
			normal = -ray.direction;
			if (q > 0f && b > 0f) return false;
			float disc = b * b - q;
			if (disc < 0f) return false;
			distance = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			float r = WorldRadius + radius;
			return (WorldCenter - center).sqrMagnitude <= r * r;
		}
		internal override bool Overlaps(Collider other) { return other.OverlapsSphere(WorldCenter, WorldRadius); }
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		/// <summary>
		/// Capsules have no Hit override here, so raycasts and overlaps test this axis-aligned box,
		/// not the rounded capsule shape as in Unity.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(2f * m_Radius, 2f * m_Radius, 2f * m_Radius);
				size[Mathf.Clamp(m_Direction, 0, 2)] = Mathf.Max(m_Height, 2f * m_Radius);
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(m_Center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	// ------------------------------------------------------------------ rendering (state only)

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Any non-null name yields a shader, created and cached on first use, unlike Unity, which
		/// returns null for a shader name it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (name == null) return null;
			if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
		public int renderQueue { get; set; }
		public Shader() { renderQueue = 2000; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void Apply() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		int m_RenderQueue = -1;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			foreach (KeyValuePair<string, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value;
		}
		public Material() { }

		public Shader shader { get; set; }
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
		public Color GetColor(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white; }
		public float GetFloat(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) ? v as Texture : null; }
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Built from the transform's position and scale rather than from any mesh, unlike Unity,
		/// where renderer bounds enclose the rendered geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = false; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; m_Instanced = false; }
		}
		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	/// <summary>A camera with a plain orthographic mapping between screen and world (Screen.width/height, orthographicSize).</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in PlayerLoop.LiveObjects())
				{
					if (go.tag != "MainCamera") continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		/// <summary>
		/// The mapping is always orthographic and the viewport rect is ignored, even when
		/// orthographic is false, unlike Unity, which uses a perspective projection for perspective
		/// cameras. Example: with orthographicSize 5 and a 2:1 screen, viewport (1, 0.5) lies 10
		/// units along the camera's local x axis.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x * 2f - 1f) * orthographicSize * aspect, (position.y * 2f - 1f) * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = orthographicSize, w = h * aspect;
			return new Vector3((w == 0f ? 0f : local.x / w + 1f) * 0.5f, (h == 0f ? 0f : local.y / h + 1f) * 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
		public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	// ------------------------------------------------------------------ legacy animation (state only)

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public float length { get; set; }
		public float frameRate { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public AnimationClip() { frameRate = 30f; legacy = true; }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); m_Events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	/// <summary>A call a clip makes at a time of its own: SendMessage(functionName) to the Animation's object when played past it.</summary>
	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public class AnimationState
	{
		internal float m_Time;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get { return m_Time; } set { m_Time = value; } }
		public float normalizedTime { get { return length > 0f ? m_Time / length : 0f; } set { m_Time = value * length; } }
		internal AnimationState() { speed = 1f; weight = 1f; }
	}

	/// <summary>Legacy Animation: plays by name and reports playing for the clip's length (scaled by speed), then stops.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		/// <summary>Length of the clips made on demand for names the host gave no clip.</summary>
		public static float defaultClipLength = 1f;

		readonly List<AnimationState> m_States = new List<AnimationState>();
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] bool m_PlayAutomatically = true;
		[SerializeField] WrapMode m_WrapMode;
		bool m_AutoPlayed;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		public AnimationState this[string name] { get { return State(name, true); } }

		AnimationState State(string name, bool create)
		{
			foreach (AnimationState s in m_States) if (s.name == name) return s;
			if (!create || name == null) return null;
			AnimationClip c = m_Clip != null && m_Clip.name == name ? m_Clip : new AnimationClip { name = name, length = defaultClipLength };
			return AddState(c, name);
		}
		AnimationState AddState(AnimationClip c, string name)
		{
			AnimationState s = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : m_WrapMode };
			m_States.Add(s);
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = State(newName, false);
			if (s != null) { s.clip = clip; return; }
			AddState(clip, newName);
		}
		/// <summary>
		/// The frame range is ignored and the whole clip is registered, unlike Unity, which builds
		/// a sub-clip from firstFrame to lastFrame.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
		public AnimationClip GetClip(string name) { AnimationState s = State(name, false); return s != null ? s.clip : null; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (m_Clip == null) return false;
			return Play(m_Clip.name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = State(animation, true);
			if (s == null) return false;
			foreach (AnimationState o in m_States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.m_Time = 0f; }
			if (!s.enabled) s.m_Time = 0f;
			s.enabled = true;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		/// <summary>
		/// No blending happens in this stub: the fade length is ignored and the animation switches
		/// at once, unlike Unity's gradual cross-fade.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public void Stop() { foreach (AnimationState s in m_States) { s.enabled = false; s.m_Time = 0f; } }
		public void Stop(string name) { AnimationState s = State(name, false); if (s != null) { s.enabled = false; s.m_Time = 0f; } }
		/// <summary>
		/// Empty here, unlike Unity, where Sample applies the current animation state to the
		/// object's pose.
		/// </summary>
		public void Sample() { }
		public bool IsPlaying(string name) { AnimationState s = State(name, false); return s != null && s.enabled; }
		public bool isPlaying { get { foreach (AnimationState s in m_States) if (s.enabled) return true; return false; } }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		internal void Tick(float deltaTime)
		{
			if (!m_AutoPlayed)
			{
				m_AutoPlayed = true;
				if (m_PlayAutomatically && m_Clip != null && !isPlaying) Play();
			}
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.enabled) continue;
				float from = s.m_Time;
				s.m_Time += deltaTime * s.speed;
				if (s.clip != null)
					foreach (AnimationEvent e in s.clip.m_Events.ToArray())
						if (e.time >= Mathf.Min(from, s.m_Time) && (e.time < Mathf.Max(from, s.m_Time) || (e.time == from && from == 0f) || (s.m_Time >= s.length && e.time <= s.length && from < s.length)))
							m_GameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
				WrapMode w = s.wrapMode;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) continue;
				if ((s.speed >= 0f && s.m_Time >= s.length) || (s.speed < 0f && s.m_Time <= 0f))
				{
					s.enabled = false;
					s.m_Time = 0f;
				}
			}
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			foreach (AnimationState s in ((Animation)original).m_States)
			{
				AnimationState c = AddState(s.clip, s.name);
				c.speed = s.speed;
				c.wrapMode = s.wrapMode;
				c.layer = s.layer;
				c.weight = s.weight;
			}
		}
	}

	// ------------------------------------------------------------------ audio (state only, no sound)

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] bool m_Mute;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float time { get { return m_Playing ? Time.time - m_StartTime : 0f; } set { m_StartTime = Time.time - value; } }
		public AudioClip lastOneShot { get; private set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing) return false;
				if (!m_Loop && m_Clip != null && m_Clip.length > 0f && Time.time - m_StartTime >= m_Clip.length) m_Playing = false;
				return m_Playing;
			}
		}
		public void Play() { m_Playing = m_Clip != null; m_StartTime = Time.time; }
		/// <summary>
		/// The delay is ignored and playback starts at once, unlike Unity, which defers the start.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { m_Playing = false; }
		/// <summary>
		/// Pause acts like Stop in this stub: time reads 0 afterwards and the next Play restarts
		/// from the beginning, unlike Unity, which resumes from the paused position.
		/// </summary>
		public void Pause() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
		/// <summary>
		/// The volume scale is ignored; only the clip is kept in lastOneShot.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
	}

	public class AudioListener : Behaviour
	{
	}

	// ------------------------------------------------------------------ text asset

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
		public string text
		{
			get
			{
				string s = System.Text.Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public override string ToString() { return text; }
	}
}
