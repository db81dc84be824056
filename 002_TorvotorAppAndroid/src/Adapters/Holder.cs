namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Wraps a row's item so it can be kept in a view's Tag.
    /// </summary>
    public class Holder<T> : Java.Lang.Object
    {
        public Holder(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
