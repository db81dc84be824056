/*
 * Declares NotMovingEvent, a callback that takes no arguments and returns nothing.
 */
using Android.Views;
using Android.Content;
using Android.Hardware;

namespace Torvotor.App.Android.Services.Sensor
{
    public delegate void NotMovingEvent();
}
