/*
 * Typed front end over SoundSystem: enum-based BGM and SE calls are cast to int and forwarded to
 * the base. The mute flag is stored in PlayerPrefs under "Mute". Awake applies the SE and BGM
 * switches saved in SaveManager, then the saved mute state. PlaySe can remap an effect through the
 * _Random table; as declared the table is empty, so every effect plays as given.
 */
using System.Linq;
using UnityEngine;
using LansaNo.Core;
using LansaNo.Utility;

namespace LansaNo.App.Manager
{
    /// <summary>
    /// サウンド管理
    /// </summary>
    [DisallowMultipleComponent]
    public class SoundManager : SoundSystem
    {
        public enum Bgm
        {
            None = -1,
            Top,
            Menu,
            Game1,
            Clear
        }

        public enum Se
        {
            Decide,
            Cancel,
            VcStage,
            VcGameover1,
            VcRetry1,
            VcClear1,
            VcPause,
            VcGiveup1,
            Jump,
            Coin,
            Die,
            GetMushroom,
            GetStar,
            EnterPipe,
            AttackWeak,
            AttackStrong,
            Switch,
            Chicken,
            Save,
            DieEnemy1,
            DieEnemy2,

            /// <summary>
            /// The explicit 45 skips the numbers in between, and BonusTicket follows as 46. The
            /// base receives these ints, so reordering the members changes which sound plays.
            /// </summary>
            BonusExchange = 45,
            BonusTicket,
        }

        /// <summary>
        /// One ConvertRandom entry: Se is the first of Count consecutive variant members.
        /// </summary>
        class RandomSe
        {
            public Se Se { get; set; }
            public int Count { get; set; }
        }

        readonly RandomSe[] _Random = new RandomSe[0];

        public bool Mute { get; private set; }

        const string KeyMute = "Mute";

        /// <summary>
        /// 取得
        /// </summary>
        public static new SoundManager Instance
        {
            // Casts the shared SoundSystem singleton; the cast throws if that instance is some
            // other SoundSystem subclass.
            get { return (SoundManager) Singleton<SoundSystem>.Instance; }
        }

        /// <summary>
        /// 起床時
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            SetSoundSetting(SaveManager.Instance.Config.IsSe, SaveManager.Instance.Config.IsBgm);
            // A missing key reads as 0, which means unmuted.
            Mute = PlayerPrefs.GetInt(KeyMute, 0) != 0;
            SoundMute(this.Mute);
        }

        /// <summary>
        /// サウンドをミュート
        /// </summary>
        public void SoundMute()
        {
            // Flips the flag, saves it at once, then applies it.
            Mute = !Mute;
            PlayerPrefs.SetInt(KeyMute, Mute ? 1 : 0);
            PlayerPrefs.Save();
            SoundMute(this.Mute);
        }

        protected override void UpdateBgm()
        {
            base.UpdateBgm();
        }

        protected override void UpdateSe()
        {
            base.UpdateSe();
        }

        /// <summary>
        /// BGM 再生
        /// </summary>
        /// <param name="id">BGM ID</param>
        /// <param name="time">フェード時間</param>
        public void PlayBgm(Bgm id, float time = 1.0f)
        {
            PlayBgm((int) id, time);
        }

        /// <summary>
        /// BGM 停止
        /// </summary>
        /// <param name="id">BGM ID</param>
        /// <param name="time">フェード時間</param>
        public void StopBgm(Bgm id, float time = 1.0f)
        {
            StopBgm((int) id, time);
        }

        /// <summary>
        /// SE 再生
        /// </summary>
        /// <param name="id">SE ID</param>
        public int PlaySe(Se id)
        {
            id = ConvertRandom(id);
            return PlaySe((int) id);
        }

        /// <summary>
        /// SE 停止
        /// </summary>
        /// <param name="id">SE ID</param>
        /// <param name="index">識別索引</param>
        public void StopSe(Se id, int index)
        {
            StopSe((int) id, index);
        }

        /// <summary>
        /// SE 再生中かどうか
        /// </summary>
        /// <param name="id">SE ID</param>
        /// <param name="index">識別索引</param>
        public bool IsPlayingSe(Se id, int index)
        {
            return IsPlayingSe((int) id, index);
        }

        Se ConvertRandom(Se type)
        {
            if (_Random.Any(x => x.Se == type))
            {
                // Adds GetRandom(Count) to the id, so the variants must be the enum members that
                // directly follow Se.
                type += Utility.Utility.GetRandom(_Random.FirstOrDefault(x => x.Se == type).Count);
            }
            return type;
        }
    }
}
