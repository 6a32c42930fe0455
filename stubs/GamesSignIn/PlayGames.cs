// Stand-in for the games sign-in service (achievements and leaderboard) behind the engine's Social
// API and the game's SocialPlatformBase: it signs in locally, records the achievements and scores
// reported and the screens asked for, shows nothing, and logs each.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamesSignIn
{
    public static class PlayGames
    {
        public static bool SignedIn { get; private set; }
        public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public static readonly List<string> Shown = new List<string>();

        public static void SignIn(Action<bool> callback)
        {
            SignedIn = true;
            Log("signed in");
            callback?.Invoke(true);
        }

        public static void SignOut()
        {
            SignedIn = false;
            Log("signed out");
        }

        public static void ShowAchievements() => Show("achievements");
        public static void ShowLeaderboard() => Show("leaderboard");

        public static void ReportProgress(string id, double progress, Action<bool> callback)
        {
            Achievements[id] = progress;
            Log("achievement " + id + " " + progress + "%");
            callback?.Invoke(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            Log("score " + score + " on " + board);
            callback?.Invoke(true);
        }

        /// <summary>A new run of the game: signed out, nothing recorded.</summary>
        public static void Reset()
        {
            SignedIn = false;
            Achievements.Clear();
            Scores.Clear();
            Shown.Clear();
        }

        static void Show(string screen)
        {
            Shown.Add(screen);
            Log(screen + " shown");
        }

        static void Log(string text) => Debug.Log("games sign-in: " + text);
    }
}
