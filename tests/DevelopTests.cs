using LansaNo.App.Manager;
using LansaNo.Data;
using LansaNo.Develop;
using LansaNo.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static LansaNo.Develop.DevelopSystem;

namespace LansaNo.Tests
{
    public class DevelopTests : GameTest
    {
        /// <summary>The finger on a menu row: GUI space is 1080x1920 from the top, rows of 67 from y 250.</summary>
        static Vector3 Row(int row) => new Vector3(500, 1920 - (250 + 67 * row + 33));

        /// <summary>
        /// A debug menu in the scene, opened by its tap area; it runs for the one frame before it
        /// removes itself, and the finger held on the row lifts in that frame.
        /// </summary>
        static DevelopSystem RunMenu(int row)
        {
            Pointer.Down(Row(row));
            Engine.Step();
            var develop = new GameObject(nameof(DevelopSystem)).AddComponent<DevelopSystem>().Set("_DataStage", Game.Asset<DataStage>());
            develop.transform.Find("_UI").gameObject.SetActive(false);
            develop.OnTapMenu();
            Pointer.Up(Row(row));
            Engine.Step();
            return develop;
        }

        [Fact]
        public void DebugMenuRemovesItselfAndItsButtonsCycleTheSettingsEveryInstanceShares()
        {
            Launch();
            var hud = GameObject.FindWithTag("Canvas/Hud");
            var stages = SaveManager.Instance.Game.Stage;
            var order = Game.Asset<DataStage>().Order;

            var develop = RunMenu((int)ContentId.StageAllClear);
            Assert.True(develop == null);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(develop.IsOn(ContentId.StageAllClear));
            Assert.All(order, x => Assert.True(stages[x.StageNo].IsRelease && stages[x.StageNo].IsClear));

            RunMenu((int)ContentId.HudOff);
            Assert.Equal((1, false), (develop.GetValue(ContentId.HudOff), hud.activeSelf));
            RunMenu((int)ContentId.StageAllClear);
            Assert.False(develop.IsOn(ContentId.StageAllClear));

            stages[order[0].StageNo].CheckPointNo = 2;
            develop.SetValue(ContentId.InitializeStage, 1);
            Assert.All(order, x => Assert.Equal((x.LevelNo <= 3, false, 0), (stages[x.StageNo].IsRelease, stages[x.StageNo].IsClear, stages[x.StageNo].CheckPointNo)));
            develop.SetValue(ContentId.HudOff, 0);
            Assert.True(hud.activeSelf);
            Assert.Equal((1, true, false), (develop.GetValue(ContentId.Fps), develop.IsOn(ContentId.Ads), develop.IsOn(ContentId.Opening)));
            develop.SetValue(ContentId.InitializeStage, 0);

            var recorder = new GameObject(nameof(Recorder)).AddComponent<Recorder>();
            Engine.Step();
            Assert.True(recorder == null);
            Assert.Empty(Errors);
        }
    }
}
