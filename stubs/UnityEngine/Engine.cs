// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public enum LogType { Error, Log, Exception }

public static class Debug
{
	public static void Log(object message) => Write(LogType.Log, message, "");
	public static void LogError(object message) => Write(LogType.Error, message, Environment.StackTrace);
	public static void LogException(Exception exception) =>
		Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

	static void Write(LogType type, object message, string stackTrace)
	{
		string text = message == null ? "Null" : message.ToString();
		(type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
		Application.Raise(text, stackTrace, type);
	}
}

public enum SystemLanguage { English }

public static class Application
{
	public delegate void LogCallback(string condition, string stackTrace, LogType type);
	public static event LogCallback logMessageReceived;
	internal static void Raise(string c, string s, LogType t) => logMessageReceived?.Invoke(c, s, t);

	// Unity reads it from the device.
	public static SystemLanguage systemLanguage => SystemLanguage.English;
	/// <summary>
	/// This only logs the address. Unity opens it with the device's browser.
	/// </summary>
	public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
}

public static class Handheld
{
	/// <summary>
	/// This only logs. Unity makes the device vibrate.
	/// </summary>
	public static void Vibrate() => Debug.Log("Handheld.Vibrate");
}

public static class Gizmos
{
	public static Color color { get; set; } = Color.white;
	/// <summary>
	/// The draw calls do nothing here. In Unity they draw in the Scene view.
	/// </summary>
	public static void DrawLine(Vector3 from, Vector3 to) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
	public static void DrawWireCube(Vector3 center, Vector3 size) { }
}

public static class PlayerPrefs
{
	/// <summary>
	/// Values live in memory only and are gone when the process ends. Unity saves them to
	/// persistent storage.
	/// </summary>
	static readonly Dictionary<string, object> prefs = new();
	static T Get<T>(string key, T d) => prefs.TryGetValue(key, out object v) && v is T t ? t : d;
	public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
	public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
	public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
	public static void SetInt(string key, int value) => prefs[key] = value;
	public static void SetFloat(string key, float value) => prefs[key] = value;
	public static void SetString(string key, string value) => prefs[key] = value ?? "";
	public static void DeleteAll() => prefs.Clear();
}

public static class Random
{
	static System.Random rng = new();
	public static void InitState(int seed) => rng = new System.Random(seed);
	public static float value => (float)(rng.Next(0x1000001) / (double)0x1000000);
	public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
	public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
}

// Files under <output>/Resources: .json/.txt/.bytes load as TextAsset, anything else as a blank
// prefab placeholder GameObject named after the resource.
public static class Resources
{
	internal static readonly Dictionary<string, Object> cache = new();
	static GameObject holder;

	public static Object Load(string path)
	{
		if (cache.TryGetValue(path, out Object o) && o) return o;
		string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		string dir = Path.GetDirectoryName(full), baseName = Path.GetFileName(full);
		string file = Directory.Exists(dir)
			? Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == baseName)
				.OrderBy(f => IsText(f) ? 0 : 1).FirstOrDefault()
			: null;
		if (file == null) return null;
		if (IsText(file))
			o = new TextAsset(File.ReadAllBytes(file)) { name = baseName };
		else
		{
			if (!holder) { holder = new GameObject("Resources"); holder.SetActive(false); }
			o = new GameObject(baseName);
			((GameObject)o).transform.SetParent(holder.transform, false);
		}
		return cache[path] = o;
	}

	static bool IsText(string f)
	{
		string e = Path.GetExtension(f).ToLowerInvariant();
		return e == ".json" || e == ".txt" || e == ".bytes";
	}
}

public enum KeyCode { Space = 32 }

public static class Input
{
	internal static HashSet<KeyCode> pendingUp = new(), up = new();
	public static bool GetKeyUp(KeyCode key) => up.Contains(key);

	internal static void NextFrame()
	{
		up = pendingUp;
		pendingUp = new HashSet<KeyCode>();
	}

	internal static void Reset()
	{
		up.Clear();
		pendingUp.Clear();
	}
}
