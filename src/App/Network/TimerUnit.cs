/*
 * Wraps a float time on TimeManager.NowTime's scale and compares or subtracts it against plain
 * floats. Save turns it into DateTime ticks through NowDateTime, and Load turns ticks back. A
 * timer stored across sessions therefore keeps its distance from the present.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using LansaNo.Utility;

namespace LansaNo.App.Network {
	public class TimerUnit {
		public float Timer { get; set; }

		public TimerUnit () {
			this.Timer = 0;
		}

		public TimerUnit (float timer) {
			this.Timer = timer;
		}

		/// <summary>
		/// Changes the left operand in place and returns that same object, so t + 5 alters t even
		/// without an assignment.
		/// </summary>
		static public TimerUnit operator + (TimerUnit unit, float value) {
			unit.Timer += value;
			return unit;
		}

		static public float operator - (TimerUnit unit, float value) {
			return unit.Timer - value;
		}

		static public float operator - (float value, TimerUnit unit) {
			return value - unit.Timer;
		}

		static public bool operator < (float value, TimerUnit unit) {
			return value < unit.Timer;
		}

		static public bool operator > (float value, TimerUnit unit) {
			return value > unit.Timer;
		}

		static public bool operator < (TimerUnit unit, float value) {
			return unit.Timer < value;
		}

		static public bool operator > (TimerUnit unit, float value) {
			return unit.Timer > value;
		}

		public long Save() {
			// Example: with NowTime 100 and Timer 40, gap is 60, so the result holds the ticks of
			// the moment 60 seconds before NowDateTime.
			float gap = TimeManager.Instance.NowTime - this.Timer;
			var modifyTime = TimeManager.Instance.NowDateTime.AddSeconds(-gap);
			return modifyTime.Ticks;
		}

		public void Load(long ticks) {
			var revDate = new DateTime(ticks);
			var now = TimeManager.Instance.NowDateTime;
			// A positive gap means the stored moment is in the past, which puts Timer below
			// NowTime by that many seconds.
			var gap = now.Subtract(revDate);
			this.Timer = TimeManager.Instance.NowTime - (float)gap.TotalSeconds;
		}
	}
}
