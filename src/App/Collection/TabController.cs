/*
 * Switches tabs on click. A button under a TabInactive selects the tab named by the nearest
 * TabName. Every ITab part under TabName and TabContent objects of that name is activated, and
 * every part under the others is deactivated. Tabs and contents are paired only by game object
 * name. Components, inactive ones included, are gathered once in Start, so objects added later are
 * left out.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;

namespace LansaNo.App.Collection
{
    public class TabController : MonoBehaviour
    {
        void Start()
        {
            var contents = GetComponentsInChildren<TabContent>(true);
            var tabs = GetComponentsInChildren<TabName>(true);

            // Where(x => x) relies on Unity's bool conversion to drop TabInactive objects where no
            // Button was found; that search skips inactive objects.
            GetComponentsInChildren<TabInactive>(true)
                .Select(x => x.GetComponentInChildren<Button>())
                .Where(x => x)
                .ToList()
                .ForEach(x =>
                {
                    x.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            // The key is the nearest TabName above the button, else one below it,
                            // so one must exist on either side.
                            var selected = x.GetComponentInParent<TabName>()
                                ?? x.GetComponentInChildren<TabName>(true);

                            // Activation runs before deactivation. TabInactive parts invert both
                            // calls, so the selected tab's button is hidden and the other buttons
                            // are shown.
                            tabs
                                .Where(tab => tab.name.Equals(selected.name))
                                .ToList()
                                .ForEach(tab =>
                                {
                                    tab.GetComponentsInChildren<ITab>(true)
                                    .ToList()
                                    .ForEach(part => part.Active());
                                });

                            contents
                                .Where(content => content.name.Equals(selected.name))
                                .ToList()
                                .ForEach(content =>
                                {
                                    content.GetComponentsInChildren<ITab>(true)
                                    .ToList()
                                    .ForEach(part => part.Active());
                                });

                            tabs
                                .Where(tab => !tab.name.Equals(selected.name))
                                .ToList()
                                .ForEach(tab =>
                                {
                                    tab.GetComponentsInChildren<ITab>(true)
                                    .ToList()
                                    .ForEach(part => part.Inactive());
                                });

                            contents
                                .Where(content => !content.name.Equals(selected.name))
                                .ToList()
                                .ForEach(content =>
                                {
                                    content.GetComponentsInChildren<ITab>(true)
                                    .ToList()
                                    .ForEach(part => part.Inactive());
                                });
                        
                            // Plays once per handled click, after all parts are switched.
                            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                        });
                });
        }
    }
}
