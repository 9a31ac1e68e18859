/*
 * Signs the player in and out of Google Play Games and reports saved high scores to its
 * leaderboards. Each sign-in result or sign-out swaps which of the two buttons is visible, leaving
 * one of them active. Showing the leaderboard first posts every stored high score, and if the user
 * is not signed in it activates the platform and signs in before doing so.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class ServicesManager : Singleton<ServicesManager>
{
    public GameObject SignInBtn;
    public GameObject SignOutBtn;

    public void PostHighScoreToLeaderBoard(int hiScore, string leaderboardID)
    {
        // Scores are reported only for a signed-in user, otherwise the call does nothing, and the
        // result of each report is only logged.
        if (Social.localUser.authenticated == true)
        {
            Social.ReportScore(hiScore, leaderboardID, (success) =>
            {
                if (success)
                {
                    Debug.Log("post hi score sucess");
                }
                else
                {
                    Debug.Log("fail post hi score");
                }
            });
        }
    }

    public void ShowLeaderBoard()
    {
        if (Social.localUser.authenticated == true)
        {
            // Posting all saved scores first lets the leaderboard include scores made while signed
            // out; each report finishes in its own callback, independently of the UI opening.
            PostAllHighScoreToLeaderBoard();

            Social.ShowLeaderboardUI();
        }
        else
        {
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((success) =>
            {
                if (success)
                {
                    // Success is checked again through localUser.authenticated, and if that is
                    // false nothing is posted and no button changes.
                    if (Social.localUser.authenticated)
                    {
                        PostAllHighScoreToLeaderBoard();

                        Social.ShowLeaderboardUI();

                        SignOutBtn.SetActive(true);
                        SignInBtn.SetActive(false);
                    }
                }
                else
                {
                    Debug.Log("Login failed for some reason");

                    SignInBtn.SetActive(true);
                    SignOutBtn.SetActive(false);
                }
            });
        }
    }

    private void PostAllHighScoreToLeaderBoard()
    {
        // Reports sixteen SaveManager high-score fields, each to its own leaderboard id with its
        // own callback.
        PostHighScoreToLeaderBoard(SaveManager.highScoreTetris, "LEADERBOARD_ID_TETRIS");
        PostHighScoreToLeaderBoard(SaveManager.highScoreTank, "LEADERBOARD_ID_TANK");
        PostHighScoreToLeaderBoard(SaveManager.highScoreRacing, "LEADERBOARD_ID_RACING");
        PostHighScoreToLeaderBoard(SaveManager.highScoreSnake, "LEADERBOARD_ID_SNAKE");
        PostHighScoreToLeaderBoard(SaveManager.highScoreSupplementShooting, "LEADERBOARD_ID_SUPPLEMENT_SHOOTING");
        PostHighScoreToLeaderBoard(SaveManager.highScoreShootingPlayers, "LEADERBOARD_ID_SHOOTING_PLAYERS");
        PostHighScoreToLeaderBoard(SaveManager.highScoreBrickBreaker, "LEADERBOARD_ID_BRICK_BREAKER");
        PostHighScoreToLeaderBoard(SaveManager.highScoreFrog, "LEADERBOARD_ID_FROG");
        PostHighScoreToLeaderBoard(SaveManager.highScoreMatchThree, "LEADERBOARD_ID_MATCH_THREE");
        PostHighScoreToLeaderBoard(SaveManager.highScoreTetrisTwo, "LEADERBOARD_ID_TETRIS_TWO");
        PostHighScoreToLeaderBoard(SaveManager.highScoreTetrisThree, "LEADERBOARD_ID_TETRIS_THREE");
        PostHighScoreToLeaderBoard(SaveManager.highScoreTetrisFour, "LEADERBOARD_ID_TETRIS_FOUR");
        PostHighScoreToLeaderBoard(SaveManager.highScoreTetrisFive, "LEADERBOARD_ID_TETRIS_FIVE");
        PostHighScoreToLeaderBoard(SaveManager.highScoreTetrisSix, "LEADERBOARD_ID_TETRIS_SIX");
        PostHighScoreToLeaderBoard(SaveManager.highScoreRacingTwo, "LEADERBOARD_ID_RACING_TWO");
        PostHighScoreToLeaderBoard(SaveManager.highScorePingPong, "LEADERBOARD_ID_PING_PONG");
    }

    public void SignInGooglePlayServices()
    {
        // Unlike ShowLeaderBoard, a successful sign-in here only updates the buttons and posts no
        // scores.
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((success) =>
        {
            if (success)
            {
                Debug.Log("You've successfully logged in");

                SignOutBtn.SetActive(true);
                SignInBtn.SetActive(false);
            }
            else
            {
                Debug.Log("Login failed for some reason");

                SignInBtn.SetActive(true);
                SignOutBtn.SetActive(false);
            }
        });
    }

    public void SignOutGooglePlayServices()
    {
        // The buttons are swapped right away without waiting for any result.
        PlayGamesPlatform.Instance.SignOut();

        SignInBtn.SetActive(true);
        SignOutBtn.SetActive(false);
    }
}
