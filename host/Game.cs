/*
 * Host: does the engine's part. Game.Boot resets the engine, names the project's layers, builds
 * the prefabs, registers the scene builders and loads scene 0; Game.Command runs one typed
 * command as a player's input (click, type, slide, drag, key, mouse, press, release, wait, show,
 * push, quit), then one frame, and returns what it printed. Tests drive the same entry.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class Game
{
	static TextWriter o = TextWriter.Null;
	/// <summary>When set, a command's output is written here at once, before the frame that follows it.</summary>
	public static TextWriter echo;
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static void Boot()
	{
		if (PhotonNetwork.connected) PhotonNetwork.Disconnect();
		Engine.Reset();
		// Statics that outlive a reset of the engine in one process.
		LoadingScreen.loadStarted = false;
		GameOverScreen.levelUp = false;
		typeof(BrandingBar).GetField("isCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Engine.frameTime = 1f / 60f;

		string[] layers = { "Ball", "Canvas", "Wall", "MainBall", "Graund", "GUI" };
		for (int i = 0; i < layers.Length; i++) Engine.AddLayer(8 + i, layers[i]);
		int w = 1024, h = 640;
		string size = System.Environment.GetEnvironmentVariable("UNITY_SCREEN");
		if (size != null && size.Split('x').Length == 2)
		{
			int.TryParse(size.Split('x')[0], out w);
			int.TryParse(size.Split('x')[1], out h);
		}
		Screen.SetResolution(w, h, false);

		Scenes.gamePrefab = GamePrefab.Table(GamePrefab.Glow());
		Scenes.messagePrefab = GamePrefab.Message();
		Engine.RegisterScene(0, "Preload", Scenes.Preload);
		Engine.RegisterScene(1, "MainMenu", Scenes.MainMenu);
		Engine.LoadFirstScene(0);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.quitRequested; i++) Engine.Frame();
	}

	public static string Command(string line)
	{
		StringWriter sw = new StringWriter();
		o = sw;
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return string.Empty;
		int sp = line.IndexOf(' ');
		string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
		string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		bool frame = true;
		try
		{
			switch (cmd)
			{
				case "click": Click(rest); break;
				case "type": TypeText(rest); break;
				case "slide": Slide(rest); break;
				case "drag": Drag(rest); break;
				case "key": Engine.KeyDown((KeyCode)System.Enum.Parse(typeof(KeyCode), rest, true)); break;
				case "mouse":
					string[] xy = rest.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
					if (xy.Length != 2) throw new System.ArgumentException("expected X Y in screen pixels");
					Engine.mousePosition = new Vector3(Num(xy[0]), Num(xy[1]), 0);
					break;
				case "press": Engine.SetMouseButton(0, true); break;
				case "release": Engine.SetMouseButton(0, false); break;
				case "wait": Wait(Num(rest)); frame = false; break;
				case "show": Show(); break;
				case "push":
					if (!OneSignal.Deliver(rest)) o.WriteLine("error: push: nothing listens for notifications yet");
					break;
				case "quit": Application.Quit(); frame = false; break;
				default:
					o.WriteLine("error: unknown command '" + cmd + "' (click, type, slide, drag, key, mouse, press, release, wait, show, push, quit)");
					frame = false;
					break;
			}
		}
		catch (System.Exception e)
		{
			o.WriteLine("error: " + cmd + ": " + e.Message);
		}
		if (echo != null)
		{
			echo.Write(sw.ToString());
			echo.Flush();
		}
		if (frame && !Engine.quitRequested) Engine.Frame();
		o = TextWriter.Null;
		return sw.ToString();
	}

	static float Num(string s)
	{
		return float.Parse(s.Trim(), inv);
	}

	/// <summary>Splits "NAME a b" into the name and the last `count` words.</summary>
	static string[] Tail(string rest, int count)
	{
		string[] w = rest.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (w.Length <= count) throw new System.ArgumentException("expected a name and " + count + " number(s)");
		string[] r = new string[count + 1];
		r[0] = string.Join(" ", w, 0, w.Length - count);
		for (int i = 0; i < count; i++) r[i + 1] = w[w.Length - count + i];
		return r;
	}

	// ---- finding what a player can see on the canvas ----

	/// <summary>Inactive, or scaled down too far to see or hit (a closed dialog or menu).</summary>
	static bool Hidden(Transform t)
	{
		return !t.gameObject.activeSelf || Mathf.Abs(t.localScale.x) < 0.05f || Mathf.Abs(t.localScale.y) < 0.05f;
	}

	static void Visible(Transform t, List<GameObject> list)
	{
		if (Hidden(t)) return;
		list.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++) Visible(t.GetChild(i), list);
	}

	/// <summary>Visible objects called NAME, topmost last.</summary>
	static List<GameObject> Named(string name)
	{
		List<GameObject> all = new List<GameObject>(), hits = new List<GameObject>();
		if (Scenes.canvas) Visible(Scenes.canvas, all);
		foreach (GameObject go in all)
			if (string.Equals(go.name, name, System.StringComparison.OrdinalIgnoreCase)) hits.Add(go);
		return hits;
	}

	static T Find<T>(string name) where T : Component
	{
		List<GameObject> hits = Named(name);
		for (int i = hits.Count - 1; i >= 0; i--)
		{
			T c = hits[i].GetComponent<T>();
			if (c) return c;
		}
		throw new System.ArgumentException("no " + typeof(T).Name + " named '" + name + "' on screen");
	}

	// ---- input ----

	static void Click(string name)
	{
		bool seen = false;
		List<GameObject> hits = Named(name);
		for (int i = hits.Count - 1; i >= 0; i--)
		{
			Button b = hits[i].GetComponent<Button>();
			if (!b) continue;
			seen = true;
			Button cover;
			if (Build.covers.TryGetValue(b, out cover) && cover && cover.gameObject.activeInHierarchy) b = cover;
			if (!b.enabled || !b.interactable) continue;
			Vector2 at = b.transform.position;
			Pointer(b.gameObject, 0, at);
			Pointer(b.gameObject, 1, at);
			// Like the engine's event system: a handler's exception is logged and the frame goes on.
			try { b.onClick.Invoke(); }
			catch (System.Exception e) { Debug.LogException(e); }
			return;
		}
		if (seen) { o.WriteLine("error: '" + name + "' can't be pressed now"); return; }
		// Buttons drawn with the immediate-mode GUI (branding bar), in GUI coordinates.
		BrandingBar bar = Object.FindObjectOfType<BrandingBar>();
		if (bar && name.Equals("Branding More Games", System.StringComparison.OrdinalIgnoreCase))
			Engine.GuiClick(new Vector2(Screen.width - 77, Screen.height - 25));
		else if (bar && name.Equals("Branding Logo", System.StringComparison.OrdinalIgnoreCase))
			Engine.GuiClick(new Vector2(37, Screen.height - 22));
		else if (bar && name.Equals("Branding Store", System.StringComparison.OrdinalIgnoreCase))
			Engine.GuiClick(new Vector2(95, Screen.height - 25));
		else
			o.WriteLine("error: no button '" + name + "' on screen");
	}

	static void TypeText(string rest)
	{
		int sp = rest.IndexOf(' ');
		string name = sp < 0 ? rest : rest.Substring(0, sp);
		string text = sp < 0 ? string.Empty : rest.Substring(sp + 1);
		Find<InputField>(name).text = text;
	}

	static void Slide(string rest)
	{
		string[] a = Tail(rest, 1);
		Slider s = Find<Slider>(a[0]);
		Vector2 at = s.transform.position;
		// A finger presses the slider, moves it and lets go.
		Pointer(s.gameObject, 0, at);
		s.value = Num(a[1]);
		Pointer(s.gameObject, 1, at);
	}

	static void Drag(string rest)
	{
		string[] a = Tail(rest, 2);
		GameObject go = Find<RectTransform>(a[0]).gameObject;
		Vector2 at = go.transform.position, by = new Vector2(Num(a[1]), Num(a[2]));
		Pointer(go, 0, at);
		for (int i = 1; i <= 4; i++) Pointer(go, 2, at + by * (i / 4f));
		Pointer(go, 1, at + by);
	}

	/// <summary>Sends a pointer event (0 down, 1 up, 2 drag) to the first object upwards that handles it.</summary>
	static void Pointer(GameObject go, int kind, Vector2 at)
	{
		PointerEventData ped = new PointerEventData(EventSystem.current);
		ped.position = at;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			bool handled = false;
			foreach (Component c in t.GetComponents<Component>())
			{
				if (kind == 0 && c is IPointerDownHandler) { ((IPointerDownHandler)c).OnPointerDown(ped); handled = true; }
				else if (kind == 1 && c is IPointerUpHandler) { ((IPointerUpHandler)c).OnPointerUp(ped); handled = true; }
				else if (kind == 2 && c is IDragHandler) { ((IDragHandler)c).OnDrag(ped); handled = true; }
			}
			if (handled) return;
		}
	}

	static void Wait(float seconds)
	{
		float passed = 0;
		while (passed < seconds - 0.0001f && !Engine.quitRequested)
		{
			float t0 = Time.time;
			Engine.Frame();
			float dt = Time.time - t0;
			passed += (Time.timeScale == 0 || dt <= 0) ? Engine.frameTime : dt;
		}
	}

	// ---- show ----

	static string Flat(string s)
	{
		return s.Replace("\r", string.Empty).Replace("\n", " / ").Trim();
	}

	static void Show()
	{
		o.WriteLine("-- scene " + Application.loadedLevel + " " + Application.loadedLevelName + ", time " + Time.time.ToString("F1", inv) + " s"
			+ (Time.timeScale == 0 ? " (paused)" : string.Empty) + " | " + (PlayerStats.playerName.Length > 0 ? PlayerStats.playerName : "(no name)")
			+ ", level " + PlayerStats.level + ", " + PlayerStats.coins + " coins");
		if (Scenes.canvas) Print(Scenes.canvas, 0);
		if (GUI.labels.Count > 0) o.WriteLine("-- GUI labels: " + string.Join(", ", GUI.labels.ToArray()));

		MultiplayerManager mm = Object.FindObjectOfType<MultiplayerManager>();
		if (mm && mm.game)
		{
			ServerController sc = ServerController.serverController;
			CueController cue = InGameScreen.cueController;
			string turn = !sc ? "practice" : sc.isMyQueue ? "your turn" : mm.playWithAI ? "the AI's turn" : "opponent's turn";
			o.WriteLine("== Table: " + turn + (cue && !cue.allIsSleeping ? ", balls rolling" : ", balls at rest")
				+ (mm.canControlCue && mm.canRotateCue ? string.Empty : ", cue locked"));
			Camera cam = cue ? cue.currentCamera : null;
			foreach (BallController b in mm.game.GetComponentsInChildren<BallController>(true))
			{
				Vector3 p = b.transform.position;
				string where = "(" + p.x.ToString("F1", inv) + ", " + p.z.ToString("F1", inv) + ")";
				if (cam)
				{
					Vector3 s = cam.WorldToScreenPoint(p);
					where += " screen " + Mathf.RoundToInt(s.x) + " " + Mathf.RoundToInt(s.y);
				}
				o.WriteLine("  " + (b.id == 0 ? "Cue ball" : "Ball " + b.id) + ": " + (b.ballIsOut ? "potted" : where));
			}
		}
		List<string> sounds = new List<string>();
		foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>())
			if (a.isPlaying && a.clip) sounds.Add(a.clip.name + (a.loop ? " (loop)" : string.Empty));
		if (sounds.Count > 0) o.WriteLine("-- sounds: " + string.Join(", ", sounds.ToArray()));
	}

	static void Print(Transform t, int depth)
	{
		GameObject go = t.gameObject;
		if (Hidden(t)) return;
		string pad = new string(' ', 2 * depth);
		if (Build.panels.Contains(go))
		{
			o.WriteLine(pad + "== " + go.name);
			pad += "  ";
			depth++;
		}
		Button b = go.GetComponent<Button>();
		if (b && Build.covers.ContainsValue(b)) return;
		if (b)
		{
			Text label = go.GetComponentInChildren<Text>();
			string l = label && label.text.Length > 0 && label.text != go.name ? " \"" + Flat(label.text) + "\"" : string.Empty;
			o.WriteLine(pad + "[" + go.name + "]" + l + (b.enabled && b.interactable ? " enabled" : " disabled"));
			return;
		}
		Slider s = go.GetComponent<Slider>();
		InputField f = go.GetComponent<InputField>();
		Text x = go.GetComponent<Text>();
		Image img = go.GetComponent<Image>();
		if (s) o.WriteLine(pad + "<" + go.name + "> " + s.value.ToString("0.##", inv) + " (" + s.minValue.ToString(inv) + ".." + s.maxValue.ToString(inv) + ")");
		else if (f) o.WriteLine(pad + "{" + go.name + "} \"" + f.text + "\"");
		else if (x && x.enabled && x.text.Length > 0) o.WriteLine(pad + go.name + ": " + Flat(x.text));
		else if (img && Build.markers.Contains(go) && img.enabled && img.color.a > 0) o.WriteLine(pad + "(" + go.name + " shown)");
		for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth);
	}
}
