/*
 * Builds the shop scene: for each shop data entry that also has a record in the save, an item is
 * placed in a three-column grid and given the entry's index, sprite and price, the saved set and
 * released flags, and this shop. The coin label follows the saved coin total, checked every frame
 * until the scene is destroyed. The back button returns to the first scene in the scene list and
 * shows the rectangle ad again when that name contains Stage.
 */
using KoganeUnityLib;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using LansaNo.App.Presenter;
using LansaNo.Data;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using System;

namespace LansaNo.App.Scene
{
      public class Shop : Base
      {
            public List<ShopSelectItem> _ItemList { get; private set; } = new List<ShopSelectItem>();

            [SerializeField]
            private Button _BtnBack;
            [SerializeField]
            private Text _TextCoin;

            [SerializeField]
            private GameObject _PrefabItem;
            [SerializeField]
            private RectTransform _Content;

            private Vector2 GridSpace = new Vector2(70f, 100f);

            public const float TopOffsetY = 40f;

            private void Start()
            {
                  Ad.AdRectangle.Hide();

                  _TextCoin.text = $"{SaveManager.Instance.Game.Coin}";

                  List<DataShop.Data> dataList = DataManager.Instance._DataShop.Order;
                  List<SaveManager.ShopData> saveShop = SaveManager.Instance.Game.Shop;

                  var itemSize = _PrefabItem.GetComponent<RectTransform>().sizeDelta;

                  dataList.ForEach((data, i) =>
                  {
                        // Entries without a save record get no item, but placement still uses the
                        // data index i, so such an entry leaves its grid cell empty.
                        if (saveShop.Exists(x => x.Index == data.Index))
                        {
                              var shop = saveShop.Find(x => x.Index == data.Index);

                              var item = Instantiate(_PrefabItem, _Content).GetComponent<ShopSelectItem>();
                              var recTransform = item.GetComponent<RectTransform>();
                              float x = i % 3 == 0 ? -(itemSize.x + GridSpace.x) : i % 3 == 1 ? 0f : (itemSize.x + GridSpace.x);
                              float y = itemSize.y / 2f + Mathf.FloorToInt(i / 3) * (GridSpace.y + itemSize.y) + TopOffsetY;
                              recTransform.anchoredPosition = new Vector2(x, -y);

                              _ItemList.Add(item);
                              item.Set(data.Index, data.IdleSprite, data.SetCoin, shop.IsSet, shop.IsReleased, this);
                        }
                  });

                  int maxLine = Mathf.CeilToInt(dataList.Count / 3f);
                  // Height is sized from all data entries, not only the placed items: rows times
                  // item height, plus 100 per gap between rows, plus 40 on top.
                  _Content.sizeDelta = new Vector2(0, (itemSize.y * maxLine) + (GridSpace.y * (maxLine > 0 ? maxLine - 1 : 0)) + TopOffsetY);
                  _Content.anchoredPosition = Vector2.zero;

                  // ObserveEveryValueChanged polls Coin every frame, so a change made anywhere
                  // shows up in the label.
                  SaveManager.Instance.Game.ObserveEveryValueChanged(x => x.Coin).RepeatUntilDestroy(this).Subscribe(_ =>
                  {
                        _TextCoin.text = $"{SaveManager.Instance.Game.Coin}";
                  });

                  // The back target is read once at Start, from the first entry of the scene list.
                  string sceneName = SceneManager.Instance._SceneList.First();
                  _BtnBack.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
                  {
                        if (sceneName != null)
                        {
                              if (sceneName.Contains("Stage")) { Ad.AdRectangle.Show(); }
                              SceneManager.Instance.Change(sceneName, true);
                              PlaySe();
                        }
                  });
            }
      }
}
