// The start's command runner: typed lines stand for the user's keyboard, mouse and clicks.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Turns each typed line into host calls: key and mouse state, UI events, frame steps and
	/// printed object state.
	/// </summary>
	public class Runner
	{
		/// <summary>
		/// Printed by the help command and appended to Program's usage message.
		/// </summary>
		public const string Help =
@"Commands, one a line (names are object names or A/B paths, inactive objects too):
  press KEY            key down for one frame, then up (KEY: W, Alpha1, Space, F1, LeftShift...)
  hold KEY | release KEY
  mouse X Y            move the mouse (screen pixels, origin bottom left)
  mousedown B | mouseup B   press or release mouse button B (0 left, 1 right) for the next frame
  click NAME           click a Button
  type NAME TEXT       type TEXT into an InputField, then end the edit
  toggle NAME on|off   set a Toggle
  slider NAME VALUE    set a Slider
  dropdown NAME INDEX  choose a Dropdown entry
  frames N | seconds S run N frames or S seconds
  show NAME            print the object's active state and text or value
  scene                print the active scene
  quit";

		readonly TextWriter m_out;

		public Runner(TextWriter output) { m_out = output; }

		/// <summary>Loads the first scene, as a build starts with its first scene.</summary>
		public void Start(string firstScene)
		{
			Host.LoadScene(firstScene);
		}

		/// <summary>Runs each line until quit or the end of input; both quit the application.</summary>
		public void Run(TextReader input)
		{
			// The first frame shows before the user can act.
			Host.Step();
			string line;
			// A line is read only while no quit is requested, so input after a quit stays unread.
			while (!Host.QuitRequested && (line = input.ReadLine()) != null)
			{
				Execute(line);
			}
			// Running out of input quits the same way as the quit command.
			Application.Quit();
		}

		public void Execute(string line)
		{
			// Splits into at most three parts, keeping the rest of the line whole, so "type
			// UiTimeInputField 60 s" types "60 s"; lines starting with # are skipped.
			string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return;
			string arg = parts.Length > 1 ? parts[1] : null;
			string rest = parts.Length > 2 ? parts[2] : string.Empty;
			try
			{
				switch (parts[0].ToLowerInvariant())
				{
					// The step between down and up lets scripts see the key held for one frame.
					case "press": Host.KeyDown(Key(arg)); Host.Step(); Host.KeyUp(Key(arg)); break;
					case "hold": Host.KeyDown(Key(arg)); break;
					case "release": Host.KeyUp(Key(arg)); break;
					// Y is everything after X, so an extra word there fails to parse and is
					// reported.
					case "mouse": Host.MousePosition = new Vector3(Number(arg), Number(rest), 0); break;
					case "mousedown": Host.MouseDown((int)Number(arg)); break;
					case "mouseup": Host.MouseUp((int)Number(arg)); break;
					case "click": Click(Need<Button>(arg)); break;
					case "type": TypeInto(Need<InputField>(arg), rest); break;
					// Anything but "on" turns the toggle off.
					case "toggle": Ui(() => Need<Toggle>(arg).isOn = rest.Trim() == "on"); break;
					case "slider": Ui(() => Need<Slider>(arg).value = Number(rest)); break;
					case "dropdown": Ui(() => Need<Dropdown>(arg).value = (int)Number(rest)); break;
					case "frames": Host.Step((int)Number(arg)); break;
					// Rounds up to whole frames; the 1e-3 stops float error adding a frame, e.g. 1
					// second at a FrameTime of 0.02 gives 50.0000x, which would otherwise ceil to
					// 51.
					case "seconds": Host.Step((int)Math.Ceiling(Number(arg) / Host.FrameTime - 1e-3)); break;
					// Takes the whole rest of the line as the name, so names with spaces such as
					// "Main Camera" work here but not in the other commands.
					case "show": m_out.WriteLine(Show(line.Trim().Substring(parts[0].Length).Trim())); break;
					case "scene": m_out.WriteLine("scene: " + Host.ActiveScene); break;
					case "quit": Application.Quit(); break;
					case "help": m_out.WriteLine(Help); break;
					default: m_out.WriteLine("unknown command: " + line.Trim()); break;
				}
			}
			catch (ArgumentException e)
			{
				// Only ArgumentException from Key, Number and Need is reported; any other
				// exception leaves Execute.
				m_out.WriteLine(e.Message);
			}
		}

		/// <summary>A UI action happens while the pointer is over a control.</summary>
		static void Ui(Action action)
		{
			// Restored in finally, so a throwing action cannot leave the pointer marked as over
			// the UI.
			Host.PointerOverUI = true;
			try { action(); }
			finally { Host.PointerOverUI = false; }
		}

		static void Click(Button button)
		{
			// A non-interactable button ignores the click without a message.
			if (button.interactable) Ui(() => button.onClick.Invoke());
		}

		static void TypeInto(InputField field, string text)
		{
			Ui(() =>
			{
				field.text = text;
				// The text is stored first, so end-edit listeners that read field.text see the new
				// value.
				field.onEndEdit.Invoke(text);
			});
		}

		/// <summary>
		/// Case-insensitive, so "space" and "Space" both work.
		/// </summary>
		static KeyCode Key(string name) =>
			Enum.TryParse(name, true, out KeyCode k) ? k : throw new ArgumentException("unknown key: " + name);

		/// <summary>
		/// Invariant culture, so "1.5" parses the same under any system locale.
		/// </summary>
		static float Number(string s) =>
			float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : throw new ArgumentException("not a number: " + s);

		T Need<T>(string name) where T : Component
		{
			// Failures become ArgumentException, which Execute prints instead of stopping the run.
			GameObject go = FindAny(name) ?? throw new ArgumentException("no object: " + name);
			return go.GetComponent<T>() ?? throw new ArgumentException(name + " has no " + typeof(T).Name);
		}

		/// <summary>An object by name or by an A/B path matched from the end, active first, then inactive.</summary>
		public static GameObject FindAny(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			// GameObject.Find sees only active objects; the scan below also reaches inactive ones.
			GameObject active = GameObject.Find(name);
			if (active != null) return active;
			string[] path = name.Split('/');
			foreach (GameObject go in Host.AllObjects())
			{
				Transform t = go.transform;
				int i = path.Length - 1;
				// Walks up the parents from the last path segment, so
				// "SettingPanel/OrientationToggle" matches without naming the root.
				while (i >= 0 && t != null && t.gameObject.name == path[i]) { t = t.parent; i--; }
				// Among several matches, the first in AllObjects order wins.
				if (i < 0) return go;
			}
			return null;
		}

		public static string Show(string name)
		{
			GameObject go = FindAny(name);
			if (go == null) return name + ": not found";
			string value = string.Empty;
			// InputField is checked before Text, and a Button shows the first Text among its
			// children, inactive ones included.
			if (go.GetComponent<InputField>() is InputField f) value = " text=\"" + f.text + "\"";
			else if (go.GetComponent<Text>() is Text t) value = " text=\"" + t.text + "\"";
			else if (go.GetComponent<Toggle>() is Toggle g) value = " isOn=" + g.isOn;
			else if (go.GetComponent<Slider>() is Slider s) value = " value=" + s.value.ToString(CultureInfo.InvariantCulture);
			else if (go.GetComponent<Dropdown>() is Dropdown d) value = " value=" + d.value;
			else if (go.GetComponent<Button>() != null && go.GetComponentInChildren<Text>(true) is Text c) value = " text=\"" + c.text + "\"";
			// activeInHierarchy, so a child of a hidden panel reports false.
			return name + ": active=" + go.activeInHierarchy + value;
		}
	}
}
