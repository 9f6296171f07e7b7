/*
 * Reads typed command lines, runs them against the live scene and returns what they printed.
 * Execute splits a line into words. Run then picks a built-in command (quit, frames, tap, hold,
 * drag, labels), or else treats the first two words as a component type and a method to call
 * through reflection. After every command except quit, Host runs frames until the game waits, and
 * Host's collected log is returned ahead of the command's own result. Component types are looked
 * up by name across loaded assemblies, and once found they are kept in _types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>The player's taps, typed: each command runs, then frames run until the game waits for input.</summary>
public class Commands
{
	/// <summary>
	/// Maps the name as typed to the component type it resolved to. A name that found nothing is
	/// not stored, so it is searched again on its next use.
	/// </summary>
	readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

	public bool Quit { get; private set; }

	public string Execute(string line)
	{
		var words = Split(line);
		// A blank or whitespace-only line returns an empty string and runs no frames.
		if (words.Count == 0) return "";
		string result;
		try { result = Run(words); }
		catch (Exception e) when (e is ArgumentException || e is FormatException) { result = "error: " + e.Message; }
		// Frames still run after an error line, but not after quit.
		if (!Quit) Host.RunUntilIdle();
		// Empty parts are dropped, so a silent command with an empty log returns "" rather than a
		// blank line.
		return string.Join(Environment.NewLine, new[] { Host.TakeLog(), result }.Where(s => !string.IsNullOrEmpty(s)));
	}

	string Run(List<string> words)
	{
		switch (words[0])
		{
			case "quit":
				Quit = true;
				return "";
			case "frames":
				// With no count, frames runs one frame. A count that is not a number throws
				// FormatException, which Execute reports.
				Host.RunFrames(words.Count > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1);
				return "";
			case "tap":
				// The remaining words are joined with single spaces to form the object name, so a
				// name with spaces works without quotes.
				return Press(string.Join(" ", words.Skip(1)), 0);
			case "hold":
				// The press is held for the long-press delay in frames, plus two. For example, a
				// delay of 1 and a frame time of 0.25 give 4 + 2 = 6 frames; the cast drops any
				// fraction of the quotient.
				return Press(string.Join(" ", words.Skip(1)), (int)(Constants.LongPressDelay / Host.FrameTime) + 2);
			case "drag":
				if (words.Count != 3) throw new ArgumentException("usage: drag <object> <target>");
				return Drag(words[1], words[2]);
			case "labels":
				return Labels(words.Count > 1 ? words[1] : null);
			default:
				// Any other first word needs at least a target and a method name.
				if (words.Count < 2) throw new ArgumentException("usage: <Component>[@<object>] <Method> [args...]");
				return Call(words[0], words[1], words.Skip(2).ToList());
		}
	}

	// a finger on that object's spot, held there for some frames, then lifted
	string Press(string name, int frames)
	{
		var touched = Touched(name, out var at);
		// The touch is set before the messages, so handlers that read UICamera.currentTouch see
		// this object and screen point. It is cleared afterwards.
		UICamera.currentTouch = new UICamera.MouseOrTouch { current = touched, pos = at };
		touched.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		// A tap runs 0 frames, so press and release happen in the same step. OnClick follows the
		// release.
		Host.RunFrames(frames);
		touched.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		touched.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		UICamera.currentTouch = null;
		return "";
	}

	// a finger pressing that object's spot, moving to the target's and lifted there, as NGUI reports it
	string Drag(string name, string targetName)
	{
		var dragged = Touched(name, out var from);
		var target = Touched(targetName, out var to);
		var touch = UICamera.currentTouch = new UICamera.MouseOrTouch { current = dragged, pos = from };
		dragged.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		dragged.SendMessage("OnDragStart", null, SendMessageOptions.DontRequireReceiver);
		// The touch moves to the target before OnDrag, so every later handler sees the end point.
		// The whole drag happens in one step, with no frames between its messages, and OnDrag gets
		// the full screen delta.
		touch.pos = to;
		touch.current = target;
		dragged.SendMessage("OnDrag", to - from, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnDragOver", dragged, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnDrop", dragged, SendMessageOptions.DontRequireReceiver);
		dragged.SendMessage("OnDragEnd", null, SendMessageOptions.DontRequireReceiver);
		dragged.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		UICamera.currentTouch = null;
		return "";
	}

	// what a finger on that object's spot touches: the collider there (its own or its parent's), else the object;
	// the spot is where the UI camera that sees the object shows it on the screen
	static GameObject Touched(string name, out Vector2 at)
	{
		var target = GameObject.Find(name);
		if (target == null) throw new ArgumentException("no active object " + name);
		// This also sets UICamera.currentCamera: the first enabled camera of any UICamera whose
		// culling mask has the object's layer bit set (layer 5 needs bit 1 << 5 = 32). With no
		// such camera, the spot falls back to (0, 0).
		var camera = UICamera.currentCamera = Object.FindObjectsOfType<UICamera>().Select(x => x.GetComponent<Camera>())
			.FirstOrDefault(c => c != null && c.enabled && (c.cullingMask & 1 << target.layer) != 0);
		at = camera != null ? (Vector2)camera.WorldToScreenPoint(target.transform.position) : Vector2.zero;
		// GetComponentInParent checks the object itself first and then its ancestors, so the
		// nearest collider wins.
		var collider = target.GetComponentInParent<Collider>();
		return collider != null ? collider.gameObject : target;
	}

	/// <summary>
	/// Lists each enabled label as "name: text", or only the labels under any active component of
	/// the named type. UILabel's text is read as a property when it has one, else as a public
	/// field.
	/// </summary>
	string Labels(string component)
	{
		var labelType = FindType("UILabel");
		var property = labelType.GetProperty("text");
		var field = labelType.GetField("text");
		var roots = component == null ? null : Active(FindType(component), null).Select(c => c.transform).ToList();
		var output = new StringBuilder();
		foreach (Behaviour label in Active(labelType, null))
			if (label.enabled && (roots == null || roots.Any(r => label.transform.IsChildOf(r))))
				output.AppendLine(label.name + ": " + (property != null ? property.GetValue(label) : field?.GetValue(label)));
		return output.ToString().TrimEnd();
	}

	string Call(string target, string methodName, List<string> args)
	{
		// The target is either a type name or Type@object; for example UIButton@EndTurn means the
		// UIButton on the active object named EndTurn.
		int at = target.IndexOf('@');
		var type = FindType(at < 0 ? target : target.Substring(0, at));
		// A method qualifies when the argument count lies between its required and total parameter
		// counts; for example Foo(int a, int b = 1) takes one or two arguments.
		var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
			.Where(m => m.Name == methodName && args.Count <= m.GetParameters().Length && args.Count >= m.GetParameters().Count(p => !p.IsOptional))
			.ToList();
		if (methods.Count == 0) throw new ArgumentException("no public method " + type.Name + "." + methodName + " taking " + args.Count + " arguments");
		object instance = null;
		// An instance is looked up only if some candidate needs one, so a call that matches only
		// static methods works with no such object in the scene.
		if (methods.Any(m => !m.IsStatic))
		{
			instance = Active(type, at < 0 ? null : target.Substring(at + 1)).FirstOrDefault();
			if (instance == null) throw new ArgumentException("no active " + target);
		}
		// Candidates are tried in the order reflection returns them, and the first whose arguments
		// all convert is invoked. With both Set(int) and Set(string), an argument of 5 can reach
		// either one.
		foreach (var method in methods)
		{
			var values = Convert(method.GetParameters(), args);
			if (values == null) continue;
			try
			{
				var result = method.Invoke(method.IsStatic ? null : instance, values);
				// A void method or a null result prints nothing; any other result prints as "= "
				// followed by the value's ToString.
				return method.ReturnType == typeof(void) || result == null ? "" : "= " + result;
			}
			catch (TargetInvocationException e)
			{
				// An exception thrown inside the called method is passed to Debug.LogException as
				// its inner exception, and Call then returns an empty result.
				Debug.LogException(e.InnerException);
				return "";
			}
		}
		throw new ArgumentException("arguments do not fit " + type.Name + "." + methodName);
	}

	/// <summary>
	/// Turns text arguments into typed values and fills missing trailing arguments with their
	/// defaults. It returns null when any argument fails to convert or has an unsupported type,
	/// which makes Call try the next candidate. Enum values match by name, ignoring case, and
	/// numbers parse in the invariant culture, so 1.5 works and 1,5 does not.
	/// </summary>
	static object[] Convert(ParameterInfo[] parameters, List<string> args)
	{
		var values = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			if (i >= args.Count) { values[i] = parameters[i].DefaultValue; continue; }
			var type = parameters[i].ParameterType;
			var arg = args[i];
			try
			{
				if (type == typeof(string)) values[i] = arg;
				else if (type.IsEnum) values[i] = Enum.Parse(type, arg, true);
				else if (type == typeof(bool)) values[i] = bool.Parse(arg);
				else if (type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(double))
					values[i] = System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
				else return null;
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) { return null; }
		}
		return values;
	}

	static IEnumerable<Component> Active(Type type, string objectName)
	{
		// FindObjectsOfType returns only active objects. A given objectName must equal the
		// GameObject's name exactly.
		return Object.FindObjectsOfType(type).Cast<Component>().Where(c => objectName == null || c.gameObject.name == objectName);
	}

	Type FindType(string name)
	{
		if (_types.TryGetValue(name, out var found)) return found;
		// Loading the named assembly first makes its types searchable even if nothing has loaded
		// it yet. An assembly that cannot be read is skipped.
		try { Assembly.Load("Metro2033"); } catch (System.IO.IOException) { }
		found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
			.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
		if (found == null) throw new ArgumentException("no component type " + name);
		return _types[name] = found;
	}

	static IEnumerable<Type> Types(Assembly assembly)
	{
		// When some types of an assembly fail to load, the types that did load are still searched.
		try { return assembly.GetTypes(); }
		catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
	}

	/// <summary>
	/// Splits on whitespace outside double quotes and drops the quotes themselves. For example, tap
	/// "Main Menu" x gives tap, Main Menu and x, and "" alone gives one empty word because a quote
	/// sets any.
	/// </summary>
	static List<string> Split(string line)
	{
		var words = new List<string>();
		var word = new StringBuilder();
		bool quoted = false, any = false;
		foreach (char ch in line)
		{
			if (ch == '"') { quoted = !quoted; any = true; }
			else if (char.IsWhiteSpace(ch) && !quoted)
			{
				if (any) words.Add(word.ToString());
				word.Clear();
				any = false;
			}
			else { word.Append(ch); any = true; }
		}
		if (any) words.Add(word.ToString());
		return words;
	}
}
