/*
 * These tests walk the menu scenes of the launched game: Top, Select, Shop, Roulette and Opening.
 * They check what each scene shows from the save data and the DataStage, DataShop and DataRoulette
 * assets, and which scene each button opens. LaunchToTop stores a coin count and a cleared first
 * EASY stage, then relaunches. ActiveScene and IsLoaded show whether the previous scene was
 * unloaded or kept underneath.
 */
using System.Linq;
using IgaworksUnityAOS;
using LansaNo.App.Manager;
using LansaNo.App.Presenter;
using LansaNo.App.Scene;
using LansaNo.Data;
using LansaNo.Host;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    public class ScreenTests : GameTest
    {
        /// <summary>
        /// All four levels, used to check each Top button in turn.
        /// </summary>
        static Stage.Level[] Levels => new[] { Stage.Level.EASY, Stage.Level.NORMAL, Stage.Level.HARD, Stage.Level.NIGHTMARE };

        /// <summary>
        /// The stages of one level in the asset's Order, so index i matches the i-th item Select
        /// lists.
        /// </summary>
        static DataStage.OrderData[] StagesOf(Stage.Level level) => Game.Asset<DataStage>().Order.Where(x => x.Level == level).ToArray();

        /// <summary>A relaunch, which goes to Top.</summary>
        void LaunchToTop(int coin = 150)
        {
            Launch();
            // The values are saved before the second Launch so the relaunch reads them.
            SaveManager.Instance.Game.Coin = coin;
            SaveManager.Instance.Game.Stage[StagesOf(Stage.Level.EASY)[0].StageNo].IsClear = true;
            SaveManager.Instance.Save();
            Launch();
            Assert.Equal("Top", ActiveScene);
        }

        [Fact]
        public void TopShowsCoinsAndClearedCountsAndOpensSelectOnTheLevel()
        {
            LaunchToTop(coin: 420);

            Assert.Equal("420", TextOf("Top/_TextCoin"));
            foreach (var level in Levels)
            {
                // LaunchToTop cleared only EASY's first stage, so EASY shows "1 / n" and every
                // other level "0 / n".
                var cleared = level == Stage.Level.EASY ? 1 : 0;
                Assert.Equal($"{cleared} / {StagesOf(level).Length}", TextOf($"Top/Btn{level}/Icon/TextNum"));
                Assert.Equal($"{level}", TextOf($"Top/Btn{level}/TextLevel"));
            }
            Assert.Equal("Top", SoundManager.Instance.GetComponent<AudioSource>().clip.name);

            // The level tap waits 0.05 s and Shop is tapped right after. Select still opens on
            // NORMAL and Shop never loads.
            Tap("BtnNORMAL", 0.05f);
            Tap("_BtnShop");
            Assert.Equal("Select", ActiveScene);
            Assert.Equal(Stage.Level.NORMAL, Select.LevelType);
            Assert.False(IsLoaded("Shop"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TopDebugButtonsReleaseAllStagesAndWipeTheData()
        {
            LaunchToTop();
            // Both debug buttons request a quit, and the next Launch shows their effect. Release
            // Data leaves every stage released. Delete Data removes PlayerPrefs, including "Mute",
            // and the game starts again at Stage1.
            Tap("_BtnReleaseStage");
            Assert.True(Engine.QuitRequested);

            Launch();
            Assert.All(Game.Asset<DataStage>().Order, x => Assert.True(SaveManager.Instance.Game.Stage[x.StageNo].IsRelease));
            PlayerPrefs.SetInt("Mute", 1);
            Tap("_BtnDeleteData");
            Assert.True(Engine.QuitRequested);

            Launch();
            Assert.Equal("Stage1", ActiveScene);
            Assert.False(PlayerPrefs.HasKey("Mute"));
        }

        [Fact]
        public void SelectLaysOutTheLevelAndARealeasedStageStarts()
        {
            LaunchToTop();
            Tap("BtnEASY");
            Assert.Equal("Menu", SoundManager.Instance.GetComponent<AudioSource>().clip.name);

            var items = Object.FindObjectsOfType<StageSelectItem>();
            var easy = StagesOf(Stage.Level.EASY);
            Assert.Equal(easy.Length, items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                // Stages with LevelNo above 3 show the lock and have a disabled button; only the
                // first item is marked cleared.
                var locked = easy[i].LevelNo > 3;
                Assert.Equal($"{i + 1}", items[i].transform.Find("_Text").GetComponent<Text>().text);
                Assert.Equal(locked, items[i].transform.Find("_Lock").gameObject.activeSelf);
                Assert.Equal(!locked, items[i].transform.Find("_Button").GetComponent<Button>().interactable);
                Assert.Equal(i == 0, items[i].transform.Find("_Clear").gameObject.activeSelf);
            }

            Tap("LevelHARD");
            Assert.Equal(StagesOf(Stage.Level.HARD).Length, Object.FindObjectsOfType<StageSelectItem>().Length);
            Assert.Equal("HARD", TextOf("Select/_TextStageType"));

            // The events are cleared so the event checked afterwards can only come from this stage
            // start.
            IgaworksUnityPluginAOS.Events.Clear();
            // Starting the second HARD stage loads its scene and unloads both Top and Select.
            Tap(Object.FindObjectsOfType<StageSelectItem>()[1].transform.Find("_Button").gameObject, 1f);
            var stageNo = StagesOf(Stage.Level.HARD)[1].StageNo;
            Assert.Equal($"Stage{stageNo}", ActiveScene);
            Assert.True(IsLoaded($"Stage{stageNo}"));
            Assert.False(IsLoaded("Top") || IsLoaded("Select"));
            Assert.Contains("retention:Select_7_2", IgaworksUnityPluginAOS.Events);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ShopBuysWhenCoinsAreEnoughSetsTheSkinAndGoesBack()
        {
            LaunchToTop(coin: 150);
            Tap("_BtnShop");
            Assert.Equal("Shop", ActiveScene);
            // Items are keyed by _Index so each tap targets a shop index rather than scene order.
            var items = Object.FindObjectsOfType<ShopSelectItem>().ToDictionary(x => x._Index);
            var shop = Game.Asset<DataShop>().Order;
            var save = SaveManager.Instance.Game;

            // With 150 coins, buying item 2 subtracts shop[2].SetCoin, leaving 50, and makes it
            // the only set skin.
            Tap(items[2].transform.Find("_Button").gameObject);
            Assert.Equal(150 - shop[2].SetCoin, save.Coin);
            Assert.Equal("50", TextOf("Shop/_TextCoin"));
            Assert.True(save.Shop[2].IsReleased && save.Shop[2].IsSet);
            Assert.Single(save.Shop, x => x.IsSet);

            // Item 3 can't be bought with 50 coins, so neither the coins nor its release flag
            // change.
            Tap(items[3].transform.Find("_Button").gameObject);
            Assert.Equal(50, save.Coin);
            Assert.False(save.Shop[3].IsReleased);

            // Item 1 leaves the coins at 50 and becomes the only set skin, replacing item 2.
            Tap(items[1].transform.Find("_Button").gameObject);
            Assert.Equal(50, save.Coin);
            Assert.Equal(new[] { 1 }, save.Shop.Where(x => x.IsSet).Select(x => x.Index));

            Tap("_BtnBack");
            Assert.Equal("Top", ActiveScene);
            Assert.False(IsLoaded("Shop"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void RouletteAddsTheSlotsCoinsFreeOnceThenThroughAVideoAndCancelGoesBack()
        {
            // The coins start at 0, and each spin's gain is measured against the coins read just
            // before it.
            LaunchToTop(coin: 0);
            Roulette.Show();
            Engine.Run(0.5f);
            Assert.Equal("Roulette", ActiveScene);
            var slots = Game.Asset<DataRoulette>().Order.Select(x => x.Coin).ToArray();

            for (var spin = 0; spin < 2; spin++)
            {
                var before = SaveManager.Instance.Game.Coin;
                // The video is back while the second spin turns the wheel; a tap then spins nothing.
                Tap("_BtnSpin", spin == 0 ? 9f : 3f);
                if (spin == 1) Tap("_BtnSpin", 15f);
                // The first spin is free and the second needs a video, so VideosShown equals the
                // spin index after each round.
                Assert.Equal(spin, IronSource.Agent.VideosShown);
                var angle = GameObject.Find("Roulette/_Circle").transform.eulerAngles.z;
                // The slot is the last index whose start angle, 360/n times i, is at most the
                // wheel's z angle. For example, with 8 slots and an angle of 100, the starts are
                // 0, 45, 90, 135 and so on, so slot 2 is chosen.
                var slot = Enumerable.Range(0, slots.Length).Last(i => 360f / slots.Length * i <= angle);
                Assert.Equal(before + slots[slot], SaveManager.Instance.Game.Coin);
            }
            Assert.Equal(1, IronSource.Agent.VideosShown);

            Tap("_BtnCancel");
            Assert.Equal("Top", ActiveScene);
            Assert.False(IsLoaded("Roulette"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void OpeningMarksTheOpeningSeenAndLoadsTheFirstStageWhenItsTimelineStops()
        {
            LaunchToTop();
            // IsOpning is cleared first so the test sees the Opening scene set it again. About 1.5
            // s later the timeline has stopped, the flag is set, and the first stage in Order is
            // active.
            SaveManager.Instance.Config.IsOpning = false;
            Core.Singleton<App.Manager.SceneManager>.Instance.Change("Opening");
            Engine.Run(0.5f);
            Assert.True(Object.FindObjectOfType<PlayableDirector>().state == PlayState.Playing);

            Engine.Run(1f);
            Assert.True(SaveManager.Instance.Config.IsOpning);
            Assert.Equal($"Stage{Game.Asset<DataStage>().Order[0].StageNo}", ActiveScene);
        }
    }
}
