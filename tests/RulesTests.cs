/*
 * These tests check rules that hold across screens. They cover how a network status becomes an
 * error text and how a server refusal or a suspended user shows in the Error popup. They also
 * cover once-a-day checks, the one-day window of an unclaimed prize, and ticket counts kept across
 * a save. Most tests run in the launched game, while the daily check calls the save data classes
 * directly with fixed dates.
 */
using System;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.Core;
using UniRx;
using UnityEngine;
using Xunit;
using Status = LansaNo.App.Network.NetworkStatus.Status;

namespace LansaNo.Tests
{
    public class RulesTests : GameTest
    {
        [Fact]
        public void NetworkStatusTextNamesTheErrorByItsRange()
        {
            Launch();
            // OK gives an empty text, and Error and Timeout have their own messages. Any other
            // status gets the generic message with a detail in parentheses: 5 for UserSuspended, 7
            // for UserNone, and for ErrorUnknown the string passed to ApiResult, or "unknown" when
            // none is given.
            Assert.Equal("", NetworkStatus.Text(new ApiResult(Status.OK)));
            Assert.Equal("サーバーに接続できませんでした", NetworkStatus.Text(new ApiResult(Status.Error)));
            Assert.Equal("通信がタイムアウトしました", NetworkStatus.Text(new ApiResult(Status.Timeout)));
            Assert.Equal("通信エラーが発生しました（5）", NetworkStatus.Text(new ApiResult(Status.UserSuspended)));
            Assert.Equal("通信エラーが発生しました（x9）", NetworkStatus.Text(new ApiResult(Status.ErrorUnknown, null, "x9")));
            Assert.Equal("通信エラーが発生しました（7）", NetworkStatus.Text(new ApiResult(Status.UserNone)));
            Assert.Equal("通信エラーが発生しました（unknown）", NetworkStatus.Text(new ApiResult(Status.ErrorUnknown)));
        }

        [Fact]
        public void AServerRefusalShowsItsMessageAndASuspendedUserIsBad()
        {
            Launch();
            Launch();
            // Collection is entered after the relaunch, and the user id the server knows is read
            // from the save.
            Singleton<App.Manager.SceneManager>.Instance.Change("Collection", true);
            Engine.Run(1f);
            var id = int.Parse(SaveManager.Instance.Gacha.UserId);

            // The server refuses Gacha(1, null) here, and its refusal text appears inside the
            // Error popup's generic message.
            ObserverExtensions.Subscribe(Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.Gacha(1, null)));
            Engine.Run(1f);
            Assert.Equal("通信エラーが発生しました（not enough gold tickets）", TextOf("UIManager(Clone)/Error/Root/_TextMessage"));
            Tap("UIManager(Clone)/Error/Root/ButtonCancel");
            // After cancelling the error, Collection is entered again so the next request starts
            // from a fresh scene.
            Singleton<App.Manager.SceneManager>.Instance.Change("Collection", true);
            Engine.Run(1f);

            // Once the server marks the user suspended, an unrelated request such as Medal fails
            // with detail 5.
            Server.SetUserStatus(id, "suspended");
            ObserverExtensions.Subscribe(Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.Medal()));
            Engine.Run(1f);
            Assert.Equal("通信エラーが発生しました（5）", TextOf("UIManager(Clone)/Error/Root/_TextMessage"));
        }

        [Fact]
        public void DailyChecksPassOncePerCalendarDay()
        {
            var login = new SaveManager.LoginBonusData();
            var campaign = new SaveManager.CampaignData();
            // Starting at 23:59, a check 30 seconds later is the same day and fails. Two minutes
            // later is December 16 and passes. A month after that is January 16, the same day
            // number, and still passes, so the check compares whole dates.
            var day = new DateTime(2026, 12, 15, 23, 59, 0);
            Assert.True(login.Check(day) && campaign.Check(day));
            Assert.False(login.Check(day.AddSeconds(30)) || campaign.Check(day.AddSeconds(30)));
            Assert.True(login.Check(day.AddMinutes(2)) && campaign.Check(day.AddMinutes(2)));
            Assert.True(login.Check(day.AddMonths(1).AddMinutes(2)));
        }

        [Fact]
        public void AnUnclaimedPrizeIsInTimeForADayOfServerTime()
        {
            Launch();
            // A TimeManager is added by hand and stepped once so that NowTime can be read.
            new GameObject(nameof(TimeManager)).AddComponent<TimeManager>();
            Engine.Step();
            // Exactly 86400 seconds (one day) after the saved time is still in time; one second
            // more is not.
            var prize = new SaveManager.NotAcceptedData { Ticks = new TimerUnit(TimeManager.Instance.NowTime).Save() };
            Assert.True(prize.IsInTime(TimeManager.Instance.NowTime + 86400));
            Assert.False(prize.IsInTime(TimeManager.Instance.NowTime + 86401));
        }

        [Fact]
        public void MaskedTicketCountsSurviveASave()
        {
            Launch();
            var gacha = SaveManager.Instance.Gacha;
            (gacha.TicketGold, gacha.TicketPlatinum, gacha.RaphaelMedal) = (3, 2, 9);
            SaveManager.Instance.Save();

            Launch();
            gacha = SaveManager.Instance.Gacha;
            Assert.Equal((3, 2, 9), (gacha.TicketGold, gacha.TicketPlatinum, gacha.RaphaelMedal));
        }
    }
}
