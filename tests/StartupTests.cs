/*
 * Startup tests for the title flow, where each test calls Start itself after setting any prefs or
 * environment it needs. They check table loading, the initial menus and music, an unlocked
 * customization item, the sign-in failure message, and the quick-load prompt shown after leaving
 * during an arcade game.
 */
using System;
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	public StartupTests() : base(false) { }

	[Fact]
	public void StartLoadsTablesAndShowsTopMenuAndCharacterScreen()
	{
		// The Unlocked pref is written before Start, and the test expects BangsL to reach the
		// unlocked bangs02.
		PlayerPrefs.SetString("Unlocked", "bangs02;hair05");
		PlayerPrefs.Save();
		Start();
		Assert.True(DataGlobals.Instance.IsDataLoaded());
		Assert.True(Active(Cam + "Container_Top/Panel_Menu"));
		Assert.True(Active(CharSelect + "Loading/StartButton"));
		Assert.False(Go(CharSelect + "Loading/PlusButton").GetComponent<UIButton>().isEnabled);
		Assert.False(Active(CharSelect + "LoadPopup"));
		Assert.False(Active(Tutorial));
		Assert.True(SoundGlobal.instance.musicSource.isPlaying);
		Click(CharSelect + "Buttons/BangsL");
		Assert.Equal("bangs02", Sprite(CharSelect + "HeroContainer/Hero/Custom/Bangs"));
	}

	[Fact]
	public void FailedSignInShowsTheMessage()
	{
		// This variable drives the signed-out path, so Start shows the connection message and the
		// player is not logged in.
		Environment.SetEnvironmentVariable("GAME_SIGNED_OUT", "1");
		Start();
		Assert.Equal(Constants.CANNOT_CONNECT_GOOGLE, Label(Tutorial + "TextBox/Label"));
		Assert.False(DataGlobals.Instance.IsLoggedIn());
	}

	[Fact]
	public void QuittingDuringAGameOffersToLoadItOnTheNextStart()
	{
		Start();
		Click(CharSelect + "Buttons/Toggle/ToggleFemale");
		Click(CharSelect + "Buttons/WeaponR");
		StartArcade();
		DataGlobals.Instance.IncreaseTokens(25);
		// Quitting mid-game keeps the run, so the next Start offers it. The token label reads 0
		// until OK restores the saved 25 tokens, gender and weapon.
		Host.Quit();

		Start();
		Assert.True(Active(CharSelect + "LoadPopup"));
		Assert.Equal("0", Label(Cam + "Container_Top/Panel_Menu/Label/Tokens"));
		Click(CharSelect + "LoadPopup/OkButton");
		Host.Wait(1);
		Assert.Equal(25UL, DataGlobals.Instance.GetTokens());
		Assert.Equal("f", DataGlobals.Instance.GetGender());
		// The weapon's male sprite name, with "_m" removed, identifies the chosen weapon.
		Assert.Equal("sword1b", DataGlobals.Instance.GetWeapon().male_sprite.Replace("_m", ""));
		Assert.True(Active(Map + "CharStats"));
		Assert.Equal("hair00", Sprite(Map + "Map/Hero/Custom/Hair"));
	}

	[Fact]
	public void NoOnTheQuickLoadPromptStartsANewGame()
	{
		Start();
		StartArcade();
		DataGlobals.Instance.IncreaseTokens(25);
		// Pausing also keeps the run. Cancel on the prompt discards it, returning to the start
		// button with 0 tokens.
		Host.Pause();

		Start();
		Click(CharSelect + "LoadPopup/CancelButton");
		Host.Wait(2);
		Assert.False(Active(CharSelect + "LoadPopup"));
		Assert.True(Active(CharSelect + "Loading/StartButton"));
		Assert.Equal(0UL, DataGlobals.Instance.GetTokens());
	}
}
