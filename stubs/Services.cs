// Stand-ins for the sign-in/leaderboard plug-in (UnityEngine.Social, GooglePlayGames) and the
// analytics plug-in (GoogleAnalyticsV3). No game service is reached: sign-in answers as a local
// user (GAME_SIGNED_OUT=1 makes it answer not signed in), scores and achievement progress are
// recorded in memory and the "UI" calls print what was recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class LocalUser
	{
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = Environment.GetEnvironmentVariable("GAME_SIGNED_OUT") != "1";
			callback(authenticated);
		}
	}

	public static class Social
	{
		static LocalUser _user = new LocalUser();
		public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

		public static LocalUser localUser { get { return _user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (_user.authenticated) Scores[board] = Math.Max(score, Scores.TryGetValue(board, out long s) ? s : long.MinValue);
			callback(_user.authenticated);
		}

		public static void ReportProgress(string id, double progress, Action<bool> callback)
		{
			if (_user.authenticated) Progress[id] = progress;
			callback(_user.authenticated);
		}

		public static void ShowLeaderboardUI()
		{
			Console.WriteLine("Leaderboards:");
			foreach (var s in Scores) Console.WriteLine("  " + s.Key + ": " + s.Value);
		}

		public static void ShowAchievementsUI()
		{
			Console.WriteLine("Achievements:");
			foreach (var p in Progress) Console.WriteLine("  " + p.Key + ": " + p.Value);
		}

		internal static void Reset()
		{
			_user = new LocalUser();
			Scores.Clear();
			Progress.Clear();
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Activate() { return new PlayGamesPlatform(); }
	}
}

/// <summary>The analytics plug-in's component; the game only holds a reference to it.</summary>
public class GoogleAnalyticsV3 : UnityEngine.MonoBehaviour { }
