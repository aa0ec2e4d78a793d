// Stand-in for the Google Play Games service (not the service): sign-in and leaderboards, kept in
// memory. Like the real service it answers each call later, at the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi { }

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public const string LocalPlayerId = "local";
        /// <summary>The device's network: while it is off, sign-in fails and every call answers false.</summary>
        public static bool Offline;
        /// <summary>Player names by id, and each leaderboard's best score by player id.</summary>
        public static readonly Dictionary<string, string> Names = new Dictionary<string, string> { [LocalPlayerId] = "You" };
        public static readonly Dictionary<string, Dictionary<string, long>> Boards = new Dictionary<string, Dictionary<string, long>>();

        public static void Activate() => Social.Active = Instance;

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback) => Answer(callback);

        public ILeaderboard CreateLeaderboard() => new Leaderboard();

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            var profiles = userIDs.Where(id => !Offline && Names.ContainsKey(id)).Select(id => new Entry(id, 0)).ToArray();
            Host.Later(() => callback(profiles));
        }

        /// <summary>Keeps the local player's best score on the board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Offline && score > Board(board).GetValueOrDefault(LocalPlayerId)) Boards[board][LocalPlayerId] = score;
            Answer(callback);
        }

        public void ShowLeaderboardUI() => Console.WriteLine(Offline ? "Google Play: not signed in" :
            "Google Play leaderboards: " + string.Join("; ", Boards.Select(b =>
                b.Key + ": " + string.Join(", ", Ranked(b.Key).Select(e => e.userName + " " + e.value)))));

        public void ShowAchievementsUI() => Console.WriteLine(Offline ? "Google Play: not signed in" : "Google Play achievements: none unlocked");

        private static void Answer(Action<bool> callback)
        {
            var ok = !Offline;
            Host.Later(() => callback(ok));
        }

        private static Dictionary<string, long> Board(string id) =>
            Boards.TryGetValue(id, out var board) ? board : Boards[id] = new Dictionary<string, long>();

        private static Entry[] Ranked(string board) =>
            Board(board).OrderByDescending(s => s.Value).Select(s => new Entry(s.Key, s.Value)).ToArray();

        private class Entry : IScore, IUserProfile
        {
            public Entry(string userID, long value)
            {
                this.userID = userID;
                this.value = value;
            }

            public string userID { get; }
            public long value { get; }
            public string userName => Names[userID];
        }

        private class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore[] scores { get; private set; }
            public IScore localUserScore { get; private set; }

            /// <summary>The board's scores best first, and the local player's own, none if never reported.</summary>
            public void LoadScores(Action<bool> callback)
            {
                if (!Offline)
                {
                    scores = Ranked(id);
                    localUserScore = Board(id).TryGetValue(LocalPlayerId, out var own) ? new Entry(LocalPlayerId, own) : null;
                }
                Answer(callback);
            }
        }
    }
}
