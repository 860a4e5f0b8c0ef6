/*
 * Keeps a wall clock that advances with Time.realtimeSinceStartup from a base date, so NowDateTime
 * does not follow later changes to the device clock. The base starts as the device time in Awake.
 * SetDate can replace it once with a response header's DATE value. NowTime counts seconds since
 * the base was taken, the scale TimerUnit works on.
 */
using System;
using UnityEngine;
using KoganeUnityLib;
using LansaNo.Core;
using System.Collections.Generic;

namespace LansaNo.App.Network {
    public class TimeManager : LansaNo.Core.Singleton<TimeManager> {
        DateTime _BootupDate = DateTime.MinValue;
        bool _IsBootup = false;
        float _RevBootupDate;

        public DateTime NowDateTime {
            get {
                return _BootupDate.AddSeconds(Time.realtimeSinceStartup - _RevBootupDate);
            }
        }

        public float NowTime {
            get {
                return Time.realtimeSinceStartup - _RevBootupDate;
            }
        }

        void Awake() {
            if (Singleton<TimeManager>.Instance != this) {
                GameObject.Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);

            if (_BootupDate == DateTime.MinValue) {
                _BootupDate = DateTime.Now;
                _RevBootupDate = Time.realtimeSinceStartup;
            }
        }

        public static void CreateInstance() {
            // Creates a GameObject carrying TimeManager only when no instance exists.
            if (Singleton<TimeManager>.Instance == null) {
                var managementGameObject = new GameObject("TimeManager");
                managementGameObject.AddComponent<TimeManager>();
            }
        }

        public void SetDate(Dictionary<string, string> header) {
            // Only the first call that gets past the header checks takes effect; later headers are
            // ignored.
            if (_IsBootup) { return; }

            // The key must match "DATE" under the dictionary's own comparer.
            if (!header.ContainsKey("DATE")) { return; }
            var headerDate = header["DATE"];

            if (string.IsNullOrEmpty(headerDate)) { return; }

            try {
                _BootupDate = DateTime.Parse(headerDate);
                _BootupDate = _BootupDate.ToLocalTime();
            }
            catch (System.Exception) {
                // An unparsable date falls back to the device time and still counts as set.
                _BootupDate = DateTime.Now;
            }

            // This restarts NowTime from zero, so TimerUnit values taken earlier no longer line up
            // with NowTime.
            _RevBootupDate = Time.realtimeSinceStartup;
            _IsBootup = true;
        }
    }
}
