/*
 * Runs the app against a simulated game server and covers connecting on a scene change, logging in
 * once, sending tickets earned offline, errors and maintenance, the daily login bonus, campaigns,
 * the prize collection, tabs, server time, the version check and the in-app web pages. Most tests
 * launch to Top, enter the Collection scene with Enter, and then use CloseAll to tap through
 * whatever popups appear until the scene logs that it is prepared; each popup seen is recorded in
 * _Seen. The server's clock, stock and user state are set before a step, and the requests, the
 * save and the popups are checked afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LansaNo.App.Collection;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Presenter;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Host;
using LansaNo.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    public class NetworkTests : GameTest
    {
        /// <summary>A Tuesday of the server's clock.</summary>
        static readonly DateTime Tuesday = new DateTime(2026, 12, 15, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>The popups seen by CloseAll, each with the texts it showed and its calendar days.</summary>
        readonly List<(string Name, string Texts, int Days)> _Seen = new List<(string, string, int)>();

        /// <summary>
        /// The server's id for this player, stored as a string in the gacha save and parsed so it
        /// can be compared with the server's integer ids.
        /// </summary>
        int UserId => int.Parse(SaveManager.Instance.Gacha.UserId);

        /// <summary>
        /// The first UI of type T that is showing, or null when none is.
        /// </summary>
        static T Open<T>() where T : UIBase => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(x => x.IsShow);

        /// <summary>A relaunch (to Top), then a change to the scene, which connects.</summary>
        void Enter(string scene, bool relaunch = true)
        {
            // Every caller has launched once already, so this launch finds a save and lands on
            // Top.
            if (relaunch)
            {
                Launch();
                Assert.Equal("Top", ActiveScene);
            }
            // Logs are cleared before the change so CloseAll only finds a "preparedScene" written
            // by this entry.
            Logs.Clear();
            Singleton<App.Manager.SceneManager>.Instance.Change(scene, true);
            // Four frames start the connection while its popup is still up for the test to check.
            Engine.Step(4);
        }

        /// <summary>Closes each popup that opens, as a player would, until the scene has started.</summary>
        void CloseAll()
        {
            _Seen.Clear();
            // At most 60 rounds of 0.5 s, which is thirty seconds of game time, before the
            // assertion below fails.
            for (var i = 0; i < 60 && !Logs.Contains("preparedScene"); i++)
            {
                // The connection popup is never tapped; OrderBy puts false before true, so any
                // other popup is handled before the login bonus calendar.
                var popup = UnityEngine.Object.FindObjectsOfType<UIBase>().Where(x => x.IsShow && !(x is Connection))
                    .OrderBy(x => x is LoginBonusPresenter).FirstOrDefault();
                // A popup is recorded only when its type differs from the last one recorded, so a
                // popup that takes several taps appears once.
                if (popup != null && (_Seen.Count == 0 || _Seen.Last().Name != popup.GetType().Name))
                {
                    // Texts joins every Text under the popup with "|"; Days counts its
                    // LoginBonusItem children, which is seven for a week's calendar.
                    _Seen.Add((popup.GetType().Name, string.Join("|", popup.GetComponentsInChildren<Text>().Select(x => x.text)),
                        popup.GetComponentsInChildren<LoginBonusItem>().Length));
                }
                // The calendar is tapped on its body; any other popup is closed by its ButtonClose
                // when that is active, and otherwise by a tap on the popup itself.
                var close = popup is LoginBonusPresenter ? null : popup?.gameObject.FindEx("ButtonClose");
                if (popup != null) Tap(close != null && close.activeInHierarchy ? close : popup.gameObject, 0.1f);
                Engine.Run(0.5f);
            }
            Assert.Contains("preparedScene", Logs);
        }

        [Fact]
        public void ConnectLogsInOnceSendsOfflineGoldAndStartsTheScene()
        {
            Launch();
            // Two gold tickets earned offline are saved so the next connect has something to send.
            SaveManager.Instance.Gacha.TicketGoldAdd = 2;
            SaveManager.Instance.Save();
            Enter("Collection");
            Assert.NotNull(Open<Connection>());

            CloseAll();
            var gacha = SaveManager.Instance.Gacha;
            Assert.Equal(UserId, Server.FindUserId(gacha.Guid));
            // After login the server and the save agree on 5 normal and 2 gold tickets, and the
            // offline count is back to 0.
            Assert.Equal((5, 2, 0), Server.GetTickets(UserId));
            Assert.Equal((5, 2, 0), (gacha.TicketNormal, gacha.TicketGold, gacha.TicketGoldAdd));
            Assert.Null(Open<Connection>());
            // The connect's requests in order, leaving out the version checks that Top makes.
            Assert.Equal(new[] { "post_login", "post_loginbonus_count", "post_tickets", "get_campaign", "get_presents", "get_loginbonus_lists" },
                Server.Requests.Where(x => x != "get_version_checks"));

            Enter("Collection");
            CloseAll();
            // A second entry connects again but does not log in again.
            Assert.Single(Server.Requests, "post_login");

            ApiResult medals = null;
            // A request sent directly through the connection manager completes within one second
            // with status OK.
            ObserverExtensions.Subscribe(Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.Medal()), x => medals = x);
            Engine.Run(1f);
            Assert.Equal(NetworkStatus.Status.OK, medals?.Status);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TicketCountsOfAKindTheReplyLacksAreZero()
        {
            const string json = "{\"tickets\":[{\"kind\":3,\"count\":4}]}";
            // The reply lists only kind 3; both data types map it to the third count and leave the
            // other two at 0, giving (0, 0, 4).
            var tickets = JsonUtility.FromJson<Api.TicketsData>(json);
            var capsules = JsonUtility.FromJson<Api.CapsuleData>(json);
            Assert.Equal((0, 0, 4), (tickets.NormalTicketNum, tickets.GoldTicketNum, tickets.GameTicketNum));
            Assert.Equal((0, 0, 4), (capsules.NormalTicketNum, capsules.GoldTicketNum, capsules.GameTicketNum));
        }

        [Fact]
        public void ErrorsOfferARetryMaintenanceGoesToMenuAndABannedUserIsTold()
        {
            Launch();
            // While the server is down, every request fails with the unknown code; the decide
            // button retries and the same error is shown again.
            Server.Stop();
            Enter("Collection");
            Engine.Run(1f);
            for (var retry = 0; retry < 2; retry++)
            {
                Assert.Equal("通信エラーが発生しました（unknown）", TextOf(ErrorText));
                Tap("ButtonDecide", 1f);
            }
            // Cancel gives up: the app goes to Menu and the connection popup is gone.
            Tap("ButtonCancel");
            Assert.Equal("Menu", ActiveScene);
            Assert.Null(Open<Connection>());

            // From Menu and without a relaunch, one retry still fails; then the server comes back
            // and the next retry gets through to login.
            Enter("Collection", relaunch: false);
            Engine.Run(1f);
            Tap("ButtonDecide", 1f);
            Server.Start();
            Tap("ButtonDecide");
            CloseAll();
            Assert.Equal(UserId, Server.FindUserId(SaveManager.Instance.Gacha.Guid));

            // The server's maintenance message is shown as it is, under a fixed title, and the
            // popup's single button leads to Menu.
            Server.MaintenanceMessage = "Back at noon";
            Enter("Collection");
            Engine.Run(1f);
            Assert.Equal("Back at noon", TextOf("UIManager(Clone)/MessagePopup/Root/_TextMessage"));
            Assert.Equal("メンテナンス中です", TextOf("UIManager(Clone)/MessagePopup/Root/_TextTitle"));
            Tap("_BtnCenter");
            Assert.Equal("Menu", ActiveScene);
            Assert.Null(Open<Connection>());

            Server.MaintenanceMessage = null;
            // A banned user gets the error popup with 6 as its code, and cancel leads to Menu.
            Server.SetUserStatus(UserId, "banned");
            Enter("Collection");
            Engine.Run(1f);
            Assert.Equal("通信エラーが発生しました（6）", TextOf(ErrorText));
            Tap("ButtonCancel");
            Assert.Equal("Menu", ActiveScene);
        }

        /// <summary>
        /// Path of the error popup's message text, whose part in parentheses holds the error code.
        /// </summary>
        const string ErrorText = "UIManager(Clone)/Error/Root/_TextMessage";

        [Fact]
        public void TheFirstConnectOfADayShowsTheCalendarAndTheRewardTheServerCredits()
        {
            // The server's clock is pinned so the login bonus day is known.
            Server.Clock = () => Tuesday;
            Launch();
            Enter("Collection");
            CloseAll();
            // The first connect of the day shows a seven-day calendar and a reward popup, and
            // leaves the save with a bonus count of 1 and 5 normal tickets.
            Assert.Equal(7, _Seen.First(x => x.Name == nameof(LoginBonusPresenter)).Days);
            var reward = _Seen.First(x => x.Name == nameof(LoginBonusGetPresenter)).Texts;
            Assert.Equal((1, 5), (SaveManager.Instance.LoginBonus.Count, SaveManager.Instance.Gacha.TicketNormal));

            // A second connect on the same day shows no calendar.
            Enter("Collection");
            CloseAll();
            Assert.DoesNotContain(_Seen, x => x.Name == nameof(LoginBonusPresenter));

            // The next day's connect shows a different reward, raises the count to 2 and leaves
            // one medal on the server.
            Server.Clock = () => Tuesday.AddDays(1);
            Enter("Collection");
            CloseAll();
            Assert.NotEqual(reward, _Seen.First(x => x.Name == nameof(LoginBonusGetPresenter)).Texts);
            Assert.Equal(2, SaveManager.Instance.LoginBonus.Count);
            Assert.Equal(1, Server.GetMedals(UserId));

            // On the Sunday the calendar still shows the week from that Monday to this Sunday.
            Server.Clock = () => Tuesday.AddDays(5);
            Enter("Collection");
            CloseAll();
            // Tuesday minus one day is that Monday and plus five days is the Sunday; the two are
            // joined with 〜 in the current culture's short date format.
            var week = $"{Tuesday.AddDays(-1).ToShortDateString()}〜{Tuesday.AddDays(5).ToShortDateString()}";
            Assert.Contains(week, _Seen.First(x => x.Name == nameof(LoginBonusPresenter)).Texts);
        }

        [Fact]
        public void ANewCampaignShowsOnceAndEnoughPlatinumOffersTheConsoleForm()
        {
            Server.Clock = () => Tuesday;
            Launch();
            Enter("Collection");
            CloseAll();

            // Campaign 7 needs one exchange, and the player is given one ticket of the third kind,
            // so the next day's connect can offer the form.
            Server.SetCampaign(7, "Console", "Win a console", 1);
            Server.ExchangeConsoleCount = 1;
            Server.AddTickets(UserId, 0, 0, 1);
            Server.Clock = () => Tuesday.AddDays(1);
            Enter("Collection");
            // Up to 20 rounds: the campaign popup is closed with its ButtonClose and any other
            // popup with a tap on it, until the get-game popup appears.
            for (var i = 0; i < 20 && Open<GetGamePresenter>() == null; i++)
            {
                var popup = UnityEngine.Object.FindObjectsOfType<UIBase>().FirstOrDefault(x => x.IsShow && !(x is Connection));
                if (popup is CampaignPresenter) Tap(popup.gameObject.FindEx("ButtonClose"));
                else if (popup != null) Tap(popup.gameObject);
                Engine.Run(0.5f);
            }
            // With one ticket held and an exchange count of 1, the count reads 1/1.
            Assert.Equal("1/1", TextOf("Popups/GetGamePresenter/Root/_TextNum"));
            // The negative button leads to a confirm popup, whose decide button opens the form in
            // the web view with the user's id in the query.
            Tap("_BtnNegative");
            Tap("Popups/GetGameConfirmPresenter/Root/ButtonDecide");
            var view = UnityEngine.Object.FindObjectOfType<WebViewObject>();
            Assert.Equal($"{Server.BaseUrl}content/?mode=application_delivery_for_console&user_id={UserId}", view.LoadedUrls.Last());
            Assert.True(view.Visible);
            // The page's success and close messages hide the web view and close the get-game
            // popup.
            view.Receive("success");
            view.Receive("close");
            Engine.Run(0.5f);
            Assert.Null(Open<GetGamePresenter>());
            Assert.False(view.Visible);

            // A campaign that has already been shown is not shown again on a later connect.
            Enter("Collection");
            CloseAll();
            Assert.DoesNotContain(_Seen, x => x.Name == nameof(CampaignPresenter));
        }

        [Fact]
        public void TheCollectionListsWhatIsOwnedAndOpensItsDetailWithTheVoiceAndTheShare()
        {
            Launch();
            Enter("Collection");
            CloseAll();
            // One gold ticket and a forced draw make the voice image the only owned item; the draw
            // gets one second before the re-entry rebuilds the list.
            Server.AddTickets(UserId, 0, 1, 0);
            Server.ForceNextDraws("voiceimage_0002");
            ObserverExtensions.Subscribe(Singleton<ApiManager>.Instance.Gacha(1, null));
            Engine.Run(1f);

            Enter("Collection");
            CloseAll();
            var items = UnityEngine.Object.FindObjectsOfType<CollectionItem>();
            Assert.NotEmpty(items);
            var owned = items.Single(x => x.Item.got_it);
            Assert.Equal("voiceimage_0002", owned.Item.code);
            // Every item that is not owned, not goods, not empty and not the fixed voice image
            // shows its lock.
            Assert.All(items.Where(x => !x.Item.got_it && !x.Item.IsGoods && !x.Item.empty && x.Item.code != App.Gacha.Define.FixedVoiceImageCode),
                x => Assert.True(x.transform.Find("_Lock").gameObject.activeSelf));

            // Tapping the unlocked face opens the detail popup with the item's name.
            Tap(owned.transform.Find("_Unlock").gameObject);
            Assert.Equal(owned.Item.name, TextOf("Popups/CollectionPresenter/Root/_TextName"));
            Tap("_BtnVoice");
            // The voice button plays the clip named after the item's code, and share opens a URL
            // whose text parameter is percent-encoded.
            Assert.True(SoundManager.Instance.IsPlayingVoice);
            Assert.Equal("voiceimage_0002", GameObject.Find("Popups/CollectionPresenter/Root/_AudioSource").GetComponent<AudioSource>().clip.name);
            Tap("_BtnShare");
            Assert.EndsWith("text=I%20got%20this%20prize%21", Application.OpenedUrls.Last());
            Assert.Empty(Errors);
        }

        [Fact]
        public void TabsShowTheContentOfTheTabChosen()
        {
            Launch();
            // Each tab holds an On child and an Off child, with the Off child holding the tab's
            // button; a content object of the same name holds a Page, and both On and Page carry
            // TabActive.
            var tabs = new GameObject("Tabs");
            var content = new Dictionary<string, GameObject>();
            foreach (var name in new[] { "Goods", "Voice" })
            {
                var tab = new GameObject(name, typeof(TabName));
                tab.transform.SetParent(tabs.transform);
                new GameObject("On", typeof(TabActive)).transform.SetParent(tab.transform);
                var off = new GameObject("Off", typeof(TabInactive));
                off.transform.SetParent(tab.transform);
                new GameObject("Button" + name, typeof(Image), typeof(Button)).transform.SetParent(off.transform);
                content[name] = new GameObject(name, typeof(TabContent));
                content[name].transform.SetParent(tabs.transform);
                new GameObject("Page", typeof(TabActive)).transform.SetParent(content[name].transform);
            }
            tabs.AddComponent<TabController>();
            // Two frames let the controller set up before any button is tapped.
            Engine.Step(2);

            // Tapping a tab's button shows only that tab's page and hides the other one.
            Tap("ButtonVoice");
            Assert.True(content["Voice"].transform.Find("Page").gameObject.activeSelf);
            Assert.False(content["Goods"].transform.Find("Page").gameObject.activeSelf);
            Tap("ButtonGoods");
            Assert.True(content["Goods"].transform.Find("Page").gameObject.activeSelf);
            Assert.False(content["Voice"].transform.Find("Page").gameObject.activeSelf);
        }

        [Fact]
        public void ServerTimeComesFromTheFirstReplyAndTopReleasesAPrizeUnclaimedFor24Hours()
        {
            // The server's clock runs 25 hours behind real time, so prizes drawn now look 25 hours
            // old once the clock is put back.
            Server.Clock = () => DateTime.UtcNow.AddHours(-25);
            Launch();
            Enter("Collection");
            CloseAll();
            // The app's current time follows the server's reply, here within two minutes of local
            // time minus 25 hours.
            Assert.InRange((TimeManager.Instance.NowDateTime - DateTime.Now.AddHours(-25)).TotalMinutes, -2, 2);
            Server.AddTickets(UserId, 0, 2, 0);
            Server.ForceNextDraws("goods_0001", "goods_0002");
            // Two gold tickets and two forced goods draws, each kept as a prize not yet accepted.
            ObserverExtensions.Subscribe(Singleton<ApiManager>.Instance.Gacha(2, x => x.ForEach(GachaUtility.AddNotAcceptedData)));
            Engine.Run(1f);
            var prizes = SaveManager.Instance.Gacha.NotAccepted.Select(x => x.Id).ToArray();
            Assert.Equal(2, prizes.Length);
            // The second prize is re-dated to one hour ago, so only the first is past 24 hours
            // once the clock returns to real time.
            SaveManager.Instance.Gacha.NotAccepted[1].Ticks = DateTime.Now.AddHours(-1).Ticks;
            SaveManager.Instance.Save();

            Server.Clock = () => DateTime.UtcNow;
            Launch();
            // Top cancels the expired prize on the server, keeps the other one and shows the
            // expiry popup.
            Engine.Run(2f);
            Assert.Equal(new[] { prizes[0] }, Server.GetCancelledCapsuleIds(UserId));
            Assert.Equal(new[] { prizes[1] }, SaveManager.Instance.Gacha.NotAccepted.Select(x => x.Id));
            Assert.Equal("受け取り期限切れ", TextOf("Popups/NotAcceptedPresenter/Root/_TextTitle"));
        }

        [Fact]
        public void TopChecksTheVersionOnceAndAnUpdateOpensTheStorePage()
        {
            // With IsCheckVersion false and the server at version 2, the launch to Top shows the
            // update message.
            App.Config.IsCheckVersion = false;
            Server.LatestAppVersion = 2;
            Launch();
            Launch();
            Engine.Run(1f);
            Assert.Equal("新しいバージョンがあります。アップデートしてください。", TextOf("UIManager(Clone)/MessagePopup/Root/_TextMessage"));
            Tap("_BtnCenter");
            // On Android the button opens the Android store page and the popup stays open; with
            // the platform set to iPhone it opens the iOS page.
            Assert.Equal($"{Server.BaseUrl}store/android", Application.OpenedUrls.Last());
            Assert.NotNull(Open<MessagePopup>());
            Application.platform = RuntimePlatform.IPhonePlayer;
            Tap("_BtnCenter");
            // The platform is set back at once so later steps run as Android again.
            Application.platform = RuntimePlatform.Android;
            Assert.Equal($"{Server.BaseUrl}store/ios", Application.OpenedUrls.Last());

            Launch();
            Engine.Run(1f);
            // A later launch to Top makes no second version request.
            Assert.Single(Server.Requests, "get_version_checks");
        }

        [Fact]
        public void WebviewButtonsOpenTheRulesInquiryAndLegalPagesAndCloseHidesThem()
        {
            Launch();
            Enter("Collection");
            CloseAll();
            Singleton<App.Manager.SceneManager>.Instance.Change("Menu");
            Engine.Run(1f);
            var view = UnityEngine.Object.FindObjectOfType<WebViewObject>();
            // Each menu button with the query its page should carry; the inquiry page also carries
            // the user id.
            foreach (var (button, page) in new[] { ("Tos", "mode=info&target=rules"), ("Inquiry", $"mode=inquiry&user_id={UserId}"),
                ("Nbosctl", "mode=info&target=notation_based_on_speified_commercial_transaction_law"),
                ("GoodsList", "mode=info&target=present_rates&gacha_id=1") })
            {
                Tap(button);
                Assert.Equal($"{Server.BaseUrl}content/?{page}", view.LoadedUrls.Last());
                Assert.True(view.Visible);
                // After each load the view is sent the same result script.
                Assert.Equal("javascript:void(giveMeResult());", view.Scripts.Last());

                // A close message from the page hides the view and loads the blank page.
                view.Receive("close");
                Assert.False(view.Visible);
                Assert.EndsWith("mode=info&target=blank", view.LoadedUrls.Last());
            }
        }
    }
}
