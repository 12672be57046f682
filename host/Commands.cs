// Turns one typed command into the taps and presses a player makes; each yield lets one frame run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Run takes one line and yields once per frame the command needs, so a caller that advances it
/// once a frame plays the command out in real time. Press, Resolve and Touches do the work, and
/// Buttons is filled by the scene builders.
/// </summary>
public static class Commands {
	/// <summary>
	/// Lets Resolve reach private and static fields and properties as well as public instance ones.
	/// </summary>
	const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>Type.Method -> the button the game's code shows and hides for it (tied by the scene builders).</summary>
	public static readonly Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

	public static IEnumerable<bool> Run(string line) {
		line = line.Trim();
		// A blank line or a line starting with # ends the enumeration at once, so it takes no
		// frame.
		if (line == "" || line.StartsWith("#")) yield break;
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// f(i) parses word i with the invariant culture, so 0.5 reads the same in any locale; a
		// missing word or a non-number throws.
		Func<int, float> f = i => float.Parse(w[i], CultureInfo.InvariantCulture);
		switch (w[0]) {
		case "wait":
			// Sixty frames a second: wait 1.5 gives 90 frames, and the cast truncates, so wait
			// 0.01 gives none.
			for (int i = (int)(f(1) * 60); i > 0; i--) yield return true;
			break;
		case "click":
			// A tap uses 0 frames, so Touches sends Began and then Ended at the same point, two
			// frames in all.
			foreach (var step in Touches(new[] { new Vector2(f(1), f(2)) }, new[] { new Vector2(f(1), f(2)) }, 0)) yield return step;
			break;
		case "drag":
			// A drag runs 12 frames: Began at the start, ten Moved steps along the line, then
			// Ended at the end point.
			foreach (var step in Touches(new[] { new Vector2(f(1), f(2)) }, new[] { new Vector2(f(3), f(4)) }, 10)) yield return step;
			break;
		case "pinch":
			// The fingers start at x 760 and 1160, 400 apart around 960, and h is half their end
			// spread. So pinch 200 ends them at 660 and 1260, 600 apart, and a negative value
			// draws them closer. The optional second number adds t to the left finger's y and
			// takes t from the right finger's y.
			float h = 200 + f(1) / 2, t = w.Length > 2 ? f(2) / 2 : 0;
			foreach (var step in Touches(new[] { new Vector2(760, 540), new Vector2(1160, 540) }, new[] { new Vector2(960 - h, 540 + t), new Vector2(960 + h, 540 - t) }, 10)) yield return step;
			break;
		case "type":
			// The text is everything after the target word, inner spaces kept: "type
			// LevelEditorUI.editInputField My level" gives "My level".
			string text = line.Substring(line.IndexOf(w[1]) + w[1].Length).Trim();
			object target = Resolve(w[1]);
			// A Slider parses the text as a number and takes one frame.
			if (target is Slider slider) {
				slider.value = float.Parse(text, CultureInfo.InvariantCulture);
				yield return true;
				break;
			}
			// Any other target must be an InputField, or the cast throws InvalidCastException.
			InputField field = (InputField)target;
			// Focus is held for one frame and dropped on the next. Text longer than a positive
			// characterLimit is cut to it, so a limit of 5 turns "abcdefgh" into "abcde"; a limit
			// of 0 cuts nothing.
			field.isFocused = true;
			field.text = field.characterLimit > 0 && text.Length > field.characterLimit ? text.Substring(0, field.characterLimit) : text;
			yield return true;
			field.isFocused = false;
			yield return true;
			break;
		case "show":
			Console.WriteLine(w[1] + " = " + Format(Resolve(w[1])));
			yield return true;
			break;
		case "screen":
			// An active object with more than one of Text, TextMesh and InputField prints one line
			// for each.
			Console.WriteLine("scene: " + Engine.SceneName);
			foreach (GameObject go in Engine.AllObjects.Where(o => o.activeInHierarchy)) {
				if (go.GetComponent<Text>() != null) Console.WriteLine(go.name + ": " + go.GetComponent<Text>().text);
				if (go.GetComponent<TextMesh>() != null) Console.WriteLine(go.name + ": " + go.GetComponent<TextMesh>().text);
				if (go.GetComponent<InputField>() != null) Console.WriteLine(go.name + ": " + go.GetComponent<InputField>().text);
			}
			yield return true;
			break;
		default:
			// Any other first word is a Type.Method press, with the remaining words as its
			// arguments; it runs within this one frame.
			Press(w[0], w.Skip(1).ToArray());
			yield return true;
			break;
		}
	}

	/// <summary>A button's OnClick: calls Type.Method on the first active component of that type
	/// (or, for one of the game's classes that is no component, on its Instance).</summary>
	public static object Press(string target, params string[] args) {
		// The last dot splits the type from the method, so a dotted type name still works; a
		// target with no dot makes Substring throw.
		int dot = target.LastIndexOf('.');
		Type type = FindType(target.Substring(0, dot)) ?? throw new ArgumentException("no type " + target);
		// Components are looked up among active objects. A class in the assembly holding Settings
		// is reached through its static Instance property, and any other type gives null and the
		// throw below.
		object c = typeof(Component).IsAssignableFrom(type) ? Engine.FindActive(type)
			: type.Assembly == typeof(Settings).Assembly ? type.GetProperty("Instance")?.GetValue(null) : null;
		if (c == null) throw new InvalidOperationException("no active " + type.Name);
		// A button tied in Buttons must be active in the hierarchy, so a press the player could
		// not make fails; a destroyed button fails the button test and is not checked.
		if (Buttons.TryGetValue(target, out GameObject button) && button && !button.activeInHierarchy) throw new InvalidOperationException("the button " + button.name + " is hidden");
		// Picks the first public method with that name whose parameters suit the word count by
		// Takes; if none does, First throws InvalidOperationException.
		MethodInfo m = c.GetType().GetMethods().First(x => x.Name == target.Substring(dot + 1) && Takes(x.GetParameters(), args.Length));
		// A lone string parameter gets all the words joined again with single spaces: ["My",
		// "level"] becomes "My level".
		if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string)) args = new[] { string.Join(" ", args) };
		// A BaseEventData parameter becomes a PointerEventData at the X Y given; every other
		// parameter is converted from its word with the invariant culture, so "3" becomes int 3.
		object[] values = m.GetParameters().Select((p, i) => p.ParameterType == typeof(BaseEventData)
			? new PointerEventData(null) { position = new Vector2(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture)) }
			: Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		object result = m.Invoke(c, values);
		// A returned IEnumerator is started as a coroutine on the target, which must then be a
		// MonoBehaviour.
		if (result is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
		return result;
	}

	// A BaseEventData takes X Y; a single string takes the rest of the line.
	static bool Takes(ParameterInfo[] p, int count) {
		if (p.Any(x => x.ParameterType == typeof(BaseEventData))) return count == 2;
		// Otherwise the counts must match. A single string parameter also takes any count above
		// one, but zero words never match it.
		return p.Length == count || (p.Length == 1 && p[0].ParameterType == typeof(string) && count > 1);
	}

	/// <summary>The value at Type.field[.member…] of the first active component of that type, or of a static field.</summary>
	public static object Resolve(string path) {
		string[] parts = path.Split('.');
		int n = 1;
		while (n < parts.Length && FindType(string.Join(".", parts.Take(n))) == null) n++;
		Type type = FindType(string.Join(".", parts.Take(n))) ?? throw new ArgumentException("no type in " + path);
		// A component type starts from its active instance; any other type starts at null, so its
		// first member must be static.
		object value = typeof(Component).IsAssignableFrom(type) ? Engine.FindActive(type) : null;
		foreach (string name in parts.Skip(n)) {
			// Each member is looked up on the current value's runtime type, or on the starting
			// type while the value is null.
			Type t = value?.GetType() ?? type;
			// A numeric part indexes a list or array: "LevelEditorUI.mainToggles.2" gives the
			// third tab.
			if (value is IList list && int.TryParse(name, out int index)) { value = list[index]; continue; }
			FieldInfo fi = t.GetField(name, Members);
			// Fields are tried before properties; a name that is neither throws ArgumentException.
			value = fi != null ? fi.GetValue(value) : (t.GetProperty(name, Members) ?? throw new ArgumentException("no member " + name)).GetValue(value);
		}
		return value;
	}

	static string Format(object value) {
		// A live Unity object prints as its name; a destroyed one fails Unity's null test and
		// falls through to Convert.ToString.
		if (value is UnityEngine.Object o && o != null) return o.name;
		// Strings print whole. Other collections print each item through Format in turn, so nested
		// lists nest brackets.
		if (value is IEnumerable items && !(value is string)) return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
		return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	static Type FindType(string name) {
		// Searches every loaded assembly for the full type name and returns the first hit, or null
		// when none has it.
		return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
	}

	// Fingers moving from their start to their end points over the frames: Began, Moved…, Ended.
	static IEnumerable<bool> Touches(Vector2[] from, Vector2[] to, int frames) {
		// last keeps the previous frame's points, so deltaPosition is the movement since that
		// frame.
		Vector2[] last = from;
		// There are frames + 2 steps: i 0 is Began, 1 to frames are Moved, frames + 1 is Ended.
		// With 10 frames, i 5 puts each finger halfway (Lerp 0.5). With 0 frames both steps use
		// the end points, and the division is never reached.
		for (int i = 0; i <= frames + 1; i++) {
			Vector2[] now = from.Select((a, k) => i > frames || frames == 0 ? to[k] : Vector2.Lerp(a, to[k], (float)i / frames)).ToArray();
			TouchPhase phase = i == 0 ? TouchPhase.Began : i > frames ? TouchPhase.Ended : TouchPhase.Moved;
			Input.SetTouches(now.Select((p, k) => new Touch { position = p, deltaPosition = p - last[k], phase = phase }).ToArray());
			last = now;
			yield return true;
		}
		// When the caller resumes after the Ended frame, the fingers are lifted and no touch is
		// left.
		Input.SetTouches();
	}
}
