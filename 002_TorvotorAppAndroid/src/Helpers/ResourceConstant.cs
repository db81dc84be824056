namespace Torvotor.App.Android.Helpers
{
    /// <summary>
    /// Resource ids under the names of what they show.
    /// </summary>
    public static class ResourceConstant
    {
        public static class Drawables
        {
            public const int TaskWithoutBackground = Resource.Drawable.task_without_background;
        }
    }
}
