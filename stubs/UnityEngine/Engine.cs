// Stands in for the Unity player loop: object registry, life cycle messages, frames, destruction, Instantiate and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	internal static class Engine
	{
		internal const int PollFrames = 300;
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly Dictionary<int, KeyValuePair<string, Action>> Scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		internal static readonly List<KeyValuePair<Object, float>> PendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<MonoBehaviour> Built = new List<MonoBehaviour>();
		internal static bool Building, InFrame, InEndOfFrame;
		internal static object PendingLevel;
		internal const float FixedStep = 0.02f;
		internal static float FixedTime;
		static readonly Dictionary<(Type, string), (MethodInfo, ParameterInfo[])> MethodCache = new Dictionary<(Type, string), (MethodInfo, ParameterInfo[])>();
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		#region Life cycle

		internal static void Added(MonoBehaviour mb)
		{
			if (Building) Built.Add(mb);
			else if (mb.gameObject.activeInHierarchy) Activate(mb);
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb._awoken) { mb._awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb._onEnabled && !mb._destroyed && mb.gameObject.activeInHierarchy)
			{
				mb._onEnabled = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (stopCoroutines) StopCoroutines(c => c._owner == mb);
			if (mb._onEnabled) { mb._onEnabled = false; Call(mb, "OnDisable"); }
		}

		internal static void ChangeActive(GameObject root, Action change)
		{
			var before = new HashSet<GameObject>(root.Subtree(false));
			change();
			if (Building) return;
			foreach (var g in root.Subtree(true).ToList())
			{
				bool now = g.activeInHierarchy;
				if (now == before.Contains(g)) continue;
				foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
					if (now) Activate(mb); else Deactivate(mb, true);
			}
		}

		static (MethodInfo method, ParameterInfo[] parameters) Method(Type type, string name)
		{
			if (MethodCache.TryGetValue((type, name), out var cached)) return cached;
			MethodInfo found = null;
			for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return MethodCache[(type, name)] = (found, found?.GetParameters());
		}

		internal static object Call(MonoBehaviour mb, string name) { return Invoke(mb, name, null, false); }

		internal static object Invoke(MonoBehaviour mb, string name, object value, bool required)
		{
			var (m, ps) = Method(mb.GetType(), name);
			if (m == null)
			{
				if (required) Debug.LogError("Method '" + name + "' not found on " + mb.GetType().Name);
				return null;
			}
			var args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void SendMessage(GameObject g, string name, object value, SendMessageOptions options)
		{
			if (!g.activeInHierarchy) return;
			bool received = false;
			foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
			{
				if (mb._destroyed || Method(mb.GetType(), name).method == null) continue;
				received = true;
				if (Invoke(mb, name, value, false) is IEnumerator routine) StartCoroutine(mb, routine, name);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		#endregion
		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner._destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, method);
			Coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (var c in Coroutines.Where(which).ToList()) c.Stop();
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (var c in Coroutines.ToArray())
				if (c.Ready(endOfFrame)) c.Step();
		}

		#endregion
		#region Frames

		static void ForEachLive(Action<MonoBehaviour> action)
		{
			var all = Objects.Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
			foreach (var mb in all)
				if (!mb._destroyed && mb._awoken && mb.isActiveAndEnabled) action(mb);
		}

		internal static void Frame()
		{
			Time.Advance();
			InFrame = true;
			// Game time moves a fixed step per frame, so while a download is open each frame also
			// sleeps that step to give the request real time, which Unity's loop does not do.
			if (WWW.Open.Any(w => !w.isDone)) Thread.Sleep((int)(Time.Step * 1000));
			ForEachLive(mb =>
			{
				if (mb._started) return;
				mb._started = true;
				if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
			});
			while (FixedTime + FixedStep <= Time.time)
			{
				FixedTime += FixedStep;
				ForEachLive(mb => { if (mb._started) Call(mb, "FixedUpdate"); });
			}
			ForEachLive(mb => { if (mb._started) Call(mb, "Update"); });
			StepCoroutines(false);
			ForEachLive(mb => { if (mb._started) Call(mb, "LateUpdate"); });
			InEndOfFrame = true;
			StepCoroutines(true);
			foreach (var d in PendingDestroy.Where(d => d.Value <= Time.time).ToList())
			{
				PendingDestroy.Remove(d);
				DestroyNow(d.Key);
			}
			WWW.Open.RemoveAll(w => w.isDone);
			if (PendingLevel != null)
			{
				var level = PendingLevel;
				PendingLevel = null;
				LoadScene(level);
			}
			InFrame = InEndOfFrame = false;
		}

		internal static bool Busy
		{
			get
			{
				return PendingLevel != null || PendingDestroy.Count > 0 || Coroutines.Any(c => c.Busy)
					|| Objects.Any(g => g.activeInHierarchy && g._components.OfType<MonoBehaviour>().Any(mb => !mb._started && mb.enabled));
			}
		}

		#endregion
		#region Destroy and Instantiate

		internal static IEnumerable<Object> Components(Type type, bool includeInactive)
		{
			var objects = Objects.Where(g => includeInactive || g.activeInHierarchy);
			return type == typeof(GameObject) ? objects.Cast<Object>() : objects.SelectMany(g => g._components.Where(type.IsInstanceOfType));
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj) PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject g)
			{
				var all = g.Subtree(true).ToList();
				var behaviours = all.SelectMany(x => x._components.OfType<MonoBehaviour>()).ToList();
				foreach (var mb in behaviours) Deactivate(mb, true);
				foreach (var mb in behaviours) if (mb._awoken) Call(mb, "OnDestroy");
				g.transform.Detach();
				foreach (var x in all)
				{
					foreach (var c in x._components) c._destroyed = true;
					x._destroyed = true;
					Objects.Remove(x);
				}
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Deactivate(mb, true);
					if (mb._awoken) Call(mb, "OnDestroy");
				}
				c.gameObject._components.Remove(c);
				c._destroyed = true;
			}
			else obj._destroyed = true;
		}

		internal static Object Clone(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CopyObject();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var copy = Copy(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
			foreach (var mb in copy.GetComponentsInChildren<MonoBehaviour>(true))
				if (Building) Built.Add(mb); else if (mb.gameObject.activeInHierarchy) Activate(mb);
			return map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy._activeSelf = source._activeSelf;
			var t = copy.transform;
			if (parent != null) t.Attach(parent);
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = t;
			foreach (var c in source._components.Where(c => !(c is Transform)))
			{
				var clone = (Component)c.CopyObject();
				clone._gameObject = copy;
				if (clone is MonoBehaviour mb) mb._awoken = mb._started = mb._onEnabled = false;
				copy._components.Add(clone);
				map[c] = clone;
			}
			foreach (var child in source.transform._children.ToList()) Copy(child.gameObject, t, map);
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(Members))
				{
					var value = f.GetValue(c);
					if (value is Delegate) f.SetValue(c, null); // events and callbacks are not serialized, so a copy has none
					else if (value is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
					else if (value is Object[] array && array.Any(e => (object)e != null && map.ContainsKey(e)))
					{
						var copy = (Object[])array.Clone();
						for (int i = 0; i < copy.Length; i++)
							if ((object)copy[i] != null && map.TryGetValue(copy[i], out var m)) copy[i] = m;
						f.SetValue(c, copy);
					}
					else if (value is IList list && !(value is Array) && list.Cast<object>().Any(e => e is Object x && map.ContainsKey(x)))
					{
						var copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (var e in list) copy.Add(e is Object x && map.TryGetValue(x, out var m) ? m : e);
						f.SetValue(c, copy);
					}
				}
		}

		#endregion
		#region Scenes

		internal static void LoadScene(object level)
		{
			// Scenes come from the Scenes table, each index mapped to a name and an action that
			// builds it, not from built scene files; a name not in it becomes -1 and logs Unity's
			// build-settings error.
			int index = level is int i ? i : Scenes.Where(s => s.Value.Key == (string)level).Select(s => s.Key).DefaultIfEmpty(-1).First();
			if (!Scenes.TryGetValue(index, out var scene))
			{
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (var g in Objects.Where(g => g.transform.parent == null && !g._keep).ToList()) DestroyNow(g);
			Application.loadedLevel = index;
			Application.loadedLevelName = scene.Key;
			Building = true;
			Built.Clear();
			try
			{
				scene.Value();
				for (int k = 0; k < Built.Count; k++) Wire(Built[k]);
			}
			catch (Exception e) { Debug.LogException(e); }
			finally { Building = false; }
			Host.Write("[scene " + index + " " + scene.Key + " loaded]");
			foreach (var g in Objects.ToList())
				foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
					if (!mb._awoken && g.activeInHierarchy) Activate(mb);
		}

		/// <summary>
		/// Fills each public or SerializeField GameObject or Component field still empty after a
		/// scene builds: a GameObject or Transform field gets a new child named after the field,
		/// any other type the first such component in the registry, inactive ones included, or else
		/// a new one on such a child; Unity leaves these fields as the scene stored them.
		/// </summary>
		static void Wire(MonoBehaviour c)
		{
			if (c._destroyed) return;
			for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(Members))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsDefined(typeof(HideInInspector), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					var type = f.FieldType;
					if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) continue;
					if ((Object)f.GetValue(c)) continue;
					object value;
					if (type == typeof(GameObject)) value = Child(c, f.Name).gameObject;
					else if (type == typeof(Transform)) value = Child(c, f.Name);
					else value = Components(type, true).FirstOrDefault() ?? (type.IsAbstract ? null : Child(c, f.Name).gameObject.AddComponent(type));
					f.SetValue(c, value);
				}
		}

		static Transform Child(Component owner, string field)
		{
			// A leading underscore is trimmed, so a field named _panel gives a child named panel.
			var g = new GameObject(field.TrimStart('_'));
			g.transform.SetParent(owner.transform, false);
			return g.transform;
		}

		#endregion
	}
}
