/*
 * OnCall sends SendEvent to each assigned GameObject in list order. Empty slots are skipped, so
 * gaps in the list are allowed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickCallEvent : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _GameObjects;

        public void OnCall()
        {
            _GameObjects.ForEach(x =>
            {
                if (!ReferenceEquals(x, null))
                {
                    x.SendEvent();
                }
            });
        }
    }
}
