/*
 * Builds the stage select scene: one item per stage of the chosen level is laid out in a
 * three-column grid inside the scroll content, with an image placed below the grid. The chosen
 * level lives in a static property, so it survives scene loads and ChangeLevel can set it before
 * the scene opens. Start scales the drag threshold to the screen's DPI, wires each level button to
 * switch the level and rebuild the grid, then builds once. In DEBUG level the level buttons are
 * hidden instead.
 */
using UnityEngine;
using UnityEngine.UI;
using KoganeUnityLib;
using LansaNo.App.Manager;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using System;
using UnityEngine.EventSystems;
using LansaNo.App.Presenter;

namespace LansaNo.App.Scene
{
      public class Select : Base
      {
            [SerializeField]
            private GameObject _PrefabItem;
            [SerializeField]
            private RectTransform _Content;
            [SerializeField]
            private Text _TextStageType;

            /// <summary>
            /// Static and kept across scene loads; the level buttons and ChangeLevel set it.
            /// </summary>
            public static Stage.Level LevelType { get; private set; }

            /// <summary>
            /// Horizontal and vertical gaps between grid items.
            /// </summary>
            private Vector2 GridSpace = new Vector2(65f, 110f);

            public const float TopOffsetY = 25f;
            private const float ComingOffsetY = 100f;

            private List<StageSelectItem> _ItemList = new List<StageSelectItem>();

            [SerializeField]
            private Image _ComingImage;

            [SerializeField]
            private List<Button> _LevelButton;
            [SerializeField]
            private List<Sprite> _LevelOn;
            [SerializeField]
            private List<Sprite> _LevelOff;

            private List<Clear> _ClearList = new List<Clear>();

            private void Start()
            {
                  int defaultThreshold = EventSystem.current.pixelDragThreshold;
                  // Scales the drag threshold from a 160 dpi baseline, e.g. a threshold of 5 on a
                  // 480 dpi screen becomes 15; Max keeps the current value when dpi is unknown (0)
                  // or low.
                  EventSystem.current.pixelDragThreshold = Mathf.Max(defaultThreshold, (int)(defaultThreshold * Screen.dpi / 160));

                  if (LevelType != Stage.Level.DEBUG)
                  {
                        // ステージレベルボタンPush処理
                        _LevelButton.ForEach((x, index) =>
                        {
                              // Button index 0 maps to the enum member with value 1, so the button
                              // list order must follow the enum values from 1 upward.
                              var level = (Stage.Level)System.Enum.ToObject(typeof(Stage.Level), index + 1);

                              var stageList = DataManager.Instance._DataStage.Order.FindAll(y => y.Level.Equals(level));

                              // Records cleared and total stage counts per level, in button order,
                              // looking each stage up in the save by StageNo.
                              int max = stageList.Count;
                              int count = 0;
                              stageList.ForEach(y =>
                              {
                                    if (SaveManager.Instance.Game.Stage[y.StageNo].IsClear) count++;
                              });
                              _ClearList.Add(new Clear() { Count = count, Max = max });

                              // Switches the level and rebuilds the grid in place without
                              // reloading the scene.
                              x.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0)).Subscribe(_ =>
                              {
                                    LevelType = level;
                                    SetUp();
                              });
                        });
                  }

                  SetUp();
            }

            /// <summary>
            /// ステージセレクトシーン準備
            /// </summary>
            private void SetUp()
            {
                  // 既存のアイテムを破棄する
                  _ItemList.ForEach(x => { Destroy(x.gameObject); });
                  // Items of the previous level are destroyed and dropped from the list first, so
                  // each SetUp starts from an empty grid.
                  _ItemList.Clear();

                  // ステージレベルボタンレイアウト変更
                  if (LevelType != Stage.Level.DEBUG)
                  {
                        _LevelButton.ForEach((x, index) =>
                        {
                              // The selected level's button gets its _LevelOff sprite and all
                              // others get _LevelOn.
                              if ((int)LevelType - 1 == index)
                              {
                                    x.image.sprite = _LevelOff[index];
                              }
                              else
                              {
                                    x.image.sprite = _LevelOn[index];
                              }
                        });
                        _TextStageType.text = $"{LevelType}";
                  }
                  else
                  {
                        _TextStageType.text = null;
                        _LevelButton.ForEach(x => x.gameObject.SetActive(false));
                  }

                  // 表示したいリスト（ステージレベル）
                  var stageList = DataManager.Instance._DataStage.Order.FindAll(x => x.Level.Equals(LevelType));

                  var itemSize = _PrefabItem.GetComponent<RectTransform>().sizeDelta;

                  // 生成と格子状に配置
                  for (int i = 0; i < stageList.Count; i++)
                  {
                        var stageNo = stageList[i].StageNo;

                        StageSelectItem item = Instantiate(_PrefabItem, _Content).GetComponent<StageSelectItem>();
                        item.Set(i, stageNo, LevelType);
                        _ItemList.Add(item);

                        var recTransform = item.GetComponent<RectTransform>();

                        // Column i % 3 gives an x of -(w + 65), 0 or w + 65, and row i / 3 gives
                        // the downward offset; e.g. with 200 by 150 items, i = 4 lands at (0, -(75
                        // + 260 + 25)) = (0, -360).
                        float x = i % 3 == 0 ? -(itemSize.x + GridSpace.x) : i % 3 == 1 ? 0f : (itemSize.x + GridSpace.x);
                        float y = itemSize.y / 2f + Mathf.FloorToInt(i / 3) * (GridSpace.y + itemSize.y) + TopOffsetY;
                        recTransform.anchoredPosition = new Vector2(x, -y);
                  }

                  int maxLine = Mathf.CeilToInt(stageList.Count / 3f);
                  // The assignment inside this expression turns maxLine into the count of gaps
                  // between rows, which the image position below reuses; e.g. 5 stages give 2
                  // rows, a height of 2h + 110 + image height + 125, and maxLine becomes 1.
                  _Content.sizeDelta = new Vector2(0, (itemSize.y * maxLine) + (GridSpace.y * (maxLine = maxLine > 0 ? maxLine - 1 : 0)) + (_ComingImage.rectTransform.sizeDelta.y) + ComingOffsetY + TopOffsetY);
                  // Resets the scroll position to the top.
                  _Content.anchoredPosition = Vector2.zero;
                  var pos = _ComingImage.rectTransform.anchoredPosition;

                  // Puts the image's centre 100 units below the last row; with 2 rows that is -(2h
                  // + 110 + 100 + half its height + 25).
                  pos.y = -((itemSize.y * (maxLine + 1)) + GridSpace.y * maxLine + ComingOffsetY + _ComingImage.rectTransform.sizeDelta.y / 2f + TopOffsetY);
                  _ComingImage.rectTransform.anchoredPosition = pos;

                  SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Menu);
            }

            /// <summary>
            /// ステージレベル変更処理
            /// </summary>
            public static void ChangeLevel(Stage.Level level)
            {
                  // Only stores the level; it takes effect at the next Start or SetUp.
                  LevelType = level;
            }

            /// <summary>
            /// Cleared and total stage counts for one level.
            /// </summary>
            private class Clear
            {
                  public int Count;
                  public int Max;
            }
      }
}
