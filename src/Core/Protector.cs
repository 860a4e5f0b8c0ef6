namespace LansaNo.Core
{
    /// <summary>
    /// Masks a value in memory with a key of its own: Mask(Mask(x)) == x, so the same call stores
    /// and reads a value.
    /// </summary>
    public class Protector
    {
        readonly int _Key = new System.Random().Next(1, int.MaxValue);

        public int Mask(int value)
        {
            return value ^ _Key;
        }
    }
}
