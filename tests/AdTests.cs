/*
 * Checks the ad wrappers through the counters and switches that IronSource.Agent exposes. A
 * rewarded video should pause the BGM and read as unavailable while it is open. With the close
 * act, the reward should wait for the close, and an early close should call the failure callback.
 * Interstitials should be shown directly and again on every interval-th game over. The rectangle
 * banner should show and hide once per burst of calls and be reloaded on the fifth hide.
 */
using LansaNo.Ad;
using LansaNo.App.Manager;
using LansaNo.Data;
using LansaNo.Host;
using UniRx;
using UnityEngine;
using Xunit;

namespace LansaNo.Tests
{
    public class AdTests : GameTest
    {
        static AudioSource Bgm => SoundManager.Instance.GetComponent<AudioSource>();

        /// <summary>
        /// The test expects two launches to end on the Top scene with the BGM playing, so the ad
        /// tests can watch the music stop and resume.
        /// </summary>
        void LaunchToTop()
        {
            Launch();
            Launch();
            Assert.Equal("Top", ActiveScene);
            Assert.True(Bgm.isPlaying);
        }

        [Fact]
        public void RewardedVideoPausesTheBgmWhileOpenAndRewards()
        {
            LaunchToTop();
            var available = false;
            // The availability stream gives its current value on subscribe, so the video is
            // already ready here.
            AdVideo.OnStream().Subscribe(x => available = x);
            Assert.True(available);

            var rewarded = 0;
            AdVideo.Show(() => rewarded++);
            Engine.Step();
            Assert.False(Bgm.isPlaying);
            Assert.False(available);

            // The reward arrives within a second of opening, and the BGM and availability come
            // back only after a further 0.6 s.
            Engine.Run(1f);
            Assert.Equal(1, rewarded);
            Engine.Run(0.6f);
            Assert.True(Bgm.isPlaying);
            Assert.True(available);
            Assert.Equal(1, IronSource.Agent.VideosShown);
            Assert.Empty(Errors);
        }

        [Fact]
        public void WithCloseActTheRewardWaitsForTheCloseAndAnEarlyCloseFails()
        {
            LaunchToTop();
            int rewarded = 0, failed = 0;
            AdVideo.Show(() => rewarded++, true, () => failed++);
            // With the second argument true, nothing is rewarded after 1.1 s, and the reward lands
            // by 1.6 s, once the video closes.
            Engine.Run(1.1f);
            Assert.Equal(0, rewarded);
            Engine.Run(0.5f);
            Assert.Equal((1, 0), (rewarded, failed));

            // The next video closes before its end, so only the failure callback runs and the
            // reward count stays 1.
            IronSource.Agent.WatchToEnd = false;
            AdVideo.Show(() => rewarded++, true, () => failed++);
            Engine.Run(2f);
            Assert.Equal((1, 1), (rewarded, failed));
        }

        [Fact]
        public void InterstitialShowsThroughTheNetworkAndOnEveryIntervalGameOvers()
        {
            Launch();
            Ad.AdInterstitial.Show();
            Assert.Equal(1, IronSource.Agent.InterstitialsShown);

            new GameObject(nameof(GameController)).AddComponent<GameController>();
            // Set fills the presenter's private _DataSystem field, as a scene would.
            new GameObject(nameof(App.Presenter.AdInterstitial)).AddComponent<App.Presenter.AdInterstitial>()
                .Set("_DataSystem", Game.Asset<DataSystem>());
            Engine.Run(0.5f);
            var interval = Game.Asset<DataSystem>().AdInterstitialInterval;
            // The direct Show above counts as 1, and integer division adds one per full interval.
            // With interval 3, for example, i = 1 and 2 expect 1, i = 3 expects 2, and i = 6
            // expects 3.
            for (var i = 1; i <= interval * 2; i++)
            {
                GameController.Instance.StreamStatus.OnNext(GameStatus.GameOver);
                Engine.Step();
                Assert.Equal(1 + i / interval, IronSource.Agent.InterstitialsShown);
            }
        }

        [Fact]
        public void RectangleShowAndHideReachTheBannerOnceTheFifthHideReloadsItAndALoadLetsItShowAgain()
        {
            Launch();
            Engine.Step();
            // In each round, two Shows reach the banner only once, because BannerDisplays rises by
            // exactly one per round. Two Hides leave it hidden.
            for (var shown = 1; shown <= 5; shown++)
            {
                AdRectangle.Show();
                AdRectangle.Show();
                Engine.Step(2);
                Assert.True(IronSource.Agent.BannerVisible);
                Assert.Equal(shown, IronSource.Agent.BannerDisplays);

                AdRectangle.Hide();
                AdRectangle.Hide();
                Assert.False(IronSource.Agent.BannerVisible);
            }
            // Two loads: the first, and the reload after the fifth hide.
            Assert.Equal(2, IronSource.Agent.BannersLoaded);

            // A Show before the Load still leaves the banner visible once the Load and a second
            // Show have run.
            AdRectangle.Show();
            AdRectangle.Load();
            AdRectangle.Show();
            Engine.Step(2);
            Assert.True(IronSource.Agent.BannerVisible);
        }
    }
}
