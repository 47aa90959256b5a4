/*
 * Plays the three ways a run can end: a boss win in arcade, a loss in arcade and a loss in
 * endless. It checks the story popup, the score records in PlayerPrefs and Social, and the saved
 * hero. The seeded prefs mark the tutorial as seen and hold a best score of 5000000.
 */
using UnityEngine;
using Xunit;
using static Constants;

public class EndTests : GameTest
{
	const string Story = Battle + "StoryPopup/";

	public EndTests() : base(prefs: "SeenTutorial\t1\nBest_Score\t5000000\n") { }

	[Fact]
	public void BeatingTheBossEndsTheArcadeRunWithScoreUnlockAndShare()
	{
		StartArcade();
		// Setting the stage to count − 2 makes the next stage the boss, so the following win ends
		// the run.
		DataGlobals.Instance.SetArcadeStage(DataGlobals.Instance.GetStageCount() - 2);
		DataGlobals.Instance.IncreaseExperienceFromBonus(2000);
		// The stored best is lowered to 1 so that this run's tokens become the new best, the
		// recent score and the leaderboard value.
		PlayerPrefs.SetString("Best_Score", "1");
		GuiGlobals.Instance.ShowMap(true, true);
		WinBattle();
		Assert.True(DataGlobals.Instance.IsBossDead());
		Assert.True(Active(Story + "Win"));
		Assert.Equal("Congratulations!", Label(Story + "GOLabel"));
		string score = DataGlobals.Instance.GetTokens().ToString();
		Assert.Equal(score + " Tokens", Label(Story + "CurrentScore"));
		Assert.Equal(score + " Tokens", Label(Story + "BestScore"));
		Assert.Equal(score, PlayerPrefs.GetString("Best_Score"));
		Assert.Equal(score, PlayerPrefs.GetString("Recent_Score"));
		Assert.Equal(long.Parse(score), Social.Scores["YOUR_LEADERBOARD_ID_BEST_SCORE"]);
		Assert.True(PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_FIRST_BOSS"));
		Assert.True(DataGlobals.Instance.IsUnlocked("helm3c"));
		Assert.Contains("Crown of Valor", Label(Cam + "Container_Center/Container_Reveal/RevealItem/Label"));
		string label = null, level = null;
		Assert.NotNull(HelperGlobals.Instance.LoadHero(MODE.ARCADE, ref label, ref level));
		Assert.Equal(score + " Tokens Saved", label);

		Assert.True(Click(Story + "TweetButton"));
		Assert.True(Click(Story + "OkButton"));
		// After OK the run is reset: no game is in progress, tokens are zero and the character
		// screen is back.
		Host.Wait(2.5f);
		Assert.False(DataGlobals.Instance.IsInGame());
		Assert.Equal(0UL, DataGlobals.Instance.GetTokens());
		Assert.True(Active(CharSelect + "Loading/StartButton"));
	}

	[Fact]
	public void LosingTheArcadeRunShowsGameOverAndKeepsTheBestScore()
	{
		StartArcade();
		EnterStage();
		SkipMemory();
		// The attack of 39 on the hero, followed by a hand with no combination, leads to the Lose
		// popup within twelve seconds.
		GuiGlobals.Instance.SendAttack(39, "hero", ATTACK_TYPE.NORMAL);
		DealRows(Nothing, Nothing, Nothing);
		Host.Wait(12);
		Assert.True(Active(Story + "Lose"));
		Assert.Equal("GAME OVER", Label(Story + "GOLabel"));
		// The seeded best of 5000000 is shown unchanged.
		Assert.Equal("5000000 Tokens", Label(Story + "BestScore"));
		Assert.False(Active(Story + "TweetButton"));
		Assert.False(DataGlobals.Instance.IsInGame());
	}

	[Fact]
	public void LosingInEndlessScoresStagesCleared()
	{
		StartEndless();
		// One cleared stage makes the endless score "1 Stage". It is stored as "1" and sent to the
		// endless leaderboard.
		DataGlobals.Instance.IncreaseStageCompleted();
		EnterStage();
		SkipMemory();
		GuiGlobals.Instance.SendAttack(39, "hero", ATTACK_TYPE.NORMAL);
		DealRows(Nothing, Nothing, Nothing);
		Host.Wait(12);
		Assert.Equal("1 Stage", Label(Story + "CurrentScore"));
		Assert.Equal("1", PlayerPrefs.GetString("Endless_Score"));
		Assert.Equal(1L, Social.Scores["YOUR_LEADERBOARD_ID_ENDLESS"]);
		string label = null, level = null;
		Assert.NotNull(HelperGlobals.Instance.LoadHero(MODE.ENDLESS, ref label, ref level));
		Assert.Equal("1 Stage Completed", label);
		// Unlike the arcade loss, an endless loss offers the tweet button.
		Assert.True(Active(Story + "TweetButton"));
	}
}
