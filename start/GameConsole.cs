/*
 * Reads one text command at a time and acts on the live scene. call runs a public method of a
 * component found by type name, set writes a field, property or list slot reached by a dotted
 * path, tap sends OnClick to an enabled button, wait advances PlayerLoop by a number of seconds,
 * and show prints the active object tree. Execute splits the line, dispatches on the first word
 * and turns every exception into one "error:" line, so a bad command never stops a script. Text
 * arguments reach their target type through Convert, which uses the type of the parameter or slot
 * being filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace LudoStart
{
	// The stand-in for the touch screen, the inspector and the display: one command a line.
	//   call <Component> <Method> [args]     set <Component> <member.path> <value>
	//   tap <name>     wait <seconds>     show [name]     quit
	public static class GameConsole
	{
		/// <summary>
		/// DeclaredOnly makes Member look at one type at a time, so a member declared in a subclass
		/// is found before a base-class member of the same name.
		/// </summary>
		const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		public static void Execute(string line)
		{
			if (line == null) return;
			line = line.Trim();
			// Blank lines and lines starting with # are skipped without an echo, so a command
			// script can carry its own comments.
			if (line.Length == 0 || line.StartsWith("#")) return;
			Console.WriteLine("> " + line);
			try
			{
				List<string> words = Split(line);
				// A non-empty trimmed line always yields at least one word, and a line of only ""
				// yields an empty one, which falls to the unknown-command case.
				string cmd = words[0];
				words.RemoveAt(0);
				switch (cmd)
				{
					case "call": Call(words); break;
					case "set": Set(words); break;
					case "tap": Need(words, 1, "tap <name>"); Tap(words[0]); break;
					// The seconds are parsed with the invariant culture, so "0.5" works under any
					// system locale.
					case "wait": Need(words, 1, "wait <seconds>"); PlayerLoop.Run(float.Parse(words[0], CultureInfo.InvariantCulture)); break;
					case "show": Show(words.Count > 0 ? words[0] : null); break;
					// quit does nothing here beyond the echo above.
					case "quit": break;
					default: throw new ConsoleError("unknown command: " + cmd);
				}
			}
			catch (Exception e)
			{
				PrintError(e);
			}
		}

		// `error: <message>`.
		static void PrintError(Exception e)
		{
			// Exceptions thrown inside a method run by m.Invoke arrive wrapped, so they are
			// unwrapped until the method's own message is printed.
			while (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Console.WriteLine("error: " + e.Message);
		}

		class ConsoleError : Exception
		{
			public ConsoleError(string message) : base(message) { }
		}

		static void Need(List<string> words, int count, string usage)
		{
			if (words.Count < count) throw new ConsoleError("usage: " + usage);
		}

		// Words split on spaces; "quoted words" stay one (and "" is an empty word).
		static List<string> Split(string line)
		{
			var words = new List<string>();
			var word = new StringBuilder();
			bool inWord = false, quoted = false;
			foreach (char c in line)
			{
				// The quote mark itself is dropped; setting inWord keeps "" as an empty word.
				// Example: set A b "x y" gives set, A, b and "x y" as one word.
				if (c == '"') { quoted = !quoted; inWord = true; }
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (inWord) words.Add(word.ToString());
					word.Clear();
					inWord = false;
				}
				else { word.Append(c); inWord = true; }
			}
			if (inWord) words.Add(word.ToString());
			return words;
		}

		// ---- call / set

		static MonoBehaviour FindComponent(string typeName)
		{
			// Only the short type name is compared, and the first component found is used.
			foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
				if (b != null && b.GetType().Name == typeName)
					return b;
			throw new ConsoleError("no active " + typeName);
		}

		static void Call(List<string> words)
		{
			Need(words, 2, "call <Component> <Method> [args]");
			MonoBehaviour target = FindComponent(words[0]);
			string name = words[1];
			List<string> args = words.GetRange(2, words.Count - 2);
			bool found = false;
			// Inherited public methods count too. Methods with the right argument count are tried
			// in the order returned, and the first whose arguments all convert is run; found only
			// tells the two error messages apart.
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (m.Name != name) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Count) continue;
				found = true;
				object[] values = new object[ps.Length];
				try
				{
					for (int i = 0; i < ps.Length; i++)
						values[i] = Convert(args[i], ps[i].ParameterType);
				}
				catch (ConsoleError)
				{
					continue; // another overload may take these args
				}
				m.Invoke(target, values);
				return;
			}
			throw new ConsoleError(found
				? "can't convert the args of " + words[0] + "." + name
				: words[0] + " has no public " + name + " taking " + args.Count + " args");
		}

		static void Set(List<string> words)
		{
			Need(words, 3, "set <Component> <member.path> <value>");
			object target = FindComponent(words[0]);
			// Example: set CheatManager Team[0].cheatToggle.value true gives the steps Team, [0],
			// cheatToggle and value. Every step but the last is read, ending on the object that
			// owns the slot to write.
			List<string> steps = ParsePath(words[1]);
			for (int i = 0; i < steps.Count - 1; i++)
			{
				target = Read(target, steps[i]);
				if (target == null) throw new ConsoleError(steps[i] + " is null");
			}
			string last = steps[steps.Count - 1];
			// The words after the path are joined with single spaces, so a value with spaces needs
			// no quotes; the conversion uses the type of the slot being written.
			Write(target, last, Convert(string.Join(" ", words.GetRange(2, words.Count - 2)), SlotType(target, last)));
		}

		// "Team[0].cheatToggle.value" -> Team, [0], cheatToggle, value
		static List<string> ParsePath(string path)
		{
			var steps = new List<string>();
			foreach (string part in path.Split('.'))
			{
				// An index stays a step with its brackets, so a[1][2] becomes a, [1], [2]. A
				// missing ] is rejected here, but the index text is only parsed later, in Index.
				int b = part.IndexOf('[');
				string name = b < 0 ? part : part.Substring(0, b);
				if (name.Length > 0) steps.Add(name);
				while (b >= 0)
				{
					int e = part.IndexOf(']', b);
					if (e < 0) throw new ConsoleError("bad path: " + path);
					steps.Add(part.Substring(b, e - b + 1));
					b = part.IndexOf('[', e);
				}
			}
			if (steps.Count == 0) throw new ConsoleError("bad path: " + path);
			return steps;
		}

		static MemberInfo Member(object obj, string name)
		{
			// Within each type, a field is found before a property. Indexed properties are
			// skipped, so list access goes only through bracket steps.
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members);
				if (f != null) return f;
				PropertyInfo p = t.GetProperty(name, Members);
				if (p != null && p.GetIndexParameters().Length == 0) return p;
			}
			throw new ConsoleError(obj.GetType().Name + " has no member " + name);
		}

		static int Index(object obj, string step)
		{
			if (!(obj is IList)) throw new ConsoleError(obj.GetType().Name + " is not an array or list");
			// Text that isn't a number throws a FormatException rather than a ConsoleError, and
			// Execute reports it all the same.
			int i = int.Parse(step.Substring(1, step.Length - 2), CultureInfo.InvariantCulture);
			if (i < 0 || i >= ((IList)obj).Count) throw new ConsoleError("index " + step + " out of range (" + ((IList)obj).Count + ")");
			return i;
		}

		static object Read(object obj, string step)
		{
			if (step.StartsWith("[")) return ((IList)obj)[Index(obj, step)];
			MemberInfo m = Member(obj, step);
			return m is FieldInfo f ? f.GetValue(obj) : ((PropertyInfo)m).GetValue(obj);
		}

		static void Write(object obj, string step, object value)
		{
			if (step.StartsWith("[")) { ((IList)obj)[Index(obj, step)] = value; return; }
			MemberInfo m = Member(obj, step);
			if (m is FieldInfo f) f.SetValue(obj, value);
			else if (((PropertyInfo)m).CanWrite) ((PropertyInfo)m).SetValue(obj, value);
			else throw new ConsoleError(step + " is read-only");
		}

		static Type SlotType(object obj, string step)
		{
			if (step.StartsWith("["))
			{
				Type t = obj.GetType();
				// An array gives its element type and a generic list its first type argument;
				// anything else gets object, which keeps the raw string.
				if (t.IsArray) return t.GetElementType();
				if (t.IsGenericType) return t.GetGenericArguments()[0];
				return typeof(object);
			}
			MemberInfo m = Member(obj, step);
			return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
		}

		static object Convert(string raw, Type type)
		{
			try
			{
				if (type == typeof(string) || type == typeof(object)) return raw;
				// Enum names match regardless of case. Other types use invariant-culture
				// ChangeType, so "true" fills a bool and "1.5" a float.
				if (type.IsEnum) return Enum.Parse(type, raw, true);
				return System.Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				throw new ConsoleError("can't convert \"" + raw + "\" to " + type.Name);
			}
		}

		static string Format(float f)
		{
			// Up to three decimals, with trailing zeros dropped: 12.5 prints as 12.5 and 3 as 3.
			return f.ToString("0.###", CultureInfo.InvariantCulture);
		}

		// ---- tap / show

		// Active objects in scene order: roots as PlayerLoop has them, each depth first.
		static IEnumerable<GameObject> ActiveObjects()
		{
			// Only objects with activeSelf set are visited, and Subtree skips an inactive child
			// together with everything under it.
			foreach (GameObject root in PlayerLoop.SceneRoots)
				if (root != null && root.activeSelf)
					foreach (GameObject go in Subtree(root))
						yield return go;
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				GameObject child = t.GetChild(i).gameObject;
				if (child.activeSelf)
					foreach (GameObject g in Subtree(child))
						yield return g;
			}
		}

		static GameObject FindActive(string name)
		{
			foreach (GameObject go in ActiveObjects())
				if (go.name == name) return go;
			return null;
		}

		static void Tap(string name)
		{
			// Every match is collected first. Each one climbs only to its nearest ancestor with an
			// enabled collider; if that object has no enabled UIButton, the next match is tried. A
			// tap that finds nothing prints a line rather than an error.
			var hits = new List<GameObject>();
			foreach (GameObject go in ActiveObjects())
				if (go.name == name) hits.Add(go);
			foreach (GameObject go in hits)
			{
				// the touch lands on the object or its nearest ancestor with an enabled collider
				Transform t = go.transform;
				while (t != null && !HasEnabledCollider(t.gameObject))
					t = t.parent;
				if (t == null) continue;
				UIButton button = t.GetComponent<UIButton>();
				if (button != null && button.enabled)
				{
					// SendMessage reaches every component on that object that has an OnClick
					// method.
					t.gameObject.SendMessage("OnClick");
					return;
				}
			}
			Console.WriteLine("nothing to tap: " + name);
		}

		static bool HasEnabledCollider(GameObject go)
		{
			foreach (Collider c in go.GetComponents<Collider>())
				if (c != null && c.enabled) return true;
			return false;
		}

		static void Show(string name)
		{
			// With no name, every active root tree is printed; with a name, only the first active
			// object of that name and its subtree.
			if (name == null)
			{
				foreach (GameObject root in PlayerLoop.SceneRoots)
					if (root != null && root.activeSelf)
						Show(root, 0);
				return;
			}
			GameObject go = FindActive(name);
			if (go == null) throw new ConsoleError("no active object named " + name);
			Show(go, 0);
		}

		static void Show(GameObject go, int depth)
		{
			var sb = new StringBuilder();
			// Each depth level indents by two spaces; label texts, sprite names, playing clips and
			// disabled buttons follow the name on the same line.
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (UILabel label in go.GetComponents<UILabel>())
				sb.Append(" \"").Append(label.text).Append('"');
			foreach (UI2DSprite sprite in go.GetComponents<UI2DSprite>())
				if (sprite.sprite2D != null) sb.Append(" [").Append(sprite.sprite2D.name).Append(']');
			foreach (AudioSource source in go.GetComponents<AudioSource>())
				if (source.isPlaying && source.clip != null) sb.Append(" (playing ").Append(source.clip.name).Append(')');
			foreach (UIButton button in go.GetComponents<UIButton>())
				if (!button.enabled) sb.Append(" (disabled)");
			// Pieces also print their local x and y, so moves on the board can be checked from the
			// output.
			if (go.GetComponent<gartaren.eleven.ludo.PieceManager>() != null)
			{
				Vector3 p = go.transform.localPosition;
				sb.Append(" at (").Append(Format(p.x)).Append(", ").Append(Format(p.y)).Append(")");
			}
			Console.WriteLine(sb.ToString());
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				GameObject child = t.GetChild(i).gameObject;
				if (child.activeSelf) Show(child, depth + 1);
			}
		}
	}
}
