namespace LansaNo.App.Collection
{
    /// <summary>
    /// A part of a tab that TabController switches with it.
    /// </summary>
    public interface ITab
    {
        void Active();
        void Inactive();
    }
}
