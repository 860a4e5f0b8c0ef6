/*
 * These tests play Stage1 with the on-screen buttons. Hold presses a button for some engine time,
 * Die runs into the trap, and RunToGoal jumps the trap and reaches the goal. Results come from the
 * player's position and sprite, the save data, popups found by type through Shown, and sound
 * effects counted by Playing. Ad, review and analytics effects are read from IronSource.Agent
 * counters, Firebase events and Application.OpenedUrls.
 */
using System.Linq;
using LansaNo.App.Action.Player;
using LansaNo.App.Action.Presenter;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    /// <summary>The stage as the host builds it: a ground, the player, a trap at x 5 and the goal at x 10.</summary>
    public class StageTests : GameTest
    {
        /// <summary>
        /// These properties are looked up on each use, so after a reload they find the new scene's
        /// objects.
        /// </summary>
        static Player Player => Object.FindObjectOfType<Player>();
        static Stage Stage => Object.FindObjectOfType<Stage>();
        static Vector3 At => Player.transform.position;
        static SaveManager.GameData Save => SaveManager.Instance.Game;

        /// <summary>
        /// A popup counts only while IsShow is true; having an object of that type in the scene is
        /// not enough.
        /// </summary>
        static bool Shown<T>() where T : Core.UI.UIBase => Object.FindObjectsOfType<T>().Any(x => x.IsShow);

        /// <summary>How many of that sound effect play now (each plays for a second).</summary>
        static int Playing(SoundManager.Se se) => SoundManager.Instance.GetComponents<AudioSource>().Count(x => x.isPlaying && x.clip?.name == se.ToString());

        static void Hold(string button, float seconds)
        {
            // The press must land on the button. After the release, one Step lets it take effect
            // before the caller checks.
            Assert.True(Pointer.Press(Pointer.Find(button)));
            Engine.Run(seconds);
            Pointer.Release(Pointer.Find(button));
            Engine.Step();
        }

        /// <summary>Runs into the trap and waits for the game over, which opens the hint first.</summary>
        static void Die()
        {
            // 1.5 s of running reaches the trap at x 5, and 1.5 s more lets the game over open its
            // hint.
            Hold("ButtonRight", 1.5f);
            Engine.Run(1.5f);
            Assert.True(Shown<Hint>());
        }

        /// <summary>Runs right, jumps the trap and reaches the goal.</summary>
        static void RunToGoal()
        {
            // Right stays held through the jump and the 1.6 s after it, which carries the player
            // over the trap. After the release, 1.5 s more brings it to the goal and the clear
            // popup.
            Pointer.Press(Pointer.Find("ButtonRight"));
            Engine.Run(0.45f);
            Tap("ButtonJump", 1.6f);
            Pointer.Release(Pointer.Find("ButtonRight"));
            Engine.Run(1.5f);
            Assert.True(Shown<GameClear>());
        }

        [Fact]
        public void StartPlaysTheBgmDressesThePlayerInTheSetSkinAndTheCameraFollows()
        {
            Launch();
            // Skin 2 is set instead of skin 0, so the player wears the Shop2 sprites.
            Save.Shop[0].IsSet = false;
            Save.Shop[2].IsSet = true;
            Core.Singleton<App.Manager.SceneManager>.Instance.Change("Stage2", true);
            Engine.Run(1f);

            Assert.Equal("Game1", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
            Assert.Equal("Shop2Idle", Player.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("150", TextOf("Stage2/_TextCoin"));
            // After 0.6 s of running, the camera's x matches the player's to two decimals.
            Hold("ButtonRight", 0.6f);
            Assert.True(At.x > 3.5f);
            Assert.Equal(At.x, Camera.main.transform.position.x, 2);
            Assert.Empty(Errors);
        }

        [Fact]
        public void HeldButtonsRunJumpLeavesTheGroundOnceUntilItLandsAndNothingMovesWhileControlIsOff()
        {
            Launch();
            var start = At;
            Hold("ButtonRight", 0.3f);
            Assert.True(At.x > start.x + 1);
            var right = At;
            Hold("ButtonLeft", 0.3f);
            Assert.True(At.x < right.x - 1);

            // A second jump tap while still in the air adds no jump, so only one Jump sound plays.
            // After landing, a third tap jumps again.
            Tap("ButtonJump", 0.2f);
            Assert.True(At.y > start.y + 1);
            Tap("ButtonJump", 0.2f);
            Assert.Equal(1, Playing(SoundManager.Se.Jump));
            Engine.Run(1f);
            Assert.Equal(start.y, At.y, 1);
            Tap("ButtonJump", 0.2f);
            Assert.True(At.y > start.y + 1);

            Engine.Run(1f);
            // With control disabled, run and jump input leave the position exactly as it was.
            Stage.IsDisableControl = true;
            var still = At;
            Hold("ButtonRight", 0.3f);
            Tap("ButtonJump", 0.2f);
            Assert.Equal(still, At);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheTrapKillsRetryReloadsEveryFourthGameOverShowsAnInterstitialAndARevivedPlayerClears()
        {
            Launch();
            var interstitials = IronSource.Agent.InterstitialsShown;
            // Four game overs starting from 8 bring GameOverRetry to 12, showing one interstitial
            // and logging retry_10 exactly once.
            Save.GameOverRetry = 8;
            for (var retry = 0; retry < 4; retry++)
            {
                // This first hold already kills the player, showing the dead sprite and one Die
                // sound before the hint opens. Die's own hold then only adds the wait for the
                // hint.
                Hold("ButtonRight", 1.5f);
                Assert.Equal("Shop0Dead", Player.GetComponent<SpriteRenderer>().sprite.name);
                Assert.Equal(1, Playing(SoundManager.Se.Die));
                Assert.False(Shown<Hint>());
                Die();
                var dead = Player;
                // Retry destroys the old player, so the Unity null check passes, and reloads
                // Stage1 with the player back near x 1.
                Tap("_BtnRetry", 1f);
                Assert.True(dead == null);
                Assert.Equal("Stage1", ActiveScene);
                Assert.Equal(1f, At.x, 1);
            }
            Assert.Equal(interstitials + 1, IronSource.Agent.InterstitialsShown);
            Assert.Equal(12, Save.GameOverRetry);
            Assert.Single(Firebase.Analytics.FirebaseAnalytics.Events, "retry_10");

            Die();
            // Closing the hint shows GameOver. Revive hides it and restores the idle sprite so the
            // stage can still be cleared.
            Tap("ButtonClose", 1f);
            Assert.True(Shown<GameOver>());
            Tap("_BtnRevive");
            Assert.False(Shown<GameOver>());
            Assert.Equal("Shop0Idle", Player.GetComponent<SpriteRenderer>().sprite.name);
            RunToGoal();
            Assert.Empty(Errors);
        }

        [Fact]
        public void HintPagesUnlockForCoinsOrAVideoWhileTheHudHintPausesTheGame()
        {
            Launch();
            // The HUD hint pauses the game with timeScale 0 and shows the banner. Unlocking the
            // first page drops the coins from 150 to 50.
            Tap("_BtnHint", 1f);
            Assert.True(Shown<Hint>());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(IronSource.Agent.BannerVisible);
            var page = GameObject.Find("Stage1/Popups/Hint/Root/_ImageHint").GetComponent<Image>();
            Tap("_BtnRelease");
            Assert.Equal("HintPage0", page.sprite.name);
            Assert.Equal(50, Save.Coin);

            Tap("_BtnNext");
            // On the next page, a video not watched to the end unlocks nothing and the sprite
            // stays null. A full watch unlocks it without spending coins.
            IronSource.Agent.WatchToEnd = false;
            Tap("_BtnRelease", 3f);
            Assert.Null(page.sprite);
            IronSource.Agent.WatchToEnd = true;
            Tap("_BtnRelease", 3f);
            Assert.Equal("HintPage1", page.sprite.name);
            Assert.Equal(50, Save.Coin);

            // Both Resume and Close restore timeScale 1, and Resume also hides the banner.
            Tap("_BtnResume");
            Assert.False(Shown<Hint>());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(IronSource.Agent.BannerVisible);
            Tap("_BtnHint");
            Tap("Stage1/Popups/Hint/Root/ButtonClose");
            Assert.False(Shown<Hint>());
            Assert.Equal(1f, Time.timeScale);
            Tap("_BtnHint");
            Assert.True(Shown<Hint>());
            // A relaunch with the hint open still keeps the coins at 50.
            Launch();
            Assert.Equal(50, SaveManager.Instance.Game.Coin);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheHomeButtonBringsTopOverTheStage()
        {
            Launch();
            // Home shows Top while Stage1 stays loaded under it.
            Tap("_BtnHome", 1f);
            Assert.Equal("Top", ActiveScene);
            Assert.True(IsLoaded("Top") && IsLoaded("Stage1"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void HudRetryReloadsTheStageAndPauseOpensAndCloses()
        {
            Launch();
            Hold("ButtonRight", 0.3f);
            var stage = Stage;
            // HUD retry destroys the old Stage object and puts the player back near x 1.
            Tap("_BtnRetry", 1f);
            Assert.True(stage == null);
            Assert.Equal(1f, At.x, 1);

            Tap("ButtonPause");
            Assert.True(Shown<Pause>());
            Tap("ButtonClose");
            Assert.False(Shown<Pause>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void ClearSavesTheStageReleasesTheNextThreeAndGoesOnToTheNextStageRouletteOrShop()
        {
            Launch();
            // A star coin recorded before clearing is saved into Stage[1].StarCoin. Clearing stage
            // 1 resets its checkpoint to 0, releases stages up to 4 and sets the next start to 2.
            Stage.GetStarCoin.Add(1);
            RunToGoal();
            var stage = Save.Stage[1];
            Assert.True(stage.IsClear);
            Assert.Equal(0, stage.CheckPointNo);
            Assert.Equal(new[] { 1 }, stage.StarCoin);
            Assert.True(Save.Stage[4].IsRelease);
            Assert.Equal(2, Save.StartPlayStageNo);

            // Roulette and Shop both return to the cleared stage, and Next then loads Stage2
            // without changing the saved star coins.
            Tap("_BtnRoulette", 1f);
            Assert.Equal("Roulette", ActiveScene);
            Assert.True(SaveManager.Instance.Config.IsRoulette);
            Tap("_BtnCancel", 1f);
            Assert.Equal("Stage1", ActiveScene);
            Tap("_BtnShop", 1f);
            Assert.Equal("Shop", ActiveScene);
            Tap("_BtnBack", 1f);
            Tap("_BtnNext", 1f);
            Assert.Equal("Stage2", ActiveScene);
            Assert.Equal(new[] { 1 }, Save.Stage[1].StarCoin);
            Assert.Empty(Errors);
        }

        [Fact]
        public void EverySecondClearPastTheThirdStageShowsAnInterstitialAndTheFifthTheReviewOnce()
        {
            Launch();
            var interstitials = IronSource.Agent.InterstitialsShown;
            var reviews = 0;
            // Stage4 is cleared five times, using GameClear's retry each time. The interstitial
            // count is only bounded to 2 or 3, while the review shows exactly once and sets
            // IsReview.
            Core.Singleton<App.Manager.SceneManager>.Instance.Change("Stage4", true);
            for (var clear = 0; clear < 5; clear++)
            {
                // One second lets the loaded or reloaded stage settle before the run.
                Engine.Run(1f);
                RunToGoal();
                if (Shown<Review>())
                {
                    reviews++;
                    Tap("_BtnPositive");
                    Assert.False(Shown<Review>());
                    Assert.StartsWith("market://", Application.OpenedUrls.Last());
                }
                // The retry button is found by its path under the clear popup, so the same stage
                // is played again.
                Tap(GameObject.Find("Stage4/Popups/GameClear/_BtnRetry"));
            }
            Assert.InRange(IronSource.Agent.InterstitialsShown - interstitials, 2, 3);
            Assert.Equal(1, reviews);
            Assert.True(SaveManager.Instance.Config.IsReview);
            Assert.Empty(Errors);
        }
    }
}
