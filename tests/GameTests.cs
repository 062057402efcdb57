/*
 * Drives the game through Program.Begin and Program.Run, the same line commands Main reads, and
 * checks both the game's objects and the text printed to Console. fresh empties the scene, clears
 * GameFeatObj.initFlg, seeds the selectStage and clearStage prefs and points Console at this
 * instance's writer before Begin loads the game level, so each test starts from the same state.
 * state takes the last status line in that text, so an assertion reads the status left by the last
 * command run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class: the tests run one at a time on the engine stand-in's static scene.
public class GameTests
{
	/// <summary>
	/// The opening of a Java call's argument list when its first argument is the object GetStatic
	/// gives for UnityPlayer's currentActivity, as AndroidJavaObject prints it.
	/// </summary>
	const string activity = "(com.unity3d.player.UnityPlayer.currentActivity";
	readonly StringWriter output = new();
	static CameraRelativeControl player => Program.player;
	string said => output.ToString();
	string state => said.Split('\n').Last(l => l.StartsWith("level="));

	void fresh(int stage = 1, int clear = 0, string platform = "android")
	{
		Engine.scene.Clear();
		GameFeatObj.initFlg = false;
		PlayerPrefs.SetInt("selectStage", stage);
		PlayerPrefs.SetInt("clearStage", clear);
		Console.SetOut(output);
		Program.Begin(new[] { platform });
	}

	void run(params string[] lines) { foreach (var line in lines) Program.Run(line); }

	[Fact]
	public void StageLoadsThePrefabOfTheSelectedStage()
	{
		fresh(stage: 3);
		Assert.Equal("Stage3(Clone)", GameObject.FindGameObjectWithTag("stage").name);
	}

	[Fact]
	public void FirstTouchStartsPlay()
	{
		fresh();
		Assert.Contains("ad: NendAdIcon.Hide", said);
		Assert.Equal(0.2f, player.text_wait.animation["giji_tenmetu"].speed);
		run("wait 1");
		Assert.Contains(" shown=text_wait ", state);
		run("touch 100 240");
		Assert.Contains(" shown= ", state);
	}

	[Fact]
	public void TapKillsTheNextEnemyOnItsSideCountsTheComboAndTheSlotWrapsAtArrayMax()
	{
		fresh();
		// The first touch starts play, and wait 1 outlasts the lock from that tap on nothing; then
		// two enemies fill right slots 0 and 1 and one fills left slot 0.
		run("touch 100 240", "wait 1", "enemy r", "enemy r", "enemy l");
		var enemy = player.enemysR[0];
		run("touch 700 240");
		Assert.DoesNotContain(enemy, Engine.scene);
		Assert.Equal(("atk", "idol"), (player.animation.playing, player.animation.queued));
		// A target at x 5 seen from the player at x 0, both at z 1, gives Atan2(5, 0) = pi/2, so
		// the half angle is pi/4 and y = sin(pi/4) > 0; a left target gives y < 0.
		Assert.True(player.transform.localRotation.y > 0);
		Assert.Equal(5, GameObject.Find("coinPar0").transform.position.x);
		Assert.Contains("particle: coinPar0\nsound: se_hit", said);
		Assert.Contains(" combo=- ", state);
		run("touch 700 240", "touch 100 240");
		Assert.True(player.transform.localRotation.y < 0);
		Assert.Contains(" combo=3 ", state);
		// Nine more right enemies, each killed by one tap, take the combo from 3 to 12.
		for (int i = 0; i < 9; i++) run("enemy r", "touch 700 240");
		Assert.Contains(" combo=12 ", state);
	}

	[Fact]
	public void TapOnNothingLocksAttacksForOneSecondButNotDuringTheBlink()
	{
		fresh();
		// The tap that starts play hits nothing, so this enemy survives the next tap; after wait 1
		// the lock is over.
		run("touch 100 240", "enemy r", "touch 700 240");
		Assert.NotNull(player.enemysR[0]);
		run("wait 1", "touch 700 240");
		Assert.Null(player.enemysR[0]);
		// The tap at x 100 during the blink from miss locks nothing, so the next enemy, in right
		// slot 1, dies at once.
		run("miss", "touch 100 240", "enemy r", "touch 700 240");
		Assert.Null(player.enemysR[1]);
	}

	[Fact]
	public void ThirdMissEndsTheGameButNotAMissDuringTheBlinkNorTheGoalAfter()
	{
		fresh();
		run("touch 100 240", "wait 1", "enemy r", "touch 700 240", "enemy r", "touch 700 240", "miss");
		Assert.Contains("sound: se_miss", said);
		Assert.True(player.tenmetuAnime.IsPlaying("giji_tenmetu"));
		// The first miss here comes during the blink and does not count; the one after wait 1 is
		// the second to count, and the last wait lets its blink end.
		run("miss", "wait 1", "miss", "wait 1");
		Assert.False(player.tenmetuAnime.IsPlaying("giji_tenmetu"));
		Assert.Contains(" shown= ", state);
		run("miss");
		Assert.Contains("ad: NendAdIcon.Show\nsound: se_gameover", said);
		Assert.Contains(" stage=- combo=- shown=text_end ", state);
		run("goal", "wait 1.5");
		Assert.DoesNotContain("se_goal", said);
		Assert.EndsWith(" shown=text_end,Bt_other,Bt_select,Bt_retry selectStage=1 clearStage=0", state);
	}

	[Theory]
	[InlineData(2, 0, "Bt_next selectStage=2 clearStage=2")]
	[InlineData(40, 0, "Bt_select selectStage=40 clearStage=40")]
	[InlineData(2, 5, "Bt_next selectStage=2 clearStage=5")]
	public void GoalClearsTheStageWithNoNextOnTheLastAndKeepsTheHighestClear(int stage, int clear, string end)
	{
		fresh(stage, clear);
		run("touch 100 240", "goal");
		Assert.Contains("ad: NendAdIcon.Show\nsound: se_goal", said);
		Assert.EndsWith(" shown=goal,particle_clear selectStage=" + stage + " clearStage=" + clear, state);
		run("wait 2");
		Assert.Contains(" shown=goal,particle_clear,Bt_other,Bt_select", state);
		Assert.EndsWith(end, state);
	}

	[Fact]
	public void OtherOpensTheOfferWallAndNextSavesAndPlaysTheNextStage()
	{
		fresh(stage: 2);
		run("touch 100 240", "goal", "wait 2", "touch 80 60", "touch 400 60", "wait 0.5");
		Assert.Contains("GameFeatAppController.show" + activity + ")", said);
		Assert.Contains("sound: se_select", said);
		Assert.StartsWith("level=game stage=Stage3(Clone) combo=- shown=text_wait selectStage=3", state);
	}

	[Theory]
	[InlineData("560 60", "sound: se_select\nlevel=", "level=game stage=Stage1(Clone) combo=- shown=text_wait ")]
	[InlineData("240 60", "sound: se_select\nad: NendAdIcon.Hide", "level=select ")]
	[InlineData("720 60", "ad: Aid.showDialog\nload: select", "level=select ")]
	public void RetrySelectAndReturnLoadTheirLevels(string at, string calls, string level)
	{
		fresh();
		// Three counted misses, each after the blink, end the game; after 1.5 s the buttons show,
		// and the tap lands on Bt_retry at 560, Bt_select at 240 or Bt_return at 720.
		run("touch 100 240", "miss", "wait 1", "miss", "wait 1", "miss", "wait 1.5", "touch " + at, "wait 0.5");
		Assert.Contains(calls, said);
		Assert.StartsWith(level, state);
	}

	[Theory]
	[InlineData("editor", "level=select ")]
	[InlineData("android", "level=game ")]
	public void EscapeGoesToSelectOnlyInTheEditor(string platform, string level)
	{
		fresh(platform: platform);
		run("escape");
		Assert.StartsWith(level, state);
	}

	[Fact]
	public void FirstGameFeatObjActivatesAndSurvivesAndALaterOneDestroysItself()
	{
		fresh();
		var first = GameObject.Find("GameFeat");
		Application.LoadLevel("game");
		run("icons", "icons off", "icons on");
		Assert.Single(said.Split("GameFeatUnityPlugin.activateGF" + activity + ", True, True, True)").Skip(1));
		Assert.Equal(new[] { first }, Engine.scene.FindAll(g => g.name == "GameFeat"));
		foreach (var call in new[] { "initIconAd", "loadIconAd", "invisibleIconAd", "visibleIconAd" })
			Assert.Contains("GameFeatUnityPlugin." + call + activity + ")", said);
		for (int x = 160; x <= 640; x += 160) Assert.Contains("setIconAd" + activity + ", 160, 53, " + x + ", 0)", said);
	}

	[Fact]
	public void SelectLabelsShowTheirParentsNames()
	{
		fresh();
		Application.LoadLevel("select");
		Assert.Contains("labels: " + string.Join(" ", Enumerable.Range(1, 40)), said);
	}
}
