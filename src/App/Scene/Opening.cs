/*
 * Opening cutscene scene. When its PlayableDirector stops, it marks the opening as seen, saves and
 * moves to the first stage in _DataStage.Order.
 */
using UnityEngine;
using UnityEngine.Playables;
using UniRx;
using UniRx.Triggers;
using LansaNo.Core;
using LansaNo.App.Manager;
using Delegate = System.Action<UnityEngine.Playables.PlayableDirector>;

namespace LansaNo.App.Scene
{
public class Opening : Base
{
	[SerializeField]
	private Data.DataStage _DataStage = null;

	void Start()
	{
		Delegate stopedAction = _ =>
		{
			SaveManager.Instance.Config.IsOpning = true;
			SaveManager.Instance.Save();

			Singleton<SceneManager>.Instance?.Change(
					name: $"Stage{_DataStage.Order[index: 0].StageNo}");
		};

		PlayableDirector pd = GetComponent<PlayableDirector>();
		pd.stopped += stopedAction;

		// Removes the handler when this object is destroyed, so the director no longer calls into
		// it.
		this.OnDestroyAsObservable()
			.Subscribe(_ => pd.stopped -= stopedAction);
	}
}

}
