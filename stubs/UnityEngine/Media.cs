// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
// Nothing is drawn or heard: these hold state a game can read back.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine;

public class Animator : Behaviour
{
	[NonSerialized] string state;
	public void Play(string stateName) => state = stateName;
	/// <summary>
	/// layerIndex is ignored, and the state is simply the last name passed to Play, set at once.
	/// IsName compares that exact string only, while Unity also matches the layer-qualified path
	/// such as "Base Layer.Idle".
	/// </summary>
	public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
}

public struct AnimatorStateInfo
{
	readonly string state;
	internal AnimatorStateInfo(string state) { this.state = state; }
	public bool IsName(string name) => state == name;
}

public sealed class AudioClip : Object
{
	public float length { get; private set; }

	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
		new AudioClip { name = name, length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
}

// isPlaying lasts the clip's length in scaled time (1 s for no clip or a zero length).
public class AudioSource : Behaviour
{
	public AudioClip clip;
	public float pitch = 1f;
	public bool loop;
	[NonSerialized] bool playing, looping;
	[NonSerialized] double end;

	public bool isPlaying => playing && isActiveAndEnabled && (looping || Time.cur < end);

	public void Play() { if (isActiveAndEnabled) (playing, looping, end) = (true, loop, Time.cur + Length(clip)); }

	public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
	{
		if (!isActiveAndEnabled) return;
		if (!isPlaying) (looping, end) = (false, 0);
		playing = true;
		end = Math.Max(end, Time.cur + Length(clip));
	}

	public void Stop() => playing = false;
	static float Length(AudioClip c) => c != null && c.length > 0 ? c.length : 1f;

	internal override void Deactivate() => Stop();
	internal override void EnabledChanged(bool on) { if (!on) Stop(); }
}

public class Shader : Object
{
	/// <summary>
	/// Any name gives a new shader here, so the result is never null; Unity returns null for a
	/// shader it can't find.
	/// </summary>
	public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
	public Shader shader;
	public Color color = Color.white;
	public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
	public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
}

public class Renderer : Component
{
	public bool enabled = true;
	Material mat;
	[NonSerialized] bool own;

	// Reading material gives this renderer its own copy, as in Unity.
	public Material material
	{
		get
		{
			if (!own) { mat = mat != null ? new Material(mat) : new Material(Shader.Find("Standard")); own = true; }
			return mat;
		}
		set { mat = value; own = true; }
	}

	public Material sharedMaterial => mat;
}

public class MeshRenderer : Renderer { }

public class LineRenderer : Renderer
{
	Vector3[] points = new Vector3[0];
	public int positionCount { set => Array.Resize(ref points, value); }

	public void SetPosition(int index, Vector3 position) => points[index] = position;
	public Vector3 GetPosition(int index) => points[index];
}

public enum TextureFormat { RGB24 = 3 }

// A blank placeholder: nothing is decoded into it.
public class Texture2D : Object
{
	public Texture2D(int width, int height) { }
	public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }
}

public class Sprite : Object
{
	public Rect rect { get; private set; }
	public Texture2D texture { get; private set; }

	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, texture = texture };
}

public class TextAsset : Object
{
	readonly byte[] data;
	internal TextAsset(byte[] bytes) { data = bytes; }
	public string text => Encoding.UTF8.GetString(data);
}

// Synchronous: file:// reads the file; http(s) may only reach this machine.
public class WWW
{
	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
	public string error { get; }
	public byte[] bytes { get; } = new byte[0];
	public string text => Encoding.UTF8.GetString(bytes);

	public WWW(string url)
	{
		try
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) error = "malformed URL";
			else if (uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
			else if (uri.Scheme != "http" && uri.Scheme != "https") error = "unsupported URL";
			else if (!uri.IsLoopback) error = "host not allowed in this stand-in";
			else
			{
				using HttpResponseMessage r = http.GetAsync(uri).GetAwaiter().GetResult();
				byte[] body = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (r.IsSuccessStatusCode) bytes = body;
				else error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
		}
		catch (Exception e) { error = e.Message; }
	}

	// No decoding: the texture stays blank.
	public void LoadImageIntoTexture(Texture2D texture) { }
}
