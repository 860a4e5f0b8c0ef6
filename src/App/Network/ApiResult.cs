/*
 * Wraps one API call's outcome: a status, an optional JSON body and an optional error code. IsFine
 * holds only for OK, while IsError covers Error and every status ordered after it. None is
 * therefore neither fine nor an error.
 */
using UnityEngine;
using KoganeUnityLib;
using LansaNo.Utility;
using LansaNo.App.Manager;
using LitJson;
using UnityEngine.Events;

namespace LansaNo.App.Network {
	public class ApiResult {
        public NetworkStatus.Status Status { get; set; }
		public string ErrorCode { get; set; }
		public string Json { get; set; }

		public ApiResult(NetworkStatus.Status status, string json = null, string code = null) {
			Status = status;
			ErrorCode = code;
			Json = json;
		}

		public bool IsFine {
			get {
				return Status == NetworkStatus.Status.OK;
			}
		}

		public bool IsError {
			get {
				return Status >= NetworkStatus.Status.Error;
			}
		}
	}
}
