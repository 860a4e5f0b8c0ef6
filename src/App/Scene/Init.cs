/*
 * Startup scene. It starts the analytics SDKs and then chooses the first scene. On first launch it
 * marks the opening as seen, stores the first EASY stage as the starting stage and sends
 * first-launch analytics events. It then opens that stage; on later launches it opens Top.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Manager;
using LansaNo.Core;
using IgaworksUnityAOS;

namespace LansaNo.App.Scene
{

public class Init : MonoBehaviour
{

	void Awake()
    {
    }

	void Start()
	{
		SetupSdk();

		// IsOpning is false only until the first launch saves it, so this branch runs once per
		// save.
		if (!SaveManager.Instance.Config.IsOpning)
        {
			// 初回起動時

			SaveManager.Instance.Config.IsOpning = true;

			// 初回ステージはEasy

			SaveManager.Instance.Game.StartPlayStageNo = DataManager.Instance._DataStage.Order.FindAll(match: x => x.Level.Equals(Stage.Level.EASY)).First().StageNo;
			SaveManager.Instance.Save();

            var version = Application.version + "-0-000-0";
			Sdk.Adbrix.FirstTimeExperience(version);
            Sdk.Adbrix.Retention(version);

            // The scene name is built as "Stage" plus the first EASY stage number in Order.
            var stageNo = DataManager.Instance._DataStage.Order.Find(match: x => x.Level.Equals(Stage.Level.EASY)).StageNo;
            Sdk.Adbrix.FirstTimeExperience(Sdk.Adbrix.Type.Select, Stage.Level.EASY, 1);
            Sdk.Adbrix.Retention(Sdk.Adbrix.Type.Select, Stage.Level.EASY, 1);

            LansaNo.Core.Singleton<SceneManager>.Instance?.Change($"Stage{stageNo}");
        }
        else
        {
			LansaNo.Core.Singleton<SceneManager>.Instance?.Change(name: "Top");
        }
    }
    
    private void SetupSdk()
    {
		IgaworksUnityPluginAOS.InitPlugin();
		IgaworksUnityPluginAOS.Common.startApplication();
		IgaworksUnityPluginAOS.Common.startSession();
		// The SDK key comes from DefineSdk and is not set here.
		Tenjin instance = Tenjin.getInstance(DefineSdk.TenjinApiKey);
		instance.Connect();
    }

}

}
