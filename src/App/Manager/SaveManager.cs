/*
 * Holds the persistent state as one SaveData object made of nested serializable sections, read
 * through accessors that fetch _SaveData on every call. The overrides are hooks for the base
 * SaveSystem: LoadJson replaces the whole SaveData from JSON with LitJson, and CompletedLoad fills
 * in a missing Guid and pads the stage list. Gacha counts are stored masked by a per-object
 * Protector and unmasked on every read. DataManager and Webview read the Game and Gacha sections.
 */
using UnityEngine;
using LansaNo.Core;
using LansaNo.Utility;
using LitJson;
using System.Security.Cryptography;
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using LansaNo.App.Network;
using LansaNo.App.Scene;

namespace LansaNo.App.Manager {
	[DisallowMultipleComponent]
    public class SaveManager : SaveSystem {
        public enum MenuProcessType {
            UnLockedGacha,
            UnLockedBonus,
            UnLockedAll
        };

        SaveData _SaveData = new SaveData();
        /// <summary>
        /// The field itself is returned, so after LoadJson replaces _SaveData the base class sees
        /// the new object.
        /// </summary>
        protected override SaveDataBase _AppData { get { return _SaveData; } }

        /// <summary>
        /// Back the public Stream* observables; a ReactiveProperty sends its current value to each
        /// new subscriber.
        /// </summary>
        ReactiveProperty<int> _StreamTicketNormal = new ReactiveProperty<int>();
        ReactiveProperty<int> _StreamTicketGold = new ReactiveProperty<int>();
        ReactiveProperty<int> _StreamTicketPlatinum = new ReactiveProperty<int>();
        ReactiveProperty<int> _StreamRaphaelMedal = new ReactiveProperty<int>();

        protected override string AesIV => "AES_IV_PLACEHOLD";
        protected override string AesKey => "AES_KEY_PLACEHLD";

        /// <summary>
        /// Casts the base singleton. This yields null when there is none, and throws if the
        /// registered SaveSystem is not a SaveManager.
        /// </summary>
        public new static SaveManager Instance {
			get {
				return (SaveManager)LansaNo.Core.Singleton<LansaNo.Core.SaveSystem>.Instance;
			}
		}

        #region セーブデータアクセサ
        //ネストすると初期化やnullの判別が面倒だが、メンテ性はよい
        public ConfigData Config { get {return _SaveData.Config; }  }
        public GameData Game { get {return _SaveData.Game; }  }
        public GachaData Gacha { get {return _SaveData.Gacha; }  }
        public BonusData Bonus { get {return _SaveData.Bonus; }  }
        public LoginBonusData LoginBonus { get {return _SaveData.LoginBonus; }  }
        public CampaignData Campaign { get {return _SaveData.Campaign; }  }
        public AdData Ad { get {return _SaveData.Ad; }  }

        public IObservable<int> StreamTicketNormal => _StreamTicketNormal;
        public IObservable<int> StreamTicketGold => _StreamTicketGold;
        public IObservable<int> StreamTicketPlatinum => _StreamTicketPlatinum;
        public IObservable<int> StreamRaphaelMedal => _StreamRaphaelMedal;
        #endregion

        [System.Serializable]
        public class ConfigData {
            public bool IsSe = true;
            public bool IsBgm = true;

            public bool IsReview = false;
            public int ReviewCount = 0;

            public bool IsOpning = false;
            public bool IsRoulette = false;
            public bool IsToS = false;
            /// <summary>
            /// Defaults to UnLockedGacha, the enum's zero value.
            /// </summary>
            public MenuProcessType MenuProcess;
            public int OpenApp;
        }

        //購入データ
        [System.Serializable]
        public class ShopData {
            public int Index;
            public bool IsReleased;
            public bool IsSet;
        }
        //ゲームデータ
        [System.Serializable]
        public class GameData {
            public int GameOverRetry;
            public int Coin = 150;
            public int StartPlayStageNo = 1;
            public List<ShopData> Shop = new List<ShopData>();
            /// <summary>
            /// Indexed by stage number. CompletedLoad pads this list to Stage.MaxStage entries, and
            /// DataManager sets release flags by index.
            /// </summary>
            public List<StageData> Stage = new List<StageData>();
        }
        //ステージデータ
        [System.Serializable]
        public class StageData {
            public bool IsRelease;//解放フラグ
            public bool IsClear;
            public bool IsEnter;
            public int CheckPointNo;
            public List<int> StarCoin = new List<int>();
        }

		//ガチャ
		[System.Serializable]
		public class GachaData {
            public bool IsGachaVisited;
            public int TopMenuOpen;

            /// <summary>
            /// These fields hold masked values; only the properties below unmask them.
            /// </summary>
            int _TicketNormal;
            int _TicketGold;
            int _TicketPlatinum;
            int _RaphaelMedal;
            int _TicketNormalAdd;
            int _TicketGoldAdd;

            /// <summary>
            /// Counts are stored masked and unmasked on read; TicketNormal adds TicketNormalAdd,
            /// while TicketNormalRaw leaves it out. A save holds both; a load sets TicketNormal to
            /// the total first and TicketNormalRaw, written after it, puts the base back.
            /// </summary>
            public int TicketNormal {
                // Example: a stored base of 3 with TicketNormalAdd 2 reads as 5 here and as 3
                // through TicketNormalRaw.
                get { return _Protector.Mask(_TicketNormal) + TicketNormalAdd; }
                set { _TicketNormal = _Protector.Mask(value); }
            }
            public int TicketGold {
                get { return _Protector.Mask(_TicketGold); }
                set { _TicketGold = _Protector.Mask(value); }
            }
            public int TicketPlatinum {
                get { return _Protector.Mask(_TicketPlatinum); }
                set { _TicketPlatinum = _Protector.Mask(value); }

            }
            public int RaphaelMedal {
                get { return _Protector.Mask(_RaphaelMedal); }
                set { _RaphaelMedal = _Protector.Mask(value); }

            }
            public int TicketNormalAdd {
                get { return _Protector.Mask(_TicketNormalAdd); }
                set { _TicketNormalAdd = _Protector.Mask(value); }
            }
            public int TicketGoldAdd {
                get { return _Protector.Mask(_TicketGoldAdd); }
                set { _TicketGoldAdd = _Protector.Mask(value); }
            }
            public int TicketNormalRaw {
                get { return _Protector.Mask(_TicketNormal); }
                private set { _TicketNormal = _Protector.Mask(value); }
            }

            public string Guid = "";
            /// <summary>
            /// Inserted into the Webview form and inquiry URLs.
            /// </summary>
            public string UserId = "";
            /// <summary>
            /// Field initializers run before the constructor body, so the Protector exists when the
            /// constructor's setters mask.
            /// </summary>
            Protector _Protector = new Protector();
            public List<string> GotPresents = new List<string>();
            public List<NotAcceptedData> NotAccepted = new List<NotAcceptedData>();

            /// <summary>
            /// Each count is set through its property so that the backing fields hold masked zeros
            /// rather than a raw 0.
            /// </summary>
            public GachaData() {
                TicketNormal = 0;
                TicketGold = 0;
                TicketPlatinum = 0;
                RaphaelMedal = 0;
                TicketNormalAdd = 0;
                TicketGoldAdd = 0;
            }
        }
        [System.Serializable]
        public class BonusData {
            public bool IsBonusVisited;
			public long GenerationTicks;
			public long BonusTicks;
            public List<bool> IsBonusTickets = new List<bool>();
        }
        [System.Serializable]
        public class NotAcceptedData {
            public string Code = "";
            public string Name = "";
            public int Id = -1;
            /// <summary>
            /// DateTime ticks in the form TimerUnit.Save produces.
            /// </summary>
            public long Ticks;

            /// <summary>
            /// now must be a TimeManager.NowTime value, because Load converts Ticks onto that same
            /// seconds scale. Anything up to 86400 seconds (one day) counts as in time; for
            /// example, an entry saved 3600 seconds ago returns true.
            /// </summary>
            public bool IsInTime(float now) {
                var prevDate = new TimerUnit();
                prevDate.Load(Ticks);
                return (now - prevDate) <= 86400;
            }
        }
        //ログインボーナス
        [System.Serializable]
        public class LoginBonusData {
            public int Count;//ログイン回数
            public int Year;
            public int Month;
            public int Day;

            //ボーナス付与が可能か判定
            public bool Check(DateTime date) {
                bool result = false;
                if (Year != date.Year ||
                    Month != date.Month ||
                    Day != date.Day) {
                    Year = date.Year;
                    Month = date.Month;
                    Day = date.Day;
                    result = true;
                }
                return result;
            }
        }
        //キャンペーン
        [System.Serializable]
        public class CampaignData {
            public int Id = -1;
            public int Year;
            public int Month;
            public int Day;
            public bool IsNotAccepted;

            /// <summary>
            /// Uses the same stored-day test as LoginBonusData.Check, and likewise updates the
            /// stored date when it returns true.
            /// </summary>
            public bool Check(DateTime date) {
                bool result = false;

                if (Year != date.Year ||
                    Month != date.Month ||
                    Day != date.Day) {
                    Year = date.Year;
                    Month = date.Month;
                    Day = date.Day;
                    result = true;
                }
                return result;
            }
        }
        [System.Serializable]
        public class AdData {
            public int PopupCount;
            public int InterstitialCount;
        }

        //セーブデータ用親クラス
        [System.Serializable]
        public class SaveData : SaveDataBase {
            public AdData Ad { get; set; } = new AdData();
            public ConfigData Config = new ConfigData();
            public GameData Game = new GameData();
            public GachaData Gacha = new GachaData();
            public BonusData Bonus = new BonusData();
            public LoginBonusData LoginBonus = new LoginBonusData();
            public CampaignData Campaign = new CampaignData();
        }

        protected override void LoadJson(string json) {
            // Replaces the whole SaveData object, so the accessors and _AppData return the new one
            // from then on.
            _SaveData = JsonMapper.ToObject<SaveData>(json);
        }

        protected override void CompletedLoad() {
            // Gives a fresh Guid only to saves that lack one; existing ones are kept.
            if (string.IsNullOrEmpty(Gacha.Guid)) {
                Gacha.Guid = System.Guid.NewGuid().ToString();
            }

            //ステージが足りなければ補填
            if (Game.Stage.Count < Stage.MaxStage) {
                System.Linq.Enumerable.Range(0, Stage.MaxStage - Game.Stage.Count).ToList().ForEach(_ => {
                    Game.Stage.Add(new StageData());
                });
            }
        }

        protected override void CompletedSave() {
        }
	}
}
