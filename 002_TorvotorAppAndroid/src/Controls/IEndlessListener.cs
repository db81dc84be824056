/*
 * A single-method callback: implementers load their data when LoadData is called.
 */
namespace Torvotor.App.Android.Controls
{
    public interface IEndlessListener
    {
        void LoadData();
    }
}
