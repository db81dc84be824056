using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Xamarin.Android.Controls;
using Torvotor.App.Android.Model.Materials;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Raised with the material group the user chose to edit.
    /// </summary>
    public delegate void OnEditMaterialGroup(MaterialGroupData groupTaskData);

    /// <summary>
    /// Kind of attached media file.
    /// </summary>
    public enum MultimediaType
    {
        Document,
        Image,
        Video
    }

}
