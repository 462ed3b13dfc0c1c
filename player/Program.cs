// The engine's part, which Unity plays on the phone: it builds the scene, runs frames at a fixed
// step, and takes a person's taps as commands typed one a line (see the README). After each
// command it runs frames until the screen has settled, then prints a line ">".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	const float Step = 1 / 60f;

	static int Main(string[] args)
	{
		PlayerPrefs.path = Setting(args, "--prefs", "PLAYERPREFS", "playerprefs.json");
		Scene.Build(
			Setting(args, "--server", "SERVER_URL", "http://127.0.0.1:5080/"),
			Setting(args, "--consumer-key", "TWITTER_CONSUMER_KEY", string.Empty),
			Setting(args, "--consumer-secret", "TWITTER_CONSUMER_SECRET", string.Empty));
		Settle();
		Console.WriteLine(">");

		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Run(line.Trim().Split(' ', 3));
			Settle();
			Console.WriteLine(">");
		}
		return 0;
	}

	static string Setting(string[] args, string flag, string variable, string fallback)
	{
		int at = Array.IndexOf(args, flag);
		return at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable(variable) ?? fallback;
	}

	static void Run(string[] command)
	{
		switch (command[0])
		{
			case "screen":
				foreach (GameObject gameObject in Visible())
				{
					string line = Describe(gameObject);
					if (line != null)
					{
						Console.WriteLine(line);
					}
				}
				break;
			case "click" when command.Length > 1:
				int n = command.Length > 2 ? int.Parse(command[2]) : 1;
				Button button = Visible().Select(g => g.GetComponent<Button>()).Where(b => b != null && b.name == command[1]).Skip(n - 1).FirstOrDefault();
				if (button == null)
				{
					Console.WriteLine("No visible button " + command[1]);
				}
				else if (!button.enabled)
				{
					Console.WriteLine("Button " + command[1] + " takes no tap");
				}
				button?.Press();
				break;
			case "type" when command.Length > 1:
				GameObject field = Visible().FirstOrDefault(g => g.name == command[1] && (g.GetComponent<InputField>() != null || g.GetComponent<TMP_InputField>() != null));
				string text = command.Length > 2 ? command[2] : string.Empty;
				if (field == null)
				{
					Console.WriteLine("No visible input field " + command[1]);
				}
				else if (field.GetComponent<InputField>() != null)
				{
					field.GetComponent<InputField>().text = text;
				}
				else
				{
					field.GetComponent<TMP_InputField>().text = text;
				}
				break;
			case "swipe" when command.Length > 1:
				Swipe(command[1] == "left" ? -1 : 1);
				break;
			case "back":
				Singleton<StateManager>.Instance.Back();
				break;
			case "wait" when command.Length > 1:
				for (float time = 0; time < float.Parse(command[1], CultureInfo.InvariantCulture); time += Step)
				{
					Engine.Frame(Step);
				}
				break;
			case "benchmark03" when command.Length > 2:
				TMPro.Examples.Benchmark03 benchmark = new GameObject("Benchmark03").AddComponent<TMPro.Examples.Benchmark03>();
				benchmark.SpawnType = int.Parse(command[1]);
				benchmark.NumberOfNPC = int.Parse(command[2]);
				benchmark.TheFont = new Font();
				break;
			default:
				Console.WriteLine("Commands: screen, click NAME [N], type NAME TEXT, swipe left|right, back, wait SECONDS, benchmark03 SPAWNTYPE COUNT, quit");
				break;
		}
	}

	/// <summary>
	/// A finger across the middle of the question area, one touch a frame.
	/// </summary>
	static void Swipe(int direction)
	{
		List<Touch> touches = new List<Touch> { new Touch { position = new Vector2(540 - 200 * direction, 1500), phase = TouchPhase.Began } };
		for (int i = 1; i <= 10; i++)
		{
			touches.Add(new Touch { position = new Vector2(540 - 200 * direction + 40 * i * direction, 1500), phase = i < 10 ? TouchPhase.Moved : TouchPhase.Ended });
		}
		foreach (Touch touch in touches)
		{
			Input.touches.Add(touch);
			Engine.Frame(Step);
			Input.touches.Clear();
		}
	}

	/// <summary>
	/// Runs frames until no request has been outstanding for a second and a half.
	/// </summary>
	static void Settle()
	{
		for (float quiet = 0; quiet < 1.5f; quiet += Step)
		{
			if (Engine.Busy)
			{
				quiet = 0;
				Thread.Sleep(2);
			}
			Engine.Frame(Step);
		}
	}

	/// <summary>
	/// Active objects within the screen, top to bottom as the scene lists them.
	/// </summary>
	static IEnumerable<GameObject> Visible()
	{
		List<GameObject> visible = new List<GameObject>();
		foreach (GameObject root in Engine.Scene.Where(g => g.transform.parent == null).ToList())
		{
			AddVisible(root, visible);
		}
		return visible;
	}

	static void AddVisible(GameObject gameObject, List<GameObject> visible)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		Vector3 position = gameObject.transform.position;
		if (Math.Abs(position.x) <= Scene.ScreenWidth / 2 && Math.Abs(position.y) <= Scene.ScreenHeight / 2)
		{
			visible.Add(gameObject);
		}
		foreach (Transform child in gameObject.transform)
		{
			AddVisible(child.gameObject, visible);
		}
	}

	static string Describe(GameObject gameObject)
	{
		Button button = gameObject.GetComponent<Button>();
		if (button != null)
		{
			return "Button " + gameObject.name + (button.enabled ? string.Empty : " (no tap)");
		}
		InputField input = gameObject.GetComponent<InputField>();
		if (input != null)
		{
			return Line(input, input.text);
		}
		TMP_InputField tmpInput = gameObject.GetComponent<TMP_InputField>();
		if (tmpInput != null)
		{
			return Line(tmpInput, tmpInput.text);
		}
		TextMesh mesh = gameObject.GetComponent<TextMesh>();
		if (mesh != null)
		{
			return Line(mesh, mesh.text);
		}
		Graphic graphic = gameObject.GetComponent<Graphic>();
		if (graphic == null || !graphic.enabled || graphic.color.a <= 0)
		{
			return null;
		}
		if (graphic is Text || graphic is TMP_Text)
		{
			return Line(graphic, (graphic as Text)?.text ?? ((TMP_Text)graphic).text);
		}
		Color c = graphic.color;
		return string.Format("Image {0} #{1:X2}{2:X2}{3:X2}", gameObject.name, (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255), (int)Math.Round(c.b * 255));
	}

	static string Line(Component shown, string text)
	{
		return shown.GetType().Name + " " + shown.name + ": " + text.Replace('\n', ' ');
	}
}
