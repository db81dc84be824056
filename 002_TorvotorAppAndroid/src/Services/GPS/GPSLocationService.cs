/*
 * Started background service that listens to the GPS and network location providers, keeps the
 * best fix seen so far and broadcasts each improvement for GPSLocationReceiver to pick up. The
 * sampling period is read in minutes from app settings. It serves as the minimum time between
 * provider updates and as the age gap beyond which a newer fix always wins. Updates are requested
 * in OnCreate and removed in OnDestroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Services.GPS
{
    [Service(Enabled = true)]
    public class GPSLocationService : Service, ILocationListener
    {
        private LocationManager locationManager;
        private Location currentLocation;
        private long samplingPeriod;

        public override void OnCreate()
        {
            base.OnCreate();
            locationManager = (LocationManager)GetSystemService(LocationService);

            // The setting is in minutes. A missing or non-numeric value falls back to 5, which
            // becomes 5 * 60 * 1000 = 300000 ms.
            string sampling = AppSettingsService.Instance.GetSafeSetting("gps.sampling.period", "5");
            long period;
            if (!long.TryParse(sampling, out period))
            {
                period = 5;
            }

            samplingPeriod = period * 60 * 1000;

            // Only providers enabled at creation are registered. OnProviderEnabled is empty, so a
            // provider turned on later is not picked up.
            if (locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                locationManager.RequestLocationUpdates(LocationManager.GpsProvider, samplingPeriod, 0, this);
            }

            if (locationManager.IsProviderEnabled(LocationManager.NetworkProvider))
            {
                locationManager.RequestLocationUpdates(LocationManager.NetworkProvider, samplingPeriod, 0, this);
            }
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means clients cannot bind, so the service can only be started.
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Sticky asks the system to recreate the service after it is killed, which reruns
            // OnCreate and registers for updates again.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            locationManager.RemoveUpdates(this);
            base.OnDestroy();
        }

        public void OnLocationChanged(Location location)
        {
            if (isBetterLocation(location, currentLocation))
            {
                currentLocation = location;
                // The receiver reads this action name and extra key.
                var i = new Intent("GPSLocationService");
                i.PutExtra("LocationServiceData", location);
                SendBroadcast(i);
            }
        }

        public void OnProviderDisabled(string provider) { }
        public void OnProviderEnabled(string provider) { }
        public void OnStatusChanged(string provider, Availability status, Bundle extras) { }

        /// <summary>
        /// A fix more than one sampling period newer always wins, and one more than a period older
        /// always loses. Otherwise the fix wins if it has a lower accuracy radius, or if it is
        /// newer and no less accurate, or if it is newer, from the same provider and at most 200
        /// metres less accurate. Example with a 300000 ms period: a fix 10 s newer at 50 m against
        /// 30 m gives a delta of 20, so it wins only if both came from the same provider.
        /// </summary>
        protected bool isBetterLocation(Location location, Location currentBestLocation)
        {
            if (currentBestLocation == null)
            {
                return true;
            }

            var timeDelta = location.Time - currentBestLocation.Time;
            var isSignificantlyNewer = timeDelta > samplingPeriod;
            var isSignificantlyOlder = timeDelta < -samplingPeriod;
            var isNewer = timeDelta > 0;

            if (isSignificantlyNewer)
            {
                return true;
            }

            if (isSignificantlyOlder)
            {
                return false;
            }

            // Accuracy is an error radius in metres, so lower is better. The difference is
            // truncated toward zero, so a gap under one metre counts as equal.
            var accuracyDelta = (int)(location.Accuracy - currentBestLocation.Accuracy);
            var isMoreAccurate = accuracyDelta < 0;
            var isLessAccurate = accuracyDelta > 0;
            var isSignificantlyLessAccurate = accuracyDelta > 200;

            var isFromSameProvider = isSameProvider(location.Provider, currentBestLocation.Provider);

            if (isMoreAccurate)
            {
                return true;
            }

            if (isNewer && !isLessAccurate)
            {
                return true;
            }
            if (isNewer && !isSignificantlyLessAccurate)
            {
                if (isFromSameProvider)
                {
                    return true;
                }
            }

            return false;
        }

        private bool isSameProvider(string provider1, string provider2)
        {
            // Two null provider names count as equal, and a null first name does not throw.
            if (provider1 == null)
            {
                return provider2 == null;
            }
            return provider1.Equals(provider2);
        }
    }
}
