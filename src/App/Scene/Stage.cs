/*
 * Sets up a stage scene. Init derives the stage number from the scene name, looks up its
 * difficulty and its number within that level, and marks the stage as entered in the save. It also
 * switches to 60 FPS for the stage's lifetime and keeps the coin label in sync. Start then fires
 * the scene's start actions, replays the saved checkpoint's actions and activation states, and
 * tints the background by difficulty. Star coins collected during play accumulate in GetStarCoin
 * until SaveGetStarCoin copies them into the save data.
 */
namespace LansaNo.App.Scene
{
    using Action;
    using Manager;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// ステージ
    /// </summary>
    public class Stage : Base
    {
        private const string Prefix = "Stage";

        [SerializeField]
        private Image _Bg;

        [SerializeField]
        private Text _TextCoin;

        [SerializeField]
        private List<LevelColor> _LevelColor;


        /// <summary>
        /// ステージNo.
        /// </summary>
        public int StageNo { get; set; } = 1;

        public const int MaxStage = 500;

        [SerializeField]
        private GameObject _StarBar;

        public List<Image> StarCoin;

        /// <summary>
        /// ゲームスタート時に発行するAction
        /// </summary>
        [SerializeField]
        private List<GameObject> _StartAct;

        [SerializeField]
        [HideInInspector]
        private List<CheckPoint> _CheckPointList;

        /// <summary>
        /// Pairs a difficulty with the background color that Start applies for it.
        /// </summary>
        [System.Serializable]
        public class LevelColor
        {
            public Level _Level;
            public Color _Color;
        }

        [System.Serializable]
        public class Active
        {
            public List<GameObject> _TargetList;
            public bool _Value;
        }
        /// <summary>
        /// One checkpoint: when the saved checkpoint number equals _No, Start sends each _Action
        /// event and sets each listed object's active state.
        /// </summary>
        [System.Serializable]
        public class CheckPoint
        {
            public int _No;
            public List<Active> _ActiveList;
            public List<GameObject> _Action;
        }

        /// <summary>
        /// DEBUG is -1, outside the 1 to 4 range that the top screen's level buttons map to.
        /// </summary>
        public enum Level
        {
            DEBUG = -1,
            EASY = 1,
            NORMAL = 2,
            HARD = 3,
            NIGHTMARE = 4
        }

        /// <summary>
        /// Largest underlying value among the Level members, which is 4 (NIGHTMARE) for the values
        /// shown.
        /// </summary>
        public static int MaxLevelNum
        {
            get
            {
                var values = Enum.GetValues(typeof(Level));
                var items = values.Cast<int>();
                return items.Max();
            }
        }
        public static Level LastLevel { get { return (Level)Enum.ToObject(typeof(Level), MaxLevelNum); } }

        /// <summary>
        /// Maps EASY, NORMAL, HARD and NIGHTMARE to 3, 5, 7 and 8; DEBUG and any other value give
        /// 0.
        /// </summary>
        public static int AdbrixLevelNum(Level level)
        {
            switch (level)
            {
                case Level.NIGHTMARE: return 8;
                case Level.HARD: return 7;
                case Level.NORMAL: return 5;
                case Level.EASY: return 3;
            }
            return 0;
        }

        public Level LevelType { get; private set; }

        public int LevelNo { get; private set; }

        /// <summary>
        /// 今回取得したコイン
        /// </summary>
        public List<int> GetStarCoin { get; set; } = new List<int>();

        public bool IsDisableControl { get; set; }

        public bool IsTapHud { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Init()
        {
            // セーブデータ
            var save = SaveManager.Instance.Game;

            // シーン名からステージNoを取得
            var name = gameObject.scene.name;
            if (name.StartsWith(Prefix))
            {
                // "Stage12" yields 12; a name without the prefix keeps the current StageNo, which
                // defaults to 1.
                StageNo = Convert.ToInt32(name.Substring(Prefix.Length));
            }

            // ステージ難易度・レベル登録
            var dataStage = Core.Singleton<DataManager>.Instance._DataStage;
            // Position of this stage in the order table, which supplies both the difficulty and
            // the number within it.
            var index = dataStage.Order.FindIndex(x=>x.StageNo.Equals(StageNo));
            LevelType = dataStage.Order[index].Level;
            LevelNo = dataStage.Order[index].LevelNo;

            // dataにも入れておく
            save.StartPlayStageNo = StageNo;

            // 遊んだステージ登録
            if (!save.Stage[StageNo].IsEnter)
            {
                // The save is written only the first time the stage is entered.
                save.Stage[StageNo].IsEnter = true;
                SaveManager.Instance.Save();
            }

            // フレームタップ判定
            this.LateUpdateAsObservable().Subscribe(_ =>
            {
                // Cleared after every frame's updates, so the flag only reflects a HUD tap made
                // during the current frame.
                IsTapHud = false;
            });

            // 60FPS変更
            Application.targetFrameRate = 60;

            this.OnDestroyAsObservable().Subscribe(_ =>
            {
                // Restores the 30 FPS rate when the stage object is destroyed.
                Application.targetFrameRate = 30;
            });

            // 広告バナー非表示
            Ad.AdRectangle.Hide();

            // 持ってるコインをテキスト反映
            SaveManager.Instance.Game.ObserveEveryValueChanged(x => x.Coin).RepeatUntilDestroy(this).Subscribe(_ =>
            {
                _TextCoin.text = string.Format("{0}", SaveManager.Instance.Game.Coin);
            });
        }

        /// <summary>
        /// 開始したら実行
        /// </summary>
        private void Start()
        {
            // Saved checkpoint number for this stage.
            var cpNo = SaveManager.Instance.Game.Stage[StageNo].CheckPointNo;

            // ゲーム開始時のAction
            if (_StartAct != null)
            {
                _StartAct.ForEach(x =>
                {
                    if (x != null) x.SendEvent();
                });
            }
            // チェックポイントの所にいくとStart時にACtionを実行させる
            if (_CheckPointList != null)
            {
                // Only checkpoints whose _No equals the saved number are applied; if several share
                // it, each one runs.
                _CheckPointList.ForEach(x =>
                {
                    if (cpNo == x._No)
                    {
                        x._Action.ForEach(action =>
                        {
                            if (action != null) action.SendEvent();
                        });
                        x._ActiveList.ForEach(active =>
                        {
                            active._TargetList.ForEach(act=>
                            {
                                if (act!=null)act.SetActive(active._Value);
                            });
                        });
                    }
                });
            }

            // Uses the first color entry whose level matches the stage's difficulty.
            _Bg.color = _LevelColor.Find(x => x._Level.Equals(LevelType))._Color;
        }

        /// <summary>
        /// 取得したスター・コインを保存
        /// </summary>
        public void SaveGetStarCoin()
        {
            // Appends to the stage's StarCoin list in the save data; no Save call is made here.
            if (GetStarCoin.Count>0)
            {
                GetStarCoin.ForEach(x =>
                {
                    SaveManager.Instance.Game.Stage[StageNo].StarCoin.Add(x);
                });
            }
        }
    }
}
