/*
 * Launches the app on a fresh save folder and checks the first run: the opening flag, the move to
 * the first easy stage in the stage data's order, the plugin's event trail, and the stage and shop
 * defaults a new save gets. Other tests relaunch in the same folder to check that a second start
 * goes to Top, that a save can't be read as plain text but loads back, and that a relaunch adds
 * shop releases without clearing any.
 */
using System.IO;
using System.Linq;
using System.Text;
using IgaworksUnityAOS;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Data;
using LansaNo.Host;
using Xunit;

namespace LansaNo.Tests
{
    public class LaunchTests : GameTest
    {
        /// <summary>
        /// First stage in the stage data's Order whose Level is EASY; a first run is expected to
        /// open the scene named "Stage" plus this number.
        /// </summary>
        static int FirstEasyStage => Game.Asset<DataStage>().Order.First(x => x.Level == Stage.Level.EASY).StageNo;

        [Fact]
        public void FirstLaunchMarksTheOpeningAndGoesToTheFirstEasyStage()
        {
            // The event list is static, so it is emptied first and the exact check below sees only
            // this run's events.
            IgaworksUnityPluginAOS.Events.Clear();
            Launch();

            Assert.Equal($"Stage{FirstEasyStage}", ActiveScene);
            Assert.True(IsLoaded(ActiveScene));
            Assert.True(SaveManager.Instance.Config.IsOpning);
            // Assert.Equal compares sequences, so both the events and their order are checked.
            Assert.Equal(new[] { "InitPlugin", "startApplication", "startSession", "firstTimeExperience:1.0.0-0-000-0",
                "retention:1.0.0-0-000-0", "firstTimeExperience:Select_3_1", "retention:Select_3_1" }, IgaworksUnityPluginAOS.Events);
            Assert.Empty(Errors);

            // A second launch in the same folder reads the save back and must keep the stage the
            // first run chose.
            Launch();
            Assert.Equal(FirstEasyStage, SaveManager.Instance.Game.StartPlayStageNo);
        }

        [Fact]
        public void AnUnreadableSaveStartsAsAFirstRun()
        {
            Directory.CreateDirectory(Folder);
            // Writes 100 bytes of a fixed pattern that can't be read as a save, so the launch must
            // start a new game without logging an error.
            File.WriteAllBytes(Path.Combine(Folder, "save.dat"), Enumerable.Range(0, 100).Select(i => (byte)(i * 37)).ToArray());
            Launch();

            Assert.Equal($"Stage{FirstEasyStage}", ActiveScene);
            Assert.Equal(500, SaveManager.Instance.Game.Stage.Count);
            Assert.Empty(Errors);
        }

        [Fact]
        public void RelaunchGoesToTop()
        {
            Launch();
            // Only the second launch finds the save left by the first, so only it starts at Top.
            Launch();

            Assert.Equal("Top", ActiveScene);
            Assert.True(IsLoaded("Top"));
        }

        [Fact]
        public void SaveIsEncryptedReadBackByTheNextLaunchAndDeleted()
        {
            Launch();
            SaveManager.Instance.Game.Coin = 420;
            SaveManager.Instance.Game.Stage[2].IsClear = true;
            SaveManager.Instance.Save();
            var file = Directory.GetFiles(Folder, "save*").Single();
            // The field name must not appear in the bytes read as UTF-8, which shows the file
            // isn't plain text.
            Assert.DoesNotContain("Coin", Encoding.UTF8.GetString(File.ReadAllBytes(file)));

            Launch();
            Assert.Equal(420, SaveManager.Instance.Game.Coin);
            Assert.True(SaveManager.Instance.Game.Stage[2].IsClear);
            Assert.True(SaveManager.Instance.Config.IsOpning);
            Assert.Equal(500, SaveManager.Instance.Game.Stage.Count);

            SaveManager.Instance.DeleteData();
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void FirstRunReleasesThreeStagesOfEachLevelAndMakesShopEntries()
        {
            Launch();

            var save = SaveManager.Instance.Game;
            foreach (var stage in Game.Asset<DataStage>().Order)
            {
                // A first run releases a stage exactly when its LevelNo is 3 or less: LevelNo 3
                // gives true, 4 gives false.
                Assert.Equal(stage.LevelNo <= 3, save.Stage[stage.StageNo].IsRelease);
            }
            var shop = Game.Asset<DataShop>().Order;
            Assert.Equal(shop.Select(x => x.Index), save.Shop.Select(x => x.Index));
            Assert.True(save.Shop[0].IsSet && save.Shop[0].IsReleased);
            // The first entry is released whatever it costs; any other entry is released only when
            // its SetCoin is 0 or less.
            Assert.Equal(shop.Select((x, i) => i == 0 || x.SetCoin <= 0), save.Shop.Select(x => x.IsReleased));
            Assert.Single(save.Shop, x => x.IsSet);
        }

        [Fact]
        public void AnExistingShopEntryOnlyGainsARelease()
        {
            Launch();
            var save = SaveManager.Instance.Game;
            // After the relaunch, entry 1 is released again, entry 3 keeps its release and entry 2
            // stays locked, so an existing release is never cleared.
            save.Shop[1].IsReleased = false;
            save.Shop[3].IsReleased = true;
            SaveManager.Instance.Save();

            Launch();
            Assert.True(SaveManager.Instance.Game.Shop[1].IsReleased);
            Assert.True(SaveManager.Instance.Game.Shop[3].IsReleased);
            Assert.False(SaveManager.Instance.Game.Shop[2].IsReleased);
        }
    }
}
