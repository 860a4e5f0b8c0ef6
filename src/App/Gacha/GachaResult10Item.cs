/*
 * Fills one cell of the ten-draw result grid. In Awake the cell reads its number from the suffix
 * of its GameObject name and subscribes to GachaPresenter's result stream, keeping only the entry
 * whose index is that number minus one. Each matching entry sets the goods sprite scaled to the
 * original box, toggles the new icon and plays a pop-in scale tween. Disabling the cell cancels
 * its tweens.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;

namespace LansaNo.App.Gacha
{
    public class GachaResult10Item : MonoBehaviour
    {
        [SerializeField]
        private Image _Goods;
        [SerializeField]
        private GameObject _IconNew;

        private void Awake()
        {
            Vector2 defaultSize = this._Goods.rectTransform.sizeDelta;
            // Without an object tagged Gacha holding a GachaPresenter, the cell never subscribes
            // and stays blank.
            GachaPresenter gacha = GameObject.FindWithTag("Gacha")?.GetComponent<GachaPresenter>();

            if (gacha != null)
            {
                // A cell named GachaResult10Item3 gets no = 3 and shows index 2; a name without a
                // numeric suffix makes int.Parse throw.
                int no = int.Parse(name.Substring(nameof(GachaResult10Item).Length));
                gacha.OnStreamResult10()
                    .Where(x => x.Index == no - 1)
                    .Subscribe(x =>
                    {
                        this._Goods.sprite = gacha.GetGoodsSprite(x.Capsule);
                        var size = this._Goods.sprite.rect.size;
                        // Keeps the sprite's aspect ratio inside the original box; a 200×200 box
                        // with a 100×50 sprite gives max 100 and a size of 200×100.
                        float max = Mathf.Max(size.x, size.y);
                        Vector2 dSize = defaultSize;
                        dSize.x *= size.x / max;
                        dSize.y *= size.y / max;
                        this._Goods.rectTransform.sizeDelta = dSize;
                        
                        // The new icon shows only for non-medals whose code is not yet in
                        // GotPresents.
                        _IconNew.SetActive(!x.Capsule.IsMedal
                                           && !SaveManager.Instance.Gacha.GotPresents.Any(y => y.Equals(x.Capsule.code)));
                        this.transform.localScale = Vector3.one * 0.01f;
                        // Grows from 0.01 to 1.2 over 0.3 s, then the delayed second tween shrinks
                        // it back to 1 over 0.15 s.
                        LeanTween.scale(gameObject, Vector3.one * 1.2f, 0.3f).setEaseLinear();
                        LeanTween.scale(gameObject, Vector3.one, 0.15f).setDelay(0.3f).setEaseLinear();
                    });
            }

            this.OnDisableAsObservable()
                .Subscribe(_ =>
                {
                    LeanTween.cancel(this.gameObject);
                });
        }

        /// <summary>
        /// Carries a capsule with its position in the drawn list, which GachaPresenter publishes
        /// through OnStreamResult10.
        /// </summary>
        public class Data
        {
            public int Index { get; set; }
            public Network.Api.CapsuleItem Capsule { get; set; }

            public Data(int index, Network.Api.CapsuleItem capsule)
            {
                this.Index = index;
                this.Capsule = capsule;
            }
        }
    }
}
