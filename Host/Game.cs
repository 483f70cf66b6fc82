// The host's game session: starts the game as Unity's player would, then runs typed commands on frames of simulated time.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

public class Game : IDisposable
{
	/// <summary>
	/// One frame of simulated time. Run's wait turns seconds into frames with it, so "wait 1" gives
	/// round(1 / (1/30)) = 30 frames and "wait 0.5" gives 15.
	/// </summary>
	public const float FrameTime = 1f / 30;
	/// <summary>
	/// The most recently started game. Start disposes it first, so the previous game's data server
	/// is closed before a new one opens.
	/// </summary>
	static Game current;

	public readonly DataServer Server;
	/// <summary>
	/// Set by the quit command, or by Frames once the engine has asked to quit. Program's read loop
	/// stops on it.
	/// </summary>
	public bool Quit;
	/// <summary>
	/// Holds every line printed since Start. Access is locked because the data server logs from its
	/// listener's callback thread, not the thread running commands.
	/// </summary>
	readonly StringBuilder m_out = new StringBuilder();
	readonly Action<string> m_print;

	Game(Action<string> print)
	{
		m_print = print;
		// Print is passed as the server's log, so m_print has to be assigned before this line.
		Server = new DataServer(Print);
	}

	// lang: "zh" or "en"; saveDir: where PlayerPrefs live (default save/ under the repo); print: each output line.
	public static Game Start(string lang = "zh", string saveDir = null, Action<string> print = null)
	{
		if (current != null) current.Dispose();
		// Order matters here: everything is cleared before any Application value or registration
		// is set, and the first scene loads last, once all of them are in place.
		Engine.Reset();
		ResetStatics();
		// The held stick axis is a static Vector2, which ResetStatics does not clear, so it is
		// released here.
		EasyJoystick.Hold(Vector2.zero);
		Game game = current = new Game(print);
		string root = RepoRoot();
		Application.dataPath = Path.Combine(root, "Assets");
		Application.persistentDataPath = saveDir ?? Path.Combine(root, "save");
		Application.platform = RuntimePlatform.Android;
		// Any language other than "en", including an unknown one, gives Chinese.
		Application.systemLanguage = lang == "en" ? SystemLanguage.English : SystemLanguage.ChineseSimplified;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.Log = game.Print;
		// Points the game's data posts at this game's local server.
		GlobalDefine.DATA_URL = game.Server.Url;
		ChannelSdk.Register();
		SysSerSdk.Register();
		Scenes.Register();
		Engine.LoadFirstScene();
		return game;
	}

	// The folder holding Assembly-CSharp.sln, above the current directory, the program's own or this source file's.
	public static string RepoRoot([CallerFilePath] string src = "")
	{
		// Each start folder is tried in turn, walking up through its parents, and the first folder
		// holding the solution wins. If Start is called with no argument, src is the path of the
		// source file that called this method, filled in at build time.
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(src) })
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.sln"))) return d.FullName;
		throw new DirectoryNotFoundException("no Assembly-CSharp.sln above " + Directory.GetCurrentDirectory());
	}

	// Unity starts each run in a fresh process; tests start many games in one, so the game's
	// singletons, static events and object references begin empty again.
	public static void ResetStatics()
	{
		// Open generic types are skipped because their static fields cannot be read or written
		// without type arguments. Only a static field that is neither const nor readonly is
		// cleared, and only if its type is its own declaring type, a delegate, or a
		// UnityEngine.Object. For example, a static Foo field inside class Foo is set to null, but
		// a static int or a list is left as it was.
		foreach (Type t in typeof(GlobalDefine).Assembly.GetTypes())
			if (!t.ContainsGenericParameters)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType == t || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
						f.SetValue(null, null);
	}

	public void Print(string line)
	{
		lock (m_out) m_out.AppendLine(line);
		// Called outside the lock, so a slow callback does not block the server thread.
		if (m_print != null) m_print(line);
	}

	public string Output { get { lock (m_out) return m_out.ToString(); } }

	// Runs one command and returns what it printed.
	public string Run(string command)
	{
		int from;
		// Remembers where the output stood, so Run returns only the text that came after. A data
		// post that arrives while the command runs is part of that text.
		lock (m_out) from = m_out.Length;
		// Splits at the first space into a verb and the rest. A blank or all-space command gives
		// no entries and matches the empty case.
		string[] w = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = w.Length > 1 ? w[1].Trim() : "";
		switch (w.Length == 0 ? "" : w[0])
		{
			case "": break;
			// A missing or non-numeric argument makes float.Parse throw. Any wait shorter than
			// half a frame rounds to zero frames.
			case "wait": Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime)); break;
			// One frame runs after the click so that the handlers' effects show in this command's
			// output. The same holds for press and release.
			case "click": Engine.Click(Find(arg)); Frames(1); break;
			case "press": Engine.PointerDown(Find(arg)); Frames(1); break;
			case "release": Engine.PointerUp(Find(arg)); Frames(1); break;
			case "stick":
				// Expects "x y". The stick stays held until the next stick command, and "stick 0
				// 0" lets go.
				float[] v = arg.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				EasyJoystick.Hold(new Vector2(v[0], v[1]));
				Frames(1);
				break;
			case "tap":
				Engine.SetMousePosition(new Vector2(Screen.width / 2f, Screen.height / 2f));
				Engine.SetMouse(true);
				Frames(1);
				Engine.SetMouse(false);
				// The target is chosen only after the press frame, so anything that frame shows or
				// hides is taken into account.
				GameObject hit = Hit();
				if (hit != null) Engine.Click(hit);
				Frames(1);
				break;
			// Only "off" cuts the network. Any other argument restores the LAN.
			case "net": Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
			// No frame runs while the game is away. "back" resumes it and runs one frame.
			case "away": Engine.ApplicationPause(true); break;
			case "back": Engine.ApplicationPause(false); Frames(1); break;
			case "show": Show(arg); break;
			// Sorted by key so that the listing comes out in the same order every time.
			case "prefs": foreach (var kv in Engine.Prefs.OrderBy(kv => kv.Key)) Print("pref " + kv.Key + " = " + kv.Value); break;
			case "scene": Print("scene: " + SceneManager.GetActiveScene().name + "; roots: " + string.Join(", ", Engine.Roots.Select(r => r.name))); break;
			case "quit": Quit = true; break;
			default: Print("unknown command: " + command); break;
		}
		lock (m_out) return m_out.ToString(from, m_out.Length - from);
	}

	public void Frames(int n)
	{
		// Stops early once the engine asks to quit, so the remaining frames are dropped.
		for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame(FrameTime);
		if (Engine.QuitRequested) Quit = true;
	}

	// PATH: object names from a root, e.g. Canvas/PanelMain/BtnStart.
	public static GameObject Find(string path)
	{
		// The first segment names a root and the rest is searched below it. If several roots share
		// that name, each is tried until one has the child. "Canvas" alone returns the root
		// itself.
		string[] p = path.Split(new[] { '/' }, 2);
		foreach (GameObject r in Engine.Roots)
			if (r.name == p[0])
			{
				Transform t = p.Length == 1 ? r.transform : r.transform.Find(p[1]);
				if (t != null) return t.gameObject;
			}
		return null;
	}

	void Show(string path)
	{
		GameObject g = Find(path);
		if (g == null) { Print(path + ": not found"); return; }
		Text text = g.GetComponent<Text>();
		Slider slider = g.GetComponent<Slider>();
		Image image = g.GetComponent<Image>();
		AudioSource audio = g.GetComponent<AudioSource>();
		// "(parent hidden)" marks an object that is active itself but sits under an inactive
		// ancestor. Fill is printed only when it is below 1.
		Print(path + ": active " + g.activeSelf + (g.activeSelf && !g.activeInHierarchy ? " (parent hidden)" : "") + ", position " + g.transform.position
			+ ", [" + string.Join(", ", g.GetComponents<Component>().Select(c => c.GetType().Name)) + "]"
			+ (text != null ? ", text \"" + text.text + "\"" : "")
			+ (slider != null ? ", value " + slider.value.ToString("0.000") : "")
			+ (image != null && image.fillAmount < 1 ? ", fill " + image.fillAmount.ToString("0.000") : "")
			+ (audio != null ? ", clip " + (audio.clip != null ? audio.clip.name : "none") + (audio.isPlaying ? ", playing" : ", not playing") : ""));
	}

	// What a tap at the screen's centre reaches: the topmost active, enabled click handler whose rect
	// holds that point (later siblings and higher canvas sorting orders draw on top).
	public static GameObject Hit()
	{
		GameObject top = null;
		// Starts at the lowest possible order, so the first handler that contains the point is
		// taken.
		int topOrder = int.MinValue;
		foreach (GameObject r in Engine.Roots) hit(r.transform, 0, ref top, ref topOrder);
		return top;
	}

	static void hit(Transform t, int order, ref GameObject top, ref int topOrder)
	{
		// An inactive object hides its whole subtree, so nothing below it is visited.
		if (!t.gameObject.activeSelf) return;
		Canvas canvas = t.GetComponent<Canvas>();
		// Children inherit this order unless a nested canvas sets its own.
		if (canvas != null) order = canvas.sortingOrder;
		RectTransform rt = t as RectTransform;
		// Ties go to whichever comes later in the depth-first walk, so a child beats its parent
		// and a later sibling beats an earlier one.
		if (rt != null && order >= topOrder && t.GetComponents<IPointerClickHandler>().Any(h => ((Behaviour)h).enabled))
		{
			// Scenes places each canvas with its centre at the screen's centre and one unit per
			// pixel, so the screen centre can be taken directly as a world point.
			Vector3 p = rt.InverseTransformPoint(new Vector3(Screen.width / 2f, Screen.height / 2f));
			Rect r = rt.rect;
			// Edges count as inside.
			if (p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax) { top = t.gameObject; topOrder = order; }
		}
		for (int i = 0; i < t.childCount; i++) hit(t.GetChild(i), order, ref top, ref topOrder);
	}

	public void Dispose()
	{
		Server.Dispose();
		// Clears current only if it still points to this game, so disposing an older game leaves a
		// newer one registered.
		if (current == this) current = null;
	}
}
