/*
 * Lists API statuses in a numeric order that the range checks rely on, and turns a result into
 * display text.
 */
using UnityEngine;
using KoganeUnityLib;

namespace LansaNo.App.Network {
	public class NetworkStatus {
		public enum Status : int {
			None = 0,
			OK,
			Error,
			/// <summary>
			/// NotConnect equals Error (2), and UserSuspended equals Bad (5), so the members in
			/// each pair cannot be told apart.
			/// </summary>
			NotConnect = Error,
			Timeout,
			Maintenance,

			Bad,
			UserSuspended = Bad,
			UserBanned,

			UserNone,
			ErrorUnknown,

			Max,
		};

		public static string Text(ApiResult result) {
			// ErrorUnknown and above show the error code, or "unknown" when it is empty. Bad up to
			// UserNone show the numeric status; for example, UserBanned shows 6. Lower statuses
			// index TextError, which has entries for 0 to 4.
			if (result.Status >= Status.ErrorUnknown) {
				var code = string.IsNullOrEmpty(result.ErrorCode) ? "unknown" : result.ErrorCode;
				return Utility.TextData.Get("Error5").Replace("{str}", $"{code}");
			} else if (result.Status >= Status.Bad) {
				return Utility.TextData.Get("Error5").Replace("{str}", $"{(int)result.Status}");
			}

			return Utility.TextData.Get(TextError[(int)result.Status]);
		}

		private static readonly string[] TextError = {
			"",
			"",
			"Error2",
			"Error3",
			"Error4",
		};
	}
}
