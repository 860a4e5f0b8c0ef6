/*
 * Spreads every child object that has a SpriteRenderer evenly around a circle that keeps growing
 * and turning, and grows the circle collider to match. Radius and angle build up frame by frame in
 * locals shared by the Update subscription.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class EnemyActRotation : MonoBehaviour
    {
        [SerializeField] private float _SpeedMove = 3;
        [SerializeField] private float _SpeedAngle = 180;
        [SerializeField] private float _AddRadius = 0.7f;

        private void Start()
        {
            // GetComponentsInChildren also returns this object's own renderer if it has one, so
            // that object would be moved too.
            var children = GetComponentsInChildren<SpriteRenderer>().Select(x => x.gameObject).ToList();
            var coll = GetComponent<CircleCollider2D>();

            float dist = 0;
            float angle = 0;
            this.UpdateAsObservable().Subscribe(_ =>
            {
                dist += _SpeedMove * Time.deltaTime;
                angle += _SpeedAngle * Time.deltaTime;
                float rot = angle;
                // The spacing gives evenly spread slots, e.g. 4 children are 90 degrees apart at
                // rot, rot+90, rot+180 and rot+270. With no children the division gives infinity,
                // but ForEach then does nothing.
                float addRot = 360.0f / children.Count;
                children.ForEach(x =>
                {
                    var q = Quaternion.Euler(0, 0, rot);
                    x.transform.localPosition = q * Vector3.up * dist;
                    rot += addRot;
                });

                // The collider always reaches _AddRadius past the ring the sprites sit on.
                coll.radius = dist + _AddRadius;
            });
        }
    }
}
