/*
 * Finds a present in PresentAssets.Presents by code and returns its description or name, or null
 * when no entry matches.
 */
using System.Linq;

namespace LansaNo.App.Collection
{
  public class PresentAssetsUtil
  {
    /// <summary>
    /// 説明文を返却する
    /// </summary>
    /// <param name="code">プレゼントコード</param>
    /// <returns>説明文</returns>
    public static string GetDescription(string code)
    {
      // Scans from the start, so the first ordinal, case-sensitive match wins; a null code matches
      // nothing.
      var present = PresentAssets.Presents.ToList().Find(d => d.Code.Equals(code));
      if (present == null)
      {
        return null;
      }
      return present.Desc;
    }

    /// <summary>
    /// 商品名を返却する
    /// </summary>
    /// <param name="code">プレゼントコード</param>
    /// <returns>商品名</returns>
    public static string GetName(string code)
    {
      var present = PresentAssets.Presents.ToList().Find(d => d.Code.Equals(code));
      if (present == null)
      {
        return null;
      }
      return present.Name;
    }
  }
}
