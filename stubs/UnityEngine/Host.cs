// Stands in for the Unity player itself: the host side that registers scenes, loads them, runs frames and collects the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		static int _taken;

		public static List<string> Log { get; } = new List<string>();
		public static bool Echo { get; set; }
		public static float FrameTime { get { return Time.Step; } }
		public static IReadOnlyList<GameObject> Objects { get { return Engine.Objects.ToList(); } }

		public static void RegisterScene(int index, string name, Action build) { Engine.Scenes[index] = new KeyValuePair<string, Action>(name, build); }
		public static void LoadScene(int index) { Engine.LoadScene(index); }
		public static void LoadScene(string name) { Engine.LoadScene(name); }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Engine.Frame();
		}

		public static int RunUntilIdle(int maxFrames = 1200)
		{
			int n = 0;
			do { Engine.Frame(); n++; } while (n < maxFrames && Engine.Busy);
			return n;
		}

		public static string TakeLog()
		{
			var text = string.Join(Environment.NewLine, Log.Skip(_taken));
			_taken = Log.Count;
			return text;
		}

		public static void Reset()
		{
			foreach (var g in Engine.Objects)
			{
				foreach (var c in g._components) c._destroyed = true;
				g._destroyed = true;
			}
			Engine.Objects.Clear();
			Engine.Coroutines.Clear();
			Engine.PendingDestroy.Clear();
			Engine.Built.Clear();
			Engine.PendingLevel = null;
			Engine.FixedTime = 0f;
			Engine.Building = Engine.InFrame = Engine.InEndOfFrame = false;
			foreach (var w in WWW.Open.ToList()) w.Dispose();
			Time.Reset();
			Random.seed = Random.Seed;
			PlayerPrefs.Forget();
			Resources.Forget();
			Application.loadedLevel = -1;
			Application.loadedLevelName = null;
			Log.Clear();
			_taken = 0;
		}

		internal static void Write(string line)
		{
			Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}
	}
}
