/*
 * Keeps the sprite's Rigidbody2D spinning at _Speed with gravity off, placing its centre of mass
 * half the sprite height below the pivot, reapplied each fixed step while enabled.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
	public class GimmickSpinFire : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer _Spirte = null;
		[SerializeField] private float _Speed = 0f;

		[SerializeField, HideInInspector] private int _SizeY = 0;

		private void Start()
		{
			Rigidbody2D rigid = _Spirte.GetComponent<Rigidbody2D>();
			rigid.gravityScale = 0.0f;
			this.FixedUpdateAsObservable()
					.Where(_ => this.enabled)
					.Subscribe(_ =>
					{
						rigid.centerOfMass = new Vector2(0f, -_Spirte.size.y / 2);
						rigid.angularVelocity = _Speed;
					});
		}
	}
}
