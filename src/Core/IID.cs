namespace LansaNo.Core
{
    /// <summary>
    /// Hands out IDs, a new one on each call.
    /// </summary>
    public interface IID
    {
        int GetID();
    }
}
