// Stands in for Unity's runtime services: Time, Debug, Application, PlayerPrefs, Resources and assets, SystemInfo and Screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		/// <summary>
		/// Each frame moves every clock by a fixed 1/30 s, realtimeSinceStartup included, unlike
		/// Unity, which measures the time that really passed.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			realtimeSinceStartup += Step;
			deltaTime = Step * timeScale;
			time += deltaTime;
		}
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
	}

	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { Host.Write(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Host.Write("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Host.Write("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Host.Write("Exception: " + exception); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
		MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		/// <summary>
		/// Always Android in this stub, unlike Unity, which reports the platform the player runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; }

		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("METRO_DATA_PATH");
				path = Path.GetFullPath(string.IsNullOrEmpty(path) ? Path.Combine(Environment.CurrentDirectory, "PersistentData") : path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				var culture = CultureInfo.CurrentUICulture;
				while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
				// A culture name that matches no member gives English here, where Unity returns
				// SystemLanguage.Unknown.
				return Enum.TryParse(culture.EnglishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.English;
			}
		}

		public static void LoadLevel(int index) { Engine.PendingLevel = index; }
		public static void LoadLevel(string name) { Engine.PendingLevel = name; }
		/// <summary>
		/// Only prints the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Write("[OpenURL " + url + "]"); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;
		static string _file;

		static Dictionary<string, string> Values
		{
			get
			{
				var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (_values == null || file != _file)
				{
					_file = file;
					_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return _values;
			}
		}

		static string Get(string key, char kind) { return Values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(1) : null; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = "s" + value; }
		public static void Save()
		{
			var values = Values;
			File.WriteAllText(_file, JsonSerializer.Serialize(values));
		}
		internal static void Forget() { _values = null; }
	}

	public class TextAsset : Object
	{
		public TextAsset(byte[] bytes) { this.bytes = bytes; }
		public byte[] bytes { get; }
		public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
		public void SetPixels(Color[] colors) { _pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Empty in this stub, unlike Unity, where Apply uploads the pixels to the graphics card.
		/// </summary>
		public void Apply() { }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
		// the shipped clips are blank placeholders with no samples to measure: each plays as a three-minute track
		const float PlaceholderClipLength = 180f;
		// the shipped animation clips are blank placeholders with no curves: each lasts a second
		const float PlaceholderAnimationLength = 1f;

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			// Assets are files in a Resources folder beside the executable, matched by name
			// without extension, where Unity loads them from the built game's data.
			var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			var name = Path.GetFileName(path);
			if (!Directory.Exists(folder)) return null;
			foreach (var file in Directory.GetFiles(folder).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f))
			{
				if (!Loaded.TryGetValue(file, out var asset)) asset = Loaded[file] = Create(file, name);
				if (asset != null && type.IsInstanceOfType(asset)) return asset;
			}
			return null;
		}

		static Object Create(string file, string name)
		{
			Object asset;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".csv": case ".txt": case ".xml": case ".bytes": case ".json":
					asset = new TextAsset(File.ReadAllBytes(file)); break;
				case ".prefab": asset = new GameObject(name, true); break;
				case ".mat": asset = new Material(); break;
				case ".png": case ".jpg":
					var png = File.ReadAllBytes(file);
					// Width and height are read from the big-endian IHDR fields at bytes 16 and 20
					// of a PNG header.
					asset = png.Length >= 24 ? new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) : new Texture2D(0, 0); break;
				case ".wav": case ".ogg": case ".mp3": asset = new AudioClip { length = PlaceholderClipLength }; break;
				case ".anim": asset = new AnimationClip { length = PlaceholderAnimationLength }; break;
				default: return null;
			}
			asset.name = name;
			return asset;
		}
		static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

		/// <summary>
		/// Frees nothing and returns an operation already done, unlike Unity, which unloads
		/// unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		internal static void Forget() { Loaded.Clear(); }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				var id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
			}
		}
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 unless set, where Unity reports the real screen size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
