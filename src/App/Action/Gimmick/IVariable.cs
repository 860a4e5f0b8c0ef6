namespace LansaNo.App.Action.Gimmick
{
    using System;

    /// <summary>
    /// A value a gimmick holds: the event actions set and read it, and its stream tells each
    /// change.
    /// </summary>
    public interface IVariable<T>
    {
        void Set(T value);
        T Get();
        IObservable<T> OnStream();
    }
}
