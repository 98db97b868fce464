// Stands in for the game engine (UnityEngine 5.x API): Camera, renderers, materials, textures,
// sprites, fonts, Animator, audio and Canvas. Nothing is drawn or heard; the state is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class Camera : Behaviour
{
	public bool orthographic;
	public float orthographicSize = 5f, fieldOfView = 60f;
	public float aspect => (float)Screen.width / Screen.height;

	// The first enabled camera on an active object tagged "MainCamera" or named "Main Camera",
	// else the first enabled camera.
	public static Camera main
	{
		get
		{
			Camera first = null;
			foreach (Camera c in FindObjectsOfType<Camera>())
			{
				if (!c.on) continue;
				// Unity's Camera.main looks only for the MainCamera tag and gives null when no
				// enabled camera carries it; this stub also accepts the name and falls back to the
				// first enabled camera.
				if (c.tag == "MainCamera" || c.name == "Main Camera") return c;
				if (first == null) first = c;
			}
			return first;
		}
	}

	// The camera looks along its local +z; orthographicSize is half the view's height.
	float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
	public Vector3 WorldToViewportPoint(Vector3 p)
	{
		Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
		float hh = HalfHeight(l.z);
		return new Vector3(0.5f + l.x / (2f * hh * aspect), 0.5f + l.y / (2f * hh), l.z);
	}
	public Vector3 ViewportToWorldPoint(Vector3 v)
	{
		float hh = HalfHeight(v.z);
		return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * hh * aspect, (v.y - 0.5f) * 2f * hh, v.z);
	}
	public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
	public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
}

public class Renderer : Component
{
	public bool enabled = true;
	Material mat;
	public Material material { get => mat ?? (mat = new Material((Shader)null)); set => mat = value; }
	public bool isVisible => enabled && gameObject.activeInHierarchy;
	// A unit mesh: centred on the object, as large as its scale.
	public Bounds bounds
	{
		get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); }
	}
}
public class MeshRenderer : Renderer { }

public sealed class Shader : Object
{
	/// <summary>
	/// Any name gives a new shader in this stub, while Unity returns null for a shader it cannot
	/// find.
	/// </summary>
	public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
	readonly Dictionary<string, object> props = new Dictionary<string, object>();
	public Shader shader;
	public Material(Shader shader) { this.shader = shader; name = "Material"; }
	public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
	public void SetColor(string prop, Color c) { props[prop] = c; }
	public Color GetColor(string prop) => props.TryGetValue(prop, out object v) && v is Color c ? c : Color.white;
	public void SetFloat(string prop, float f) { props[prop] = f; }
	public float GetFloat(string prop) => props.TryGetValue(prop, out object v) && v is float f ? f : 0f;
}

public enum FilterMode { Point, Bilinear, Trilinear }
public enum TextureWrapMode { Repeat, Clamp }

public class Texture : Object
{
	public int width { get; protected set; }
	public int height { get; protected set; }
	public FilterMode filterMode = FilterMode.Bilinear;
	public TextureWrapMode wrapMode;
}

public sealed class Texture2D : Texture
{
	public Texture2D(int width, int height) { this.width = width; this.height = height; }
	/// <summary>
	/// SetPixel and Apply do nothing in this stub, unlike Unity, which stores the pixel and uploads
	/// the texture on Apply.
	/// </summary>
	public void SetPixel(int x, int y, Color c) { }
	public void Apply() { }
}

public sealed class Sprite : Object
{
	public Texture2D texture { get; private set; }
	public Rect rect { get; private set; }
	public Vector2 pivot { get; private set; }
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		=> new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
}

public sealed class Font : Object
{
	public Font() { }
	public Font(string name) { this.name = name; }
}

public sealed class Animator : Behaviour
{
	readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();
	public void SetBool(string name, bool v) { flags[name] = v; }
	public bool GetBool(string name) => flags.TryGetValue(name, out bool v) && v;
}

public sealed class AudioClip : Object
{
	public float length { get; private set; }
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		=> new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
}

// Plays in real time: isPlaying while a clip is under way or looping.
public sealed class AudioSource : Behaviour
{
	public AudioClip clip;
	public bool loop, playOnAwake = true;
	public float volume = 1f;
	[NonSerialized] float started = -1f, oneShotEnd = -1f;
	public bool isPlaying
	{
		get
		{
			float now = Time.unscaledTime;
			return started >= 0f && clip != null && (loop || now < started + clip.length) || now < oneShotEnd;
		}
	}
	public void Play() { started = Time.unscaledTime; }
	public void Stop() { started = oneShotEnd = -1f; }
	public void PlayOneShot(AudioClip c) { if (c != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + c.length); }
	public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
	internal override void Woken() { if (playOnAwake && on && clip != null && started < 0f) Play(); }
	internal override void Slept() { Stop(); }
}

public sealed class AudioListener : Behaviour
{
	public static float volume = 1f;
}

[RequireComponent(typeof(RectTransform))]
public sealed class Canvas : Behaviour { }
