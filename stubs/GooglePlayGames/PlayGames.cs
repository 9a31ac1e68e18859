// Stand-in for Google Play Games: signs in a local player, keeps the best score per leaderboard id and
// shows them. Nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser { get { return user; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut() { user.authenticated = false; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                // Kept only in this dictionary; the real platform posts the score to the
                // leaderboard service.
                scores[board] = Math.Max(score, scores.TryGetValue(board, out long best) ? best : 0);
            }
            callback(user.authenticated);
        }

        public void ShowLeaderboardUI()
        {
            PlayerLoop.Show("leaderboard: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            // Always succeeds at once; a real sign-in can fail.
            authenticated = true;
            callback(true);
        }
    }
}
