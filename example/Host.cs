/*
 * Builds a fixed scene for the NumberManager scripts, steps it at a fixed frame rate and reports
 * each resulting state as one text line. The constructor first resets the static engine state
 * (scene list, screen, time, input, quit flag), so each new Host starts a fresh scene while
 * PlayerPrefs carry over. Run turns a command into Input fields or a direct call on a behaviour,
 * then runs one Frame and returns Show. Frame clears keys and acceleration after Update, so a key
 * or shake reaches a single frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the scripts in src/: builds the scene they expect, runs Start and Update
/// at 60 frames a second on a 480 by 800 screen, and turns typed commands into the user's input.
/// </summary>
public class Host
{
	public const string usage = "usage: down X Y | move X Y | up | fingers N | key R|Escape | shake | wait SECONDS | menu | mute | awake | press | release | tap N";

	public readonly NumberManager manager;
	public readonly Dummy dummy;
	readonly AudioSource audio;
	readonly Text[] minis = new Text[12];
	readonly MenuButton menuButton;
	readonly SaveLoadButton saveLoadButton;
	/// <summary>
	/// Behaviours whose Start has run; an empty set means the scene has not had its first Frame
	/// yet.
	/// </summary>
	readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

	public Host()
	{
		// Engine state is static, so it is reset here; otherwise objects of an earlier Host would
		// stay in GameObject.all and keep receiving Update.
		GameObject.all.Clear();
		Application.quitRequested = false;
		Screen.width = 480;
		Screen.height = 800;
		Time.time = 0;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Input.leftButton = false;
		Input.touchCount = 0;

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0,0,-10);

		GameObject controller = new GameObject("Controller");
		controller.tag = "GameController";
		manager = controller.AddComponent<NumberManager>();
		dummy = controller.AddComponent<Dummy>();
		audio = controller.AddComponent<AudioSource>();
		manager.bip = new AudioClip { name = "bip" };
		manager.up = new AudioClip { name = "up" };
		manager.down = new AudioClip { name = "down" };
		manager.unmutedTex = new Sprite { name = "unmutedTex" };
		manager.mutedTex = new Sprite { name = "mutedTex" };
		manager.awakeTex = new Sprite { name = "awakeTex" };
		manager.sleepTex = new Sprite { name = "sleepTex" };
		manager.numberText = new GameObject("Number").AddComponent<Text>();
		manager.deltaText = new GameObject("Delta").AddComponent<Text>();
		manager.helpText = Hidden(new GameObject("Help"));
		manager.upgradeText = Hidden(new GameObject("Upgrade"));
		manager.handleCenter = new GameObject("HandleCenter");
		manager.handleCounterweight = new GameObject("HandleCounterweight");

		Transform miniParent = new GameObject("MiniNumbers").transform;
		for (int i = 0; i < 12; i++)
		{
			// Colours step with i: i=0 gives (1, 0.4, 0), i=4 gives about (0.67, 0.7, 0.36), i=11
			// gives about (0.08, 1, 1); green cycles 0.4, 0.7, 1.0 with i%3.
			manager.trackedNumbers[i] = new SavedNumber { color = new Color(1 - i/12f, 0.4f + i%3*0.3f, i/11f) };
			GameObject mini = new GameObject("Mini"+i, miniParent);
			minis[i] = mini.AddComponent<Text>();
			mini.AddComponent<SmartMiniNumber>().manager = manager;
		}

		Transform menu = new GameObject("Menu").transform;
		GameObject menuObject = new GameObject("MenuButton", menu);
		menuButton = menuObject.AddComponent<MenuButton>();
		menuObject.AddComponent<Image>();
		// Mute and KeepAwake start hidden; the mute and awake commands act only while these are
		// active, so a menu command has to come first.
		manager.muteIcon = Hidden(new GameObject("Mute", menu)).AddComponent<Image>();
		manager.awakeIcon = Hidden(new GameObject("KeepAwake", menu)).AddComponent<Image>();

		GameObject saveLoad = new GameObject("SaveLoad");
		saveLoad.AddComponent<Image>();
		saveLoadButton = saveLoad.AddComponent<SaveLoadButton>();
	}

	static GameObject Hidden(GameObject gameObject)
	{
		gameObject.SetActive(false);
		return gameObject;
	}

	/// <summary>One frame: Start for each newly active behaviour, then Update for all active ones.</summary>
	public void Frame()
	{
		Time.deltaTime = 1/60f;
		Time.time += Time.deltaTime;
		// Behaviours are gathered once, before any Start, so objects activated during this frame
		// are first started and updated next frame, and behaviours on inactive objects get neither
		// call.
		List<MonoBehaviour> behaviours = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		// started.Add returns false for one already started, so this filter both records and
		// selects new behaviours; ToList makes every Add happen before the first Start, and all
		// Starts run before any Update.
		foreach (MonoBehaviour behaviour in behaviours.Where(started.Add).ToList())
		{
			Call(behaviour, "Start");
		}
		foreach (MonoBehaviour behaviour in behaviours)
		{
			Call(behaviour, "Update");
		}
		Input.keysDown.Clear();
		Input.acceleration = new Vector3(0,0,0);
	}

	static void Call(MonoBehaviour behaviour, string method)
	{
		behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
	}

	/// <summary>Runs one command and returns the screen line, or the usage for a command it doesn't know.</summary>
	public string Run(string command)
	{
		// An empty or all-space command leaves words empty, so words[0] throws
		// IndexOutOfRangeException and the catch returns usage.
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (started.Count == 0)
		{
			Frame();
		}
		// Cleared per command, so sounds= lists only clips played during this command's frames.
		audio.heard.Clear();
		try
		{
			switch (words[0])
			{
				case "down":
					Input.leftButton = true;
					// A press needs at least one touch but keeps a higher count already set by
					// fingers, then falls into move to set the position.
					Input.touchCount = Math.Max(Input.touchCount, 1);
					goto case "move";
				case "move":
					Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
					break;
				case "up":
					Input.leftButton = false;
					Input.touchCount = 0;
					break;
				case "fingers":
					Input.touchCount = (int)Number(words[1]);
					Input.leftButton = Input.touchCount > 0;
					break;
				case "key":
					Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
					break;
				case "shake":
					Input.acceleration = new Vector3(3,0,0);
					break;
				case "wait":
					// Runs seconds*60 frames in all, truncated, counting the Frame after the
					// switch: wait 1 gives 59 here plus that one, and wait 0 gives only that one.
					for (int frames = (int)(Number(words[1])*60); frames > 1; frames--)
					{
						Frame();
					}
					break;
				case "menu":
					menuButton.Touched();
					break;
				case "mute":
					if (manager.muteIcon.gameObject.activeInHierarchy)
					{
						manager.toggleMute();
					}
					break;
				case "awake":
					if (manager.awakeIcon.gameObject.activeInHierarchy)
					{
						manager.toggleKeepAwake();
					}
					break;
				case "press":
					saveLoadButton.Hold();
					break;
				case "release":
					saveLoadButton.CancelHold();
					manager.tapSaveLoadButton();
					break;
				case "tap":
					minis[(int)Number(words[1])].GetComponent<SmartMiniNumber>().Clicked();
					break;
				default:
					return usage;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			// Only these argument errors give usage, and then no frame runs; input set before the
			// throw stays, so down with a single number leaves the button pressed without moving
			// it.
			return usage;
		}
		Frame();
		return Show();
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>What the screen shows; a * marks a faded-out mini number.</summary>
	public string Show()
	{
		string shown = string.Join(",", new[] { ("help", manager.helpText), ("upgrade", manager.upgradeText), ("menu", manager.muteIcon.gameObject), ("handle", manager.handleCenter) }
			.Where(p => p.Item2.activeInHierarchy).Select(p => p.Item1));
		return "number=" + manager.numberText.text + " " + Hex(manager.numberText.color)
			+ " delta=" + manager.deltaText.text + " " + Alpha(manager.deltaText.color)
			+ " minis=" + string.Join(" ", minis.Select(t => t.text + (t.color.a <= 0 ? "*" : "")))
			+ " shown=" + shown
			+ " icons=" + manager.muteIcon.sprite?.name + "," + manager.awakeIcon.sprite?.name
			+ " sleep=" + (Screen.sleepTimeout == SleepTimeout.NeverSleep ? "never" : "system")
			+ " buttons=" + Alpha(menuButton.GetComponent<Image>().color) + "," + Alpha(saveLoadButton.GetComponent<Image>().color)
			+ " bg=" + Hex(Camera.main.backgroundColor)
			+ " sounds=" + string.Join(",", audio.heard);
	}

	static string Hex(Color c)
	{
		// Channels are truncated, not rounded: 0.5 gives 127, printed 7F; alpha is left out.
		return "#" + ((int)(c.r*255)).ToString("X2") + ((int)(c.g*255)).ToString("X2") + ((int)(c.b*255)).ToString("X2");
	}

	static string Alpha(Color c)
	{
		return c.a.ToString("0.00", CultureInfo.InvariantCulture);
	}
}
