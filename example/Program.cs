// The start: does the Unity player's part. Registers the scenes, loads the boot scene, runs frames and turns typed
// lines into the stand-in's input. Commands: press NAME | drag NAME | drag DX DY | release | tap NAME |
// touch FINGER press NAME | touch FINGER drag NAME | touch FINGER drag DX DY | touch FINGER release |
// key KEYCODE | button NAME | wait SECONDS | quit   ("#" starts a comment)
using System;
using System.Globalization;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		Scenes.Register();
		Host.Start("Menu");
		Host.Run(1f);
		string line;
		while (!Application.quit && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Host.Print("> " + line);
			if (!Command(line)) break;
		}
	}

	// Carries out one typed line; false on quit.
	public static bool Command(string line) {
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
		switch (w[0]) {
			case "press": Input.mousePosition = ScreenPoint(rest); Input.SetMouseButton(0, true); Host.Step(); break;
			case "drag": Input.mousePosition = Moved(Input.mousePosition, rest); Host.Step(5); break;
			case "release": Input.SetMouseButton(0, false); Host.Step(); break;
			case "tap": Command("press " + rest); Command("release"); break;
			case "touch": Touch(int.Parse(w[1]), w[2], w.Length > 3 ? line.Substring(line.IndexOf(w[2]) + w[2].Length).Trim() : ""); break;
			case "key": Pulse(() => Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), rest), true), () => Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), rest), false)); break;
			case "button": Pulse(() => Input.SetButton(rest, true), () => Input.SetButton(rest, false)); break;
			case "wait": Host.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
			case "quit": return false;
			default: Host.Print("? unknown command: " + w[0]); break;
		}
		return true;
	}

	static void Touch(int finger, string action, string target) {
		Vector3 at = Vector3.zero;
		foreach (Touch t in Input.touches) if (t.fingerId == finger) at = t.position;
		if (action == "release") Input.EndTouch(finger);
		else Input.SetTouch(finger, action == "drag" ? Moved(at, target) : ScreenPoint(target));
		Host.Step(action == "drag" ? 5 : 1);
	}

	// A drag goes to a named object or by "DX DY" pixels from where the pointer is.
	static Vector3 Moved(Vector3 from, string target) {
		string[] d = target.Split(' ');
		float dx, dy;
		if (d.Length == 2 && float.TryParse(d[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) && float.TryParse(d[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
			return from + new Vector3(dx, dy, 0);
		return ScreenPoint(target);
	}

	static void Pulse(Action down, Action up) {
		down();
		Host.Step();
		up();
		Host.Step();
	}

	// The screen point where a camera sees the named object (a name or a path such as "Shuttle0/Join").
	public static Vector3 ScreenPoint(string name) {
		GameObject go = GameObject.Find(name);
		if (go == null) { Host.Print("? no object named " + name); return Input.mousePosition; }
		Vector3 target = go.transform.position;
		Camera found = Camera.main;
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Camera))) {
			Camera cam = (Camera)o;
			Vector3 p = cam.WorldToScreenPoint(target);
			RaycastHit hit;
			if (cam.enabled && p.z > 0 && cam.pixelRect.Contains(p) && Physics.Raycast(cam.ScreenPointToRay(p), out hit) && hit.collider.transform.IsChildOf(go.transform)) { found = cam; break; }
		}
		return found != null ? found.WorldToScreenPoint(target) : Input.mousePosition;
	}
}
