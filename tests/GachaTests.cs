/*
 * End-to-end tests of the gacha, bonus and menu flows. Each test boots the game through GameTest,
 * drives it with taps and timed engine runs, and checks what the screen shows against two sources:
 * the save (SaveManager.Instance.Gacha) and what the test server holds for the user. Enter
 * prepares a save, relaunches, and walks Top, then Menu, then a scene, waiting out the network
 * start with Prepared. Draw, CollectAll and Relaunch are the steps the tests combine.
 * Server.ForceNextDraws fixes the prizes before a draw so each popup's name can be asserted, and
 * every test ends by asserting that no error or exception was logged.
 */
using System.Linq;
using LansaNo.App.Collection;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Presenter;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Data;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    public class GachaTests : GameTest
    {
        /// <summary>
        /// Read afresh on each access, so after a Launch it gives the gacha data of whatever
        /// SaveManager.Instance is then.
        /// </summary>
        static SaveManager.GachaData Gacha => SaveManager.Instance.Gacha;

        /// <summary>
        /// int.Parse throws on a missing or non-numeric id, so the tests read it only after Enter
        /// has reached a prepared scene.
        /// </summary>
        int UserId => int.Parse(Gacha.UserId);

        /// <summary>
        /// Returns the first instance whose IsShow is true, or null. Instances that exist but are
        /// hidden are skipped, so NotNull and Null asserts test visibility rather than existence.
        /// </summary>
        static T Shown<T>() where T : UIBase => Object.FindObjectsOfType<T>().FirstOrDefault(x => x.IsShow);

        /// <summary>
        /// GameObject.Find sees only active objects, so a missing object and an inactive one both
        /// give null here. Comparing with true turns the nullable result into false for both.
        /// </summary>
        static bool Active(string path) => GameObject.Find(path)?.activeInHierarchy == true;

        /// <summary>
        /// A launch to Top with the first gacha visit done (unless not) and the given gold bought
        /// offline; then Top's start button to Menu and Menu's button to its scene.
        /// </summary>
        void Enter(string button, bool visited = true, int gold = 0)
        {
            // The first launch creates a save in the test folder, so the fields below are set on
            // loaded data. The second launch then boots from the edited save.
            Launch();
            Gacha.IsGachaVisited = visited;
            // The unlock step follows the visit flag: an unvisited save has only the gacha
            // unlocked, which is the first-visit path, and a visited one has everything unlocked.
            SaveManager.Instance.Config.MenuProcess = visited ? SaveManager.MenuProcessType.UnLockedAll : SaveManager.MenuProcessType.UnLockedGacha;
            // Gold bought offline. With gold: 11, DrawsSpendGold expects the server and the save
            // to agree on 10 after one draw, so this amount has reached the server by then.
            Gacha.TicketGoldAdd = gold;
            // Writes the edits out so the next Launch reads them.
            SaveManager.Instance.Save();
            Launch();
            Tap("_BtnStart");
            // Cleared just before entering, so Prepared waits for a "preparedScene" logged by this
            // entry and not by an earlier one.
            Logs.Clear();
            Tap(button, 1f);
            // An unvisited entry is not waited on here: the first visit draws before the network
            // start, and that test calls Prepared itself after the popup closes.
            if (visited) Prepared();
        }

        /// <summary>
        /// A relaunch to Top, with the server's clock at the time the game's own clock has reached
        /// (the frames outrun the wall clock), so that the times the game saved lie behind it, as on a device.
        /// </summary>
        void Relaunch()
        {
            // The game's clock is read before the relaunch, and the server's clock is pinned to
            // that one instant. Times the game saved then lie at or before the server's now.
            var later = LansaNo.App.Network.TimeManager.Instance.NowDateTime;
            Server.Clock = () => later;
            Launch();
            Tap("_BtnStart");
        }

        /// <summary>Closes the popups the network start opens, as a player would, until the scene is prepared.</summary>
        void Prepared()
        {
            // At most 40 rounds of half a second each, plus tap time. If "preparedScene" never
            // appears, the assert after the loop fails the test.
            for (var i = 0; i < 40 && !Logs.Contains("preparedScene"); i++)
            {
                // Any shown UIBase other than Connection counts as a popup to dismiss.
                var popup = Object.FindObjectsOfType<UIBase>().FirstOrDefault(x => x.IsShow && !(x is Connection));
                // A login bonus popup is closed by tapping the popup itself, and any other popup
                // by its ButtonClose child. Tap asserts success, so a popup without that child
                // fails the test.
                if (popup != null) Tap(popup is LoginBonusPresenter ? popup.gameObject : popup.gameObject.FindEx("ButtonClose"), 0.1f);
                Engine.Run(0.5f);
            }
            Assert.Contains("preparedScene", Logs);
        }

        /// <summary>Opens the draw menu from the machine and presses the button for one or ten.</summary>
        static void Draw(string button)
        {
            // The machine opens the draw menu. The one-second run after the button lets the draw
            // begin before the caller goes on.
            Tap("_BtnGachaRoot");
            Tap(button, 1f);
        }

        /// <summary>The bonus tickets on show.</summary>
        static int Tickets => Object.FindObjectsOfType<App.Bonus.BonusTicket>().Count(x => x.IsShow);

        /// <summary>Taps the tickets on show, one by one, and says how many.</summary>
        static int CollectAll()
        {
            // The count is taken first because each tap removes a ticket and Tickets falls. Each
            // tap finds the next object named "Ticket" by name.
            var count = Tickets;
            for (var i = 0; i < count; i++)
            {
                Tap("Ticket", 0.1f);
            }
            return count;
        }

        /// <summary>
        /// True if any AudioSource on the sound manager is playing a clip whose name equals the
        /// enum value's name.
        /// </summary>
        static bool Playing(SoundManager.Se se) => SoundManager.Instance.GetComponents<AudioSource>().Any(x => x.isPlaying && x.clip.name == se.ToString());

        /// <summary>
        /// On the first visit the ten-draw gives the fixed voice image, and the only server request
        /// before the popup closes is the version check. Closing the popup marks the visit, moves
        /// the menu to UnLockedBonus and records the prize as got but not waiting to be claimed.
        /// Only then does the network start run, including post_login.
        /// </summary>
        [Fact]
        public void FirstVisitDrawsTheFixedVoiceImageWithoutTheServerThenSavesAndReloads()
        {
            Enter("_BtnGacha", visited: false);
            Assert.Equal("Gacha", ActiveScene);
            Assert.NotNull(Shown<FirstVisitedPresenter>());
            // Dismisses the first-visit popup before the machine can be tapped.
            Tap("ButtonClose");

            Draw("_BtnGacha10");
            Engine.Run(2f);
            // A tap on the Gacha object after the capsule run brings up the result popup.
            Tap("Gacha");
            Assert.NotNull(Shown<GachaResultPopup>());
            Assert.Equal(PresentAssetsUtil.GetName(Define.FixedVoiceImageCode), TextOf("Popups/GachaResultPopup/Root/_TextName"));
            Assert.Equal(Define.FixedVoiceImageCode, GameObject.Find("Popups/GachaResultPopup/Root/_ImageItem").GetComponent<Image>().sprite.name);
            // Everything up to here ran on the device: the server has seen nothing but the version
            // check.
            Assert.DoesNotContain(Server.Requests, x => x != "get_version_checks");

            Tap("ButtonClose", 1f);
            Assert.True(Gacha.IsGachaVisited);
            Assert.Equal(SaveManager.MenuProcessType.UnLockedBonus, SaveManager.Instance.Config.MenuProcess);
            Assert.Contains(Define.FixedVoiceImageCode, Gacha.GotPresents);
            Assert.Empty(Gacha.NotAccepted);
            // The network start begins only after the popup closes, so Prepared is called here and
            // not in Enter.
            Prepared();
            Assert.Equal("Gacha", ActiveScene);
            Assert.Contains("post_login", Server.Requests);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Starting with 11 gold, a one-draw costs 1 (11 to 10) and a ten-draw costs 10 (10 to 0),
        /// on the server and in the save alike. Goods wait to be claimed, and a prize got before is
        /// not flagged new. With no gold left, a further draw shows the ticket error and sends no
        /// request.
        /// </summary>
        [Fact]
        public void DrawsSpendGoldShowEachPrizeAndKeepItAsUnclaimedAndGot()
        {
            Enter("_BtnGacha", gold: 11);
            // Fixes the server's next draw results, in order.
            Server.ForceNextDraws("goods_0002");
            Draw("_BtnGacha1");
            Engine.Run(2f);
            Tap("Gacha");
            Assert.Equal("斧に敗れたマスク1", TextOf("Popups/GachaResultPopup/Root/_TextName"));
            // A goods prize shows the claim button, and the voice image later does not.
            Assert.True(Active("Popups/GachaResultPopup/Root/_BtnGoods"));
            Tap("ButtonClose", 1f);
            // Server-side and saved gold are compared in one tuple: 11 - 1 = 10 on both.
            Assert.Equal((10, 10), (Server.GetTickets(UserId).Gold, Gacha.TicketGold));
            // The effect's stars, turned off with it, twinkle no more.
            var stars = Object.FindObjectOfType<EffectGacha>().GetComponentsInChildren<EffectGachaStar>(true).Select(x => x.transform.Find("_Star")).ToList();
            // Scales are sampled after a 2-second run and compared 3 seconds later. Any twinkle
            // would change a localScale in between.
            Engine.Run(2f);
            var still = stars.Select(x => x.localScale).ToList();
            Engine.Run(3f);
            Assert.Equal(still, stars.Select(x => x.localScale));
            // The goods just drawn waits to be claimed.
            Assert.Equal(new[] { "goods_0002" }, Gacha.NotAccepted.Select(x => x.Code));
            Assert.Contains("goods_0002", Gacha.GotPresents);

            // Ten results in order: a voice image not yet got, goods_0002 already got in the
            // one-draw above, then eight blanks. The eight blanks match the eight medals asserted
            // below.
            Server.ForceNextDraws(new[] { "voiceimage_0002", "goods_0002" }.Concat(Enumerable.Repeat("blank", 8)).ToArray());
            Draw("_BtnGacha10");
            Engine.Run(2f);
            // Only capsules under a parent whose name starts with "Gacha10" are counted, and all
            // ten must have an upper sprite.
            var capsules = Object.FindObjectsOfType<CapsuleGacha>().Where(x => x.transform.parent.name.StartsWith("Gacha10"));
            Assert.Equal(10, capsules.Count(x => x.transform.Find("_ImageUpper").GetComponent<Image>().sprite != null));
            Engine.Run(4f);
            // The new flags for items 1 to 10. Only item 1 is new, since goods_0002 is already in
            // GotPresents and blanks are never flagged.
            var news = Enumerable.Range(1, 10).Select(i => Active($"Gacha/_Result10/GachaResult10Item{i}/_IconNew")).ToList();
            Assert.Equal(new[] { true, false }, news.Take(2));
            Assert.DoesNotContain(true, news.Skip(2));
            // The result popups come one at a time, the goods before the voice image, and no popup
            // is shown for a blank: two closes end the draw.
            Tap("Gacha");
            Assert.Equal("斧に敗れたマスク1", TextOf("Popups/GachaResultPopup/Root/_TextName"));
            Tap("ButtonClose", 1f);
            Assert.Equal("ガソスタの女店員…", TextOf("Popups/GachaResultPopup/Root/_TextName"));
            Assert.False(Active("Popups/GachaResultPopup/Root/_BtnGoods"));
            Tap("ButtonClose", 1f);
            // 10 - 10 leaves no gold on either side.
            Assert.Equal((0, 0), (Server.GetTickets(UserId).Gold, Gacha.TicketGold));
            Assert.Equal((8, 8), (Server.GetMedals(UserId), Gacha.RaphaelMedal));
            Assert.Equal(3, Gacha.NotAccepted.Count);
            Assert.Contains("voiceimage_0002", Gacha.GotPresents);

            // With no gold, the one-draw shows TicketErrorPresenter and the request count stays
            // unchanged, so the check happens on the device.
            var requests = Server.Requests.Count;
            Draw("_BtnGacha1");
            Assert.NotNull(Shown<TicketErrorPresenter>());
            Assert.Equal(requests, Server.Requests.Count);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// A drawn goods left unclaimed is listed again on the next launch. Closing that list goes
        /// into Gacha with the goods' result popup, and the popup's button opens a web form
        /// carrying the user and capsule ids. The page's "success" then "close" clears the claim
        /// and the popup.
        /// </summary>
        [Fact]
        public void UnclaimedGoodsAreShownAgainOnEntryAndTheirFormClaimsThem()
        {
            Enter("_BtnGacha", gold: 1);
            Server.ForceNextDraws("goods_0006");
            Draw("_BtnGacha1");
            Engine.Run(2f);
            Tap("Gacha");
            Tap("ButtonClose", 1f);
            // Assert.Single returns the only entry, and its Id is the capsule id the form's URL
            // must end with.
            var prize = Assert.Single(Gacha.NotAccepted);

            // After this relaunch the unclaimed list shows without a tap on start, and closing it
            // leads straight to Gacha.
            Launch(2f);
            Assert.NotNull(Shown<NotAcceptedPresenter>());
            Tap("ButtonClose", 3f);
            Assert.Equal("Gacha", ActiveScene);
            Assert.Equal("マクシム愛用タオル", TextOf("Popups/GachaResultPopup/Root/_TextName"));
            Tap("_BtnGoods");
            var page = Object.FindObjectOfType<WebViewObject>();
            // The query must end with mode, user_id and capsule_id, in that order.
            Assert.EndsWith($"mode=application_delivery_for_goods&user_id={UserId}&capsule_id={prize.Id}", page.LoadedUrls.Last());
            Assert.True(page.Visible);
            // The page's messages arrive in this order: success first, then close.
            page.Receive("success");
            page.Receive("close");
            Engine.Run(1f);
            Assert.Null(Shown<GachaResultPopup>());
            Assert.Empty(Gacha.NotAccepted);
            // The network start still has to finish after the form closes.
            Prepared();
            Assert.Empty(Errors);
        }

        /// <summary>
        /// The menu unlocks step by step, and each button leads to its scene. A failed request from
        /// Collection and a maintenance notice in Bonus both come back to Menu.
        /// </summary>
        [Fact]
        public void MenuUnlocksStepByStepLeadsToEachSceneAndIsWhereErrorsAndMaintenanceGo()
        {
            Launch();
            // Booted twice, as Enter does, so the second launch reads a saved state. A fresh save
            // shows only the gacha button.
            Launch();
            Tap("_BtnStart");
            Assert.Equal("Menu", ActiveScene);
            Assert.Equal((true, false, false), (Active("Menu/_BtnGacha"), Active("Menu/_BtnBonus"), Active("Menu/_BtnPresent")));
            // Going back unloads Menu rather than leaving it loaded.
            Tap("_BtnBack");
            Assert.Equal("Top", ActiveScene);
            Assert.False(IsLoaded("Menu"));

            // Set in memory only: the next Menu entry reads it, and the bonus button starts
            // animated.
            SaveManager.Instance.Config.MenuProcess = SaveManager.MenuProcessType.UnLockedBonus;
            Tap("_BtnStart");
            Assert.Equal((true, true, true), (Active("Menu/_BtnGacha"), Active("Menu/_BtnBonus"), Active("Menu/_BtnPresent")));
            Assert.True(GameObject.Find("Menu/_BtnBonus").GetComponent<Animator>().enabled);
            Tap("_BtnSelect");
            Assert.Equal("Select", ActiveScene);

            Launch();
            // After the next launch the save holds UnLockedAll, and the bonus button's Animator is
            // off.
            Assert.Equal(SaveManager.MenuProcessType.UnLockedAll, SaveManager.Instance.Config.MenuProcess);
            Tap("_BtnStart");
            Assert.Equal((true, true), (Active("Menu/_BtnBonus"), Active("Menu/_BtnPresent")));
            Assert.False(GameObject.Find("Menu/_BtnBonus").GetComponent<Animator>().enabled);
            // With the server stopped, Present still opens Collection. Cancelling after the failed
            // request returns to Menu.
            Server.Stop();
            Tap("_BtnPresent", 2f);
            Assert.Equal("Collection", ActiveScene);
            Tap("ButtonCancel");
            Assert.Equal("Menu", ActiveScene);

            Server.Start();
            // With a maintenance message set, Bonus still loads, and _BtnCenter then leads back to
            // Menu.
            Server.MaintenanceMessage = "Back at noon";
            Tap("_BtnBonus", 2f);
            Assert.Equal("Bonus", ActiveScene);
            Tap("_BtnCenter");
            Assert.Equal("Menu", ActiveScene);

            // Clearing the message lets Gacha open normally.
            Server.MaintenanceMessage = null;
            Tap("_BtnGacha");
            Assert.Equal("Gacha", ActiveScene);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Tickets show up one per interval, ten at most, and each pick adds one local normal
        /// ticket. Every tenth pick sends ten to the server. Unsent picks survive a relaunch,
        /// reaching the exchange amount turns normal tickets into a gold ticket, and enough picks
        /// bring an interstitial ad.
        /// </summary>
        [Fact]
        public void BonusTicketsAppearOverTimeAreCollectedSentByTenAndExchangedForGold()
        {
            var data = Host.Game.Asset<DataBonus>();
            Enter("_BtnBonus");
            Assert.NotNull(Shown<FirstVisitedPresenter>());
            Tap("ButtonClose");
            // Entering starts the field with FirstSetNum tickets.
            Assert.Equal(data.FirstSetNum, Tickets);
            Tap("Ticket", 0.1f);
            Assert.True(Playing(SoundManager.Se.BonusTicket));
            // picked counts every ticket tapped: the one above plus all that CollectAll took.
            var picked = 1 + CollectAll();
            Engine.Run(data.IntervalGenerateSec);
            Assert.Equal(1, Tickets);
            Engine.Run(data.IntervalGenerateSec * 10);
            // One ticket plus ten more intervals gives 10, not 11, so no more than ten are on
            // show.
            Assert.Equal(10, Tickets);

            // The server's normal count after login, the base for the sums below.
            var login = Server.GetTickets(UserId).Normal;
            // Each tap adds one to TicketNormalAdd only, so the server's count stays at login
            // until nine are pending.
            for (; Gacha.TicketNormalAdd < 9; picked++) Tap("Ticket", 0.1f);
            Assert.Equal(login, Server.GetTickets(UserId).Normal);
            // The tenth pick sends the batch: server and saved normal both rise by 10, and the
            // pending count returns to 0.
            Tap("Ticket", 1f);
            Assert.Equal((login + 10, login + 10, 0), (Server.GetTickets(UserId).Normal, Gacha.TicketNormal, Gacha.TicketNormalAdd));
            picked += 1 + CollectAll();
            Relaunch();
            // Raw is the server's value (login + 10), and Add the picks not yet sent (picked -
            // 10). TicketNormal is their sum, so with login 5 and picked 14 it would be 15 + 4 =
            // 19.
            Assert.Equal((login + 10, picked - 10), (Gacha.TicketNormalRaw, Gacha.TicketNormalAdd));
            Assert.Equal(login + picked, Gacha.TicketNormal);

            // Adds just enough normal tickets on the server that the pick at the tap below sets
            // off the exchange. After it, both sides show no normal tickets and one gold.
            Server.AddTickets(UserId, data.ExchangeNormalToGoldNum - login - picked, 0, 0);
            Tap("_BtnBonus", 1f);
            Prepared();
            // No tickets show on entry until an interval has passed.
            Assert.Equal(0, Tickets);
            Engine.Run(data.IntervalGenerateSec);
            Tap("Ticket", 0.1f);
            Assert.True(Playing(SoundManager.Se.BonusExchange));
            Engine.Run(0.5f);
            Assert.Equal((0, 1), (Server.GetTickets(UserId).Normal, Server.GetTickets(UserId).Gold));
            Assert.Equal((0, 1), (Gacha.TicketNormal, Gacha.TicketGold));
            Engine.Run(1.5f);
            Assert.True(Active("Bonus/BonusTicketController/_EffectExp"));

            var interstitials = IronSource.Agent.InterstitialsShown;
            // The increment in the initializer counts the exchange pick above. The loop refills
            // the field whenever it empties and stops once an interstitial is counted, or at 60
            // picks.
            for (picked++; IronSource.Agent.InterstitialsShown == interstitials && picked < 60; picked++)
            {
                if (Tickets == 0) Engine.Run(data.IntervalGenerateSec * 10);
                Tap("Ticket", 0.1f);
            }
            // The ad must come only after the configured number of picks, and before the loop's
            // cap.
            Assert.InRange(picked, Host.Game.Asset<DataSystem>().AdInterstitialBonusCount, 59);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// A rewarded video starts a fever that shows a countdown and spawns tickets every
        /// IntervalGenerateFeverSec. The fever survives a relaunch and ends when its time runs out,
        /// making the button usable again.
        /// </summary>
        [Fact]
        public void ARewardedVideoStartsAFeverThatSpeedsTicketsUpCountsDownAndEndsOnTime()
        {
            var data = Host.Game.Asset<DataBonus>();
            Enter("_BtnBonus");
            Tap("ButtonClose");
            var button = GameObject.Find("Bonus/FeverPresenter/Root/_Button").GetComponent<Button>();
            // Before the fever the button is usable and the disabled look is shown.
            Assert.True(button.interactable && Active("Bonus/FeverPresenter/Root/_Disable"));
            Tap(button.gameObject, 2f);
            Assert.True(Active("Bonus/FeverPresenter/Root/_ActiveInFever"));
            Assert.False(button.enabled);
            // The countdown shows minutes and seconds.
            Assert.Equal("00:59", TextOf("Bonus/FeverPresenter/Root/_TextSec"));
            Engine.Run(data.IntervalGenerateFeverSec);
            // One fever interval adds one ticket to the starting set.
            Assert.Equal(data.FirstSetNum + 1, Tickets);

            Relaunch();
            Tap("_BtnBonus", 1f);
            Prepared();
            Assert.True(Active("Bonus/FeverPresenter/Root/_ActiveInFever"));
            // Prefixing "00:" makes TimeSpan.Parse read the text as hours:minutes:seconds. For
            // example, "00:42" becomes "00:00:42", which is 42 seconds.
            var left = (int)System.TimeSpan.Parse("00:" + TextOf("Bonus/FeverPresenter/Root/_TextSec")).TotalSeconds;
            // 0.1 s before the end the fever is still on, and 1.2 s later it has ended.
            Engine.Run(left - 0.1f);
            Assert.True(Active("Bonus/FeverPresenter/Root/_ActiveInFever"));
            Engine.Run(1.2f);
            Assert.True(Active("Bonus/FeverPresenter/Root/_Disable"));
            // The button is looked up again because the relaunch rebuilt the scene, and the
            // earlier reference belongs to the old one.
            Assert.True(GameObject.Find("Bonus/FeverPresenter/Root/_Button").GetComponent<Button>().IsInteractable());
            Assert.Empty(Errors);
        }

        [Fact]
        public void AFeverLeftForMenuAndEnteredAgainInOneLaunchGoesOnFromTheTimeLeft()
        {
            Enter("_BtnBonus");
            Tap("ButtonClose");
            // Twenty seconds into the fever, the remaining time is read.
            Tap("Bonus/FeverPresenter/Root/_Button", 20f);
            var left = System.TimeSpan.Parse("00:" + TextOf("Bonus/FeverPresenter/Root/_TextSec"));
            // Nine pending picks make the next tap send ten. With the server stopped that request
            // fails, and cancelling returns to Menu.
            Gacha.TicketNormalAdd = 9;
            Server.Stop();
            Tap("Ticket", 1f);
            Tap("ButtonCancel");
            Assert.Equal("Menu", ActiveScene);

            Server.Start();
            Tap("_BtnBonus", 1f);
            Prepared();
            // On re-entry the time left lies within 4 s below what was shown when leaving. The
            // fever kept counting while in Menu and did not restart.
            Assert.InRange(System.TimeSpan.Parse("00:" + TextOf("Bonus/FeverPresenter/Root/_TextSec")), left - System.TimeSpan.FromSeconds(4), left);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Without the subscription, one fever interval adds no ticket and the VIP mark stays
        /// hidden. Once the store holds the subscription, the VIP stream turns true and the same
        /// elapsed time yields one more ticket.
        /// </summary>
        [Fact]
        public void TheVipRateAppliesOnlyOnceTheStoreHasTheSubscription()
        {
            var data = Host.Game.Asset<DataBonus>();
            Enter("_BtnBonus");
            Tap("ButtonClose");
            var vip = GameObject.FindWithTag("Vip").GetComponent<App.Bonus.Vip>();
            // Starts true, so the false asserted below proves the stream pushed a value.
            var isVip = true;
            vip.OnStreamVip().Subscribe(x => isVip = x);
            Engine.Run(data.IntervalGenerateFeverSec);
            Assert.False(isVip);
            Assert.False(Active("Bonus/FeverPresenter/Root/_ActiveVip"));
            Assert.Equal(data.FirstSetNum, Tickets);

            // Buying the subscription through the codeless IAP listener is what turns VIP on.
            UnityEngine.Purchasing.CodelessIAPStoreListener.Instance.Purchase(UnityEngine.Purchasing.CodelessIAPStoreListener.SubscriptionId);
            Engine.Run(0.1f);
            Assert.True(isVip);
            Assert.True(Active("Bonus/FeverPresenter/Root/_ActiveVip"));
            Assert.Equal(data.FirstSetNum + 1, Tickets);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheDebugPurchasePanelPostsItsGoldTickets()
        {
            Enter("_BtnGacha");
            // transform.Find also finds inactive children, unlike GameObject.Find. The panel
            // starts off.
            var panel = GameObject.Find("Gacha").transform.Find(nameof(PurchaseItem)).gameObject;
            Assert.False(panel.activeSelf);
            panel.SetActive(true);
            // One frame lets the panel's components start before the tap.
            Engine.Step();
            Tap("ButtonPurchase", 1f);
            // The purchase posts 10 gold tickets, and the server and save agree.
            Assert.Equal((10, 10), (Server.GetTickets(UserId).Gold, Gacha.TicketGold));
            Assert.Empty(Errors);
        }
    }
}
