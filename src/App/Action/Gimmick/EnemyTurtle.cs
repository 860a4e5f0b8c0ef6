using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Gimmick
{
	/// <summary>
	/// Turtle enemy. While isStar is true it shows its star and hides the kill object.
	/// </summary>
	public class EnemyTurtle : MonoBehaviour, IRecieverCustomMessage
	{
		private Collider2D _Star;
		private Collider2D _Dead;
		private bool _IsStar = false;

		private void Awake()
		{
			this._Star = this.transform.Find("StarAnim").GetComponent<Collider2D>();
			this._Dead = this.transform.Find("Dead").GetComponent<Collider2D>();
		}

		private void Start()
		{
			// The star is hidden at start, so it only appears after a message with isStar true.
			this._Star.gameObject.SetActive(false);
		}

		public void OnReceiveCustom(bool isStar)
		{
  			this._Star.gameObject.SetActive(isStar);
  			this._Dead.gameObject.SetActive(!isStar);
  		}
	}
}
