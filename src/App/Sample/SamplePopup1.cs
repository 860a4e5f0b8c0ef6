/*
 * Shows the score reported by another object's score component in this panel's TextScore field.
 */
namespace LansaNo.App.Sample
{
    using Core;
    using Core.UI;
    using UnityEngine;
    using UniRx;

    public class SamplePopup1 : UIBase
    {
        [SerializeField] private GameObject _SampleUI;
        
        void Start()
        {
            var scoreText = _UI.FindEx("TextScore").GetText();
            
            _SampleUI.GetComponent<IObservableScore>().GetScore()
                .Where(_ => _UI.activeSelf)
                .Subscribe(score =>
                {
                    scoreText.text = $"{score}";
                })
                .AddTo(this);
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
