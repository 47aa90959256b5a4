/*
 * Checks, through the game's globals and the sign-in stub's in-memory records, that an earned
 * achievement reaches Social.Progress and PlayerPrefs once. It also checks that unlocks survive a
 * quit and restart, and that a boss kill made signed out is only recorded after one made signed
 * in.
 */
using System;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	[Fact]
	public void StrongHandsAndBossDefeatsRegisterOnce()
	{
		StartArcade();
		EnterStage();
		SkipMemory();
		string[] flush = { "club00 2", "club00 5", "club00 9", "club00 J", "club00 7" };
		DealRows(flush, Nothing, Nothing);
		Host.Wait(8);
		Assert.Equal(100.0, Social.Progress["YOUR_ACHIEVEMENT_ID_FLUSH"]);
		Assert.Equal(1, PlayerPrefs.GetInt("YOUR_ACHIEVEMENT_ID_FLUSH"));
		// With Progress emptied, registering the already earned flush achievement again leaves it
		// empty, so the PlayerPrefs mark stops a second report.
		Social.Progress.Clear();
		HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_FLUSH");
		Assert.Empty(Social.Progress);

		for (int i = 0; i < 10; i++) DataGlobals.Instance.SetBossDead();
		Assert.Equal(10, PlayerPrefs.GetInt("BeatBoss"));
		Assert.True(Social.Progress.ContainsKey("YOUR_ACHIEVEMENT_ID_FIRST_BOSS"));
		Assert.True(Social.Progress.ContainsKey("YOUR_ACHIEVEMENT_ID_BOSS_10"));
	}

	[Fact]
	public void UnlocksAreKeptAndCounted()
	{
		// Ten weapon draws come first, then two hair draws; the stored string lists them in that
		// order, separated by ';'.
		for (int i = 0; i < 12; i++) DataGlobals.Instance.TryUnlockTest(i < 10 ? Constants.UNLOCKABLES.WEAPON : Constants.UNLOCKABLES.HAIR);
		Assert.Equal("helm3c;cloth4c;sword2c;helm2c;cloth2c;sword3c;helm4c;sword4c;cloth5c;sword5e;hair05;bangs02", PlayerPrefs.GetString("Unlocked"));
		Assert.True(PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_UNLOCK_5"));
		Assert.True(PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_UNLOCK_10"));
		// Further draws in either category now return false.
		Assert.False(DataGlobals.Instance.TryUnlockTest(Constants.UNLOCKABLES.WEAPON));
		Assert.False(DataGlobals.Instance.TryUnlockTest(Constants.UNLOCKABLES.HAIR));
		Host.Quit();

		Start();
		Assert.True(DataGlobals.Instance.IsUnlocked("bangs02"));
	}

	[Fact]
	public void OneEarnedSignedOutIsReportedOnceSignedIn()
	{
		Environment.SetEnvironmentVariable("GAME_SIGNED_OUT", "1");
		Start();
		DataGlobals.Instance.SetBossDead();
		Assert.False(PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_FIRST_BOSS"));
		Host.Quit();

		Environment.SetEnvironmentVariable("GAME_SIGNED_OUT", null);
		Start();
		DataGlobals.Instance.SetBossDead();
		Assert.Equal(100.0, Social.Progress["YOUR_ACHIEVEMENT_ID_FIRST_BOSS"]);
		Assert.True(PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_FIRST_BOSS"));
	}
}
