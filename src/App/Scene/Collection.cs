namespace LansaNo.App.Scene
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using LansaNo.App.Collection;
    using LansaNo.App.Network;
    using LansaNo.Core;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// The collection of prizes: after connecting, it lists the server's collection, owned or not,
    /// as CollectionItems, and opens the detail of the one it was asked to show.
    /// </summary>
    public class Collection : NetworkBase
    {
        /// <summary>The item to open when the scene is ready.</summary>
        public class DefaultOpenData
        {
            public string Code;
        }

        [SerializeField] GameObject _PrefabItem = null;
        [SerializeField] RectTransform _Content = null;

        readonly List<CollectionItem> _Items = new List<CollectionItem>();
        string _DefaultOpen;

        protected override IEnumerator StartScene()
        {
            _DefaultOpen = (Param as DefaultOpenData)?.Code;
            List<Api.PresentItem> presents = null;
            yield return Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.Collection(x => presents = x))
                .Take(1)
                .ToYieldInstruction()
                .AddTo(this);

            foreach (var present in (presents ?? new List<Api.PresentItem>()).OrderBy(x => x.sort))
            {
                var item = Instantiate(_PrefabItem, _Content).GetComponent<CollectionItem>();
                item.Item = present;
                _Items.Add(item);
            }
        }

        protected override void PreparedScene()
        {
            if (!string.IsNullOrEmpty(_DefaultOpen))
            {
                SetDefaultOpen(_DefaultOpen);
            }
        }

        /// <summary>Opens the detail of the listed item with that code.</summary>
        public void SetDefaultOpen(string code)
        {
            _Items.Find(x => x.Item.code == code)?.OpenForce();
        }
    }
}
