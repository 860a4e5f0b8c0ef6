/*
 * Singleton holding stage data and a text field; Awake destroys its own game object and Start does
 * nothing.
 */
namespace LansaNo.Develop {
	using UnityEngine;
	using UnityEngine.UI;
	using LansaNo.Core;
	using LansaNo.App.Manager;
	using LansaNo.Data;

	public class Recorder : Singleton<Recorder>
	{
		[SerializeField]
		private DataStage _DataStage;

		[SerializeField]
		private Text _Text;

		/// <summary>削除しておくこと.</summary>
		void Awake()
		{
			if (gameObject != null)
				Destroy(gameObject);
		}

		// Use this for initialization
		void Start()
		{
		}
	}
}
