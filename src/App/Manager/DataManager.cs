/*
 * Holds the stage, shop and roulette tables and, on Start, brings the save data in line with them.
 * For each level except DEBUG, it releases the stages whose level numbers run from 1 to
 * Define.InitialReleaseStageCount. It then makes sure each shop entry has a save record, and saves
 * once at the end. Start indexes SaveManager.Instance.Game.Stage by stage number, so that list
 * must already hold an entry for every stage number used.
 */
using UnityEngine;
using LansaNo.Core;
using LansaNo.Utility;
using KoganeUnityLib;
using System.Collections.Generic;
using LansaNo.Data;
using LansaNo.App.Scene;
using System.Linq;

namespace LansaNo.App.Manager {
    public class DataManager : Singleton<DataManager> {
        public DataStage _DataStage;
        public DataShop _DataShop;
        public DataRoulette _DataRoulette;

        public void Awake() {
            if (Singleton<DataManager>.Instance != this) {
                GameObject.Destroy(this.gameObject);
                return;
            }

            GameObject.DontDestroyOnLoad(this.gameObject);
        }

        void Start() {
            var save = SaveManager.Instance?.Game;

            foreach (Stage.Level level in System.Enum.GetValues(typeof(Stage.Level))) {
                if (level == Stage.Level.DEBUG) continue;

                //指定難易度の面を取得
                var levelOrder = _DataStage.Order.FindAll(x => x.Level.Equals(level));

                //各プライズステージの解放
                for (int i = 1; i <= Define.InitialReleaseStageCount; ++i) {

                    //指定面が在るとき
                    if (levelOrder.Exists(x => x.LevelNo.Equals(i))) {
                        // StageNo is used directly as an index into save.Stage;
                        // SaveManager.CompletedLoad pads that list to Stage.MaxStage entries.
                        var stageNo = levelOrder.Find(x => x.LevelNo.Equals(i)).StageNo;
                        if (!save.Stage[stageNo].IsRelease) {
                            save.Stage[stageNo].IsRelease = true;
                        }
                    }
                }
            }

            //各Shopデータの初回プレイ時管理データの生成
            _DataShop.Order.ForEach((x, index) => {
                if (!save.Shop.Exists(y => y.Index == x.Index)) {
                    var data = new SaveManager.ShopData();
                    data.Index = x.Index;
                    // The first Order entry (index 0) starts released and set. Any other new entry
                    // starts released only when its SetCoin is zero or less; for example, SetCoin
                    // 0 is released and SetCoin 100 stays locked.
                    if(index == 0) {
                        data.IsReleased = true;
                        data.IsSet = true;
                    }
                    else {
                        data.IsReleased = x.SetCoin <= 0;
                        data.IsSet = false;
                    }
                    save.Shop.Add(data);
                }
                //セーブデータの内容に合わせて変更される場合がある
                else {
                    // An existing record keeps its flags, except that an item whose SetCoin is now
                    // zero or less gets released; a release is never undone here.
                    var data = save.Shop.Find(y => y.Index == x.Index);
                    if (!data.IsReleased && x.SetCoin <= 0) {
                        data.IsReleased = true;
                    }
                }
            });
            SaveManager.Instance?.Save();
        }

        //ステージレベルから独自データを取得
        public List<DataStage.OrderData> LevelDataStage(Stage.Level level) {
            // Returns the matching entries in Order's sequence, or an empty list when no entry has
            // that level.
            return _DataStage.Order.FindAll(x => x.Level.Equals(level));
        }
    }
}
