// The engine's part for the game: builds the scenes, runs the frames, turns typed lines into touches and the stage's events.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static CameraRelativeControl player;
	static GameObject goal;
	/// <summary>
	/// Names the status line reports under shown; GameObject.Find skips inactive objects, so only
	/// the active ones of these are listed.
	/// </summary>
	static readonly string[] shown = { "text_wait", "combo", "text_end", "goal", "particle_clear", "Bt_other", "Bt_select", "Bt_next", "Bt_retry" };

	public static void Main(string[] args)
	{
		Begin(args);
		for (string line; (line = Console.ReadLine()) != null;) Run(line);
	}

	public static void Begin(string[] args)
	{
		Application.platform = args.Contains("editor") ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android;
		// The hook is set before the first load so that build runs for it and for every level
		// loaded later.
		Application.onLoad = build;
		Application.LoadLevel("game");
		Run("wait 0");
	}

	public static void Run(string line)
	{
		var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Touch and wait take numbers, so only their first word is the key; other commands key on
		// two words: enemy r stays enemy r, touch 100 240 becomes touch.
		switch (w.Length == 0 ? "" : w[0] + (w.Length > 1 && w[0] != "touch" && w[0] != "wait" ? " " + w[1] : "")) {
		case "touch":
			Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
			// Five frames held, then five released; the engine frame turns only the first held
			// frame into a mouse-button-down.
			Input.touchCount = 1;
			frames(0.05f);
			Input.touchCount = 0;
			frames(0.05f);
			break;
		case "wait": frames(float.Parse(w[1])); break;
		case "enemy r":
			player.enemysR[player.countR] = add("enemy", 5);
			player.countR = player.countUp(player.countR, player.arrayMax);
			break;
		case "enemy l":
			player.enemysL[player.countL] = add("enemy", -5);
			player.countL = player.countUp(player.countL, player.arrayMax);
			break;
		case "miss":
			player.comboEnd();
			player.StartCoroutine(player.animeTenmetu());
			break;
		// Calls the trigger handler straight away with the goal's collider, as nothing in the
		// engine here raises trigger events.
		case "goal": player.OnTriggerEnter(goal.GetComponent<Collider>()); break;
		case "escape":
			Input.keys.Add(KeyCode.Escape);
			frames(0.01f);
			Input.keys.Clear();
			break;
		case "icons": gameFeat().iconAdVisible(); break;
		case "icons off": gameFeat().invisibleIconAd(); break;
		case "icons on": gameFeat().visibleIconAd(); break;
		// An unknown command or empty line runs no frame and prints no status line.
		default: return;
		}
		// One more frame lets the command take effect; combo shows text only while the combo
		// object is active, and the prefs default to 1 and 0.
		frames(0.01f);
		var stage = GameObject.FindGameObjectWithTag("stage");
		Console.WriteLine("level=" + Application.loadedLevelName + " stage=" + (stage == null ? "-" : stage.name)
			+ " combo=" + (GameObject.Find("combo") == null ? "-" : player.textM.text) + " shown=" + string.Join(",", shown.Where(n => GameObject.Find(n) != null))
			+ " selectStage=" + PlayerPrefs.GetInt("selectStage", 1) + " clearStage=" + PlayerPrefs.GetInt("clearStage", 0));
	}

	static void frames(float seconds)
	{
		// Steps of 0.01 s; the 0.001 margin stops rounding in the float sum from adding a frame,
		// so 0.05 gives five frames, 1 gives a hundred and 0 none.
		for (float t = 0; t < seconds - 0.001f; t += 0.01f) Engine.Frame(0.01f);
	}

	static GameFeatObj gameFeat() => GameObject.Find("GameFeat").GetComponent<GameFeatObj>();

	static GameObject add(string name, float x = 0, float y = 0, string tag = "Untagged")
	{
		var g = new GameObject(name) { tag = tag };
		g.transform.position = new Vector3(x, y, 1);
		return g;
	}

	static void build(string level)
	{
		if (level == "select") {
			var labels = "";
			for (int n = 1; n <= 40; n++) {
				var label = add("label");
				// The parent is set before changeText is added, because AddComponent sends Awake
				// at once and the test expects each label to read its parent's name.
				label.transform.parent = add("" + n).transform;
				var text = label.AddComponent<TextMesh>();
				label.AddComponent<changeText>();
				labels += " " + text.text;
			}
			Console.WriteLine("labels:" + labels);
			return;
		}
		for (int n = 1; n <= 40; n++) {
			var prefab = add("Stage" + n, tag: "stage");
			prefab.SetActive(false);
			Resources.assets["Stage/Stage" + n] = prefab;
		}
		add("GUICamera").AddComponent<Camera>();
		string[] buttons = { "Bt_other", "Bt_select", "Bt_next", "Bt_retry", "Bt_return" };
		for (int i = 0; i < buttons.Length; i++) {
			// Buttons at x 80, 240, 400, 560 and 720, y 60, layer 10, each a 140 by 80 box: touch
			// 400 60 hits Bt_next.
			var bt = add(buttons[i], 80 + 160 * i, 60);
			bt.layer = 10;
			bt.AddComponent<Collider>().size = new Vector3(140, 80, 1);
		}
		goal = add("goal", tag: "goal");
		goal.AddComponent<Collider>();
		add("particle_clear");
		for (int i = 0; i < 5; i++) add("coinPar" + i, tag: "coinPar").AddComponent<ParticleSystem>();
		var wait = add("text_wait");
		wait.AddComponent<Animation>().states["giji_tenmetu"] = new AnimationState();
		var combo = add("combo");
		var body = add("player");
		body.AddComponent<Animation>();
		body.AddComponent<AudioSource>();
		player = body.AddComponent<CameraRelativeControl>();
		foreach (var clip in new[] { "se_select", "se_goal", "se_gameover", "se_miss", "se_hit" })
			typeof(CameraRelativeControl).GetField(clip).SetValue(player, new AudioClip { name = clip });
		player.rightTrs = add("right", 5).transform;
		player.leftTrs = add("left", -5).transform;
		player.textM = combo.AddComponent<TextMesh>();
		player.textObj = combo;
		player.text_wait = wait;
		player.tenmetuAnime = add("blink").AddComponent<Animation>();
		player.text_end = add("text_end");
		add("GameFeat").AddComponent<GameFeatObj>();
	}
}
