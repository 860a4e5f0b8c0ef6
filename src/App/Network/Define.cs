/*
 * Network constants; Version is sent as app_version by version checks.
 */
namespace LansaNo.App.Network
{
	public static class Define
	{
		public const string UrlServer = "";
		public static int Version = 1;
	}
}
