/*
 * Flower enemy whose Type picks either a Static body that stays put or a Dynamic body driven by
 * GimmickMoveVelocity. Awake caches the rigidbody and the Root, Body and Star colliders, and Start
 * and OnReceiveCustom then toggle them, so Awake must run before either.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Gimmick
{
	public class EnemyFlower : MonoBehaviour, IRecieverCustomMessage
	{
		public enum Type
		{
			Vanilla,
			Move,
		}

		[SerializeField]
		private Type _Type = Type.Vanilla;

		private Rigidbody2D _Rigid;
		private Collider2D _Dead;
		private Collider2D _Body;
		private Collider2D _Star;

		private void Awake()
		{
			this._Rigid = GetComponent<Rigidbody2D>();
			this._Dead = this.transform.Find("Root").GetComponent<Collider2D>();
			this._Body = this.transform.Find("Body").GetComponent<Collider2D>();
			this._Star = this.transform.Find("Star").GetComponent<Collider2D>();

			// Vanilla flowers keep GimmickMoveVelocity disabled.
			if (this._Type == Type.Vanilla) GetComponent<GimmickMoveVelocity>().enabled = false;
		}

		private void Start()
		{
			this._Star.gameObject.SetActive(false);
			if (this._Type == Type.Move)
			{
  				this._Rigid.bodyType = RigidbodyType2D.Dynamic;
				return;
			}

			// Vanilla hides the Body child and makes the rigidbody Static, while Move returns
			// early and keeps Body active.
			this._Body.gameObject.SetActive(false);
			this._Rigid.bodyType = RigidbodyType2D.Static;
		}

		public void OnReceiveCustom(bool isStar)
		{
			// While isStar is true the root kill collider is off and the star is shown. False
			// restores danger and hides the star.
			this._Dead.enabled = !isStar;
			this._Star.gameObject.SetActive(isStar);
		}
	}
}
