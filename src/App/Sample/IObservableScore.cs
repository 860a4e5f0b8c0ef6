namespace LansaNo.App.Sample
{
    using System;

    /// <summary>
    /// Sends the score each time it changes.
    /// </summary>
    public interface IObservableScore
    {
        IObservable<int> GetScore();
    }
}
