/*
 * Covers the settings menu and the screens it reaches: the sound toggle and its saved state, help
 * pages, credits, the leaderboard and achievement buttons when signed out, the hall of fame, the
 * main menu reset and the high score screen. The base class is built without starting, so each
 * test can set its environment before calling Start itself.
 */
using System;
using UnityEngine;
using Xunit;
using static Constants;

public class SettingsTests : GameTest
{
	const string Settings = Cam + "Container_Top/Panel_Menu/ContainerSettings/";

	/// <summary>
	/// Passing false skips the automatic Start, so ScoresNeedTheGameServices can set
	/// GAME_SIGNED_OUT first.
	/// </summary>
	public SettingsTests() : base(false) { }

	[Fact]
	public void SoundToggleStopsAndStartsMusicAndIsKept()
	{
		Start();
		Assert.True(Click(Cam + "Container_Top/Panel_Menu/Settings"));
		Assert.True(Active(Settings + "CloseButton"));
		Click(Settings + "ToggleSound/BackgroundBox");
		Host.Wait(1);
		Assert.True(SoundGlobal.instance.musicSource.isPlaying);
		// One second after sound is turned off, the music still plays at a partial volume. Two
		// seconds later it has stopped.
		Assert.InRange(SoundGlobal.instance.musicSource.volume, 0.1f, 0.9f);
		Host.Wait(2);
		Assert.False(SoundGlobal.instance.musicSource.isPlaying);
		// The off state is stored in PlayerPrefs as Sound_On 0.
		Assert.Equal(0, PlayerPrefs.GetInt("Sound_On"));
		Assert.False(GuiGlobals.Instance.SoundOn());
		Click(Settings + "ToggleSound/BackgroundBox");
		// Turning sound on restarts the music at once.
		Assert.True(SoundGlobal.instance.musicSource.isPlaying);
		Click(Settings + "ToggleSound/BackgroundBox");
		// Sound is switched off again before quitting, so the restart below checks that the off
		// state is kept.
		Host.Quit();

		Start();
		Assert.False(Go(Settings + "ToggleSound/BackgroundBox").GetComponent<UIToggle>().value);
		Assert.False(SoundGlobal.instance.musicSource.isPlaying);
	}

	[Fact]
	public void HelpCreditsAndCloseFromTheCharacterScreen()
	{
		Start();
		Click(CharSelect + "Loading/SettingsButton");
		// With no run in progress on the character screen, the main menu button is disabled.
		Assert.False(Go(Settings + "MainMenuButton").GetComponent<UIButton>().isEnabled);
		Assert.False(Active(Settings + "HelpPopup"));
		Click(Settings + "HelpButton");
		Assert.True(Active(Settings + "HelpPopup/1"));
		Click(Settings + "HelpPopup/Page2");
		Assert.False(Active(Settings + "HelpPopup/1"));
		Assert.True(Active(Settings + "HelpPopup/2"));
		Click(Settings + "HelpPopup/CloseButton");
		Assert.False(Active(Settings + "HelpPopup"));
		Click(Settings + "CreditsButton");
		Assert.StartsWith("A Game by", Label(Tutorial + "TextBox/Label"));
		Click(Settings + "CloseButton");
		Assert.False(Active(Settings));
	}

	[Fact]
	public void ScoresNeedTheGameServices()
	{
		// This is set before Start so that the game comes up signed out of the game services.
		Environment.SetEnvironmentVariable("GAME_SIGNED_OUT", "1");
		Start();
		CloseTutorial();
		Click(Cam + "Container_Top/Panel_Menu/Settings");
		Click(Settings + "LeaderButton");
		Assert.Equal(NOT_CONNECTED_GOOGLE, Label(Tutorial + "TextBox/Label"));
		CloseTutorial();
		Click(Settings + "AchieveButton");
		// The achievements button also answers with the tutorial text box.
		Assert.True(Active(Tutorial));
	}

	[Fact]
	public void HallOfFameShowsTheRecordsOrPlaceholders()
	{
		Start();
		CustomData hero = DataGlobals.Instance.GetCustomData();
		hero.hair = "hair01";
		// Only an arcade record is saved, so the endless side shows its placeholder sprite instead
		// of a hero.
		HelperGlobals.Instance.SaveHero(hero, "120 Tokens Saved", "7", MODE.ARCADE, true);
		Click(Cam + "Container_Top/Panel_Menu/Settings");
		Click(Settings + "HeroButton");
		Assert.True(Active(Settings + "StoryPopup/Arcade/Hero"));
		Assert.Equal("hair01", Sprite(Settings + "StoryPopup/Arcade/Hero/Custom/Hair"));
		Assert.Equal("120 Tokens Saved", Label(Settings + "StoryPopup/Arcade/Score"));
		Assert.Equal("Level 7", Label(Settings + "StoryPopup/Arcade/Level"));
		Assert.False(Active(Settings + "StoryPopup/Endless/Hero"));
		Assert.True(Active(Settings + "StoryPopup/Endless/Sprite"));
		Click(Settings + "StoryPopup/CloseButton");
		Assert.False(Active(Settings));
	}

	[Fact]
	public void MainMenuResetsThePlayerAndReloads()
	{
		Start();
		StartEndless();
		DataGlobals.Instance.IncreaseTokens(30);
		DataGlobals.Instance.IncreaseStageCompleted();
		Click(Cam + "Container_Top/Panel_Menu/Settings");
		Click(Settings + "MainMenuButton");
		// The confirm popup's OK clears tokens and progress and returns to the character screen
		// within two seconds.
		Click(Settings + "Popup/OkButton");
		Host.Wait(2);
		Assert.Equal(0UL, DataGlobals.Instance.GetTokens());
		Assert.False(DataGlobals.Instance.IsInGame());
		Assert.False(Active(Map));
		Assert.True(Active(CharSelect + "Loading/StartButton"));
		Assert.Equal("0", Label(Cam + "Container_Top/Panel_Menu/Label/Tokens"));
		Assert.Equal("1", Label(Cam + "Container_Top/Panel_Menu/Label/Level"));
		Host.Quit();
		// After quitting, the sixth semicolon-separated field of the quick save reads 0.
		Assert.Equal("0", PlayerPrefs.GetString("QuickSave_Game").Split(';')[5]);
	}

	[Fact]
	public void HighScoreScreenShowsBestAndRecentScore()
	{
		Start();
		PlayerPrefs.SetString("Best_Score", "900");
		PlayerPrefs.SetString("Recent_Score", "250");
		GuiGlobals.Instance.ShowScoreContainer();
		const string Scores = Cam + "Container_Top/Container_HighScores/";
		Assert.Equal("900", Label(Scores + "BestScore/Text"));
		Assert.Equal("250", Label(Scores + "RecentScore/Text"));
		Assert.True(Active(Scores + "PlayerHero/Hero"));
		// The top score entries appear after a short wait, and five are listed.
		Host.Wait(0.3f);
		Assert.Equal(5, Go(Scores + "TopScores").transform.childCount);
		Click(Scores + "CloseButton");
		Assert.False(Active(Scores));
	}
}
