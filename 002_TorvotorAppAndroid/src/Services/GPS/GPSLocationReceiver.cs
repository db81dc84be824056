/*
 * Receives location broadcasts and keeps the latest fix. It reports each fix through WorkerService
 * with the signed-in worker's id and a UTC timestamp, then passes it to an optional callback.
 */
using System;
using Android.Content;
using Android.Locations;
using Torvotor.Common.Logging;
using Torvotor.Core.Service.Impl;
using Torvotor.Core.Service.Dto.Worker;

namespace Torvotor.App.Android.Services.GPS
{
    public class GPSLocationReceiver : BroadcastReceiver
    {
        public Location LastLocation { get; set; }
        public OnLocationChanged OnLocationChanged { get; set; }

        public GPSLocationReceiver(Context context)
        {
            var locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
            // Seeds LastLocation from the network provider's cached fix so callers have a value
            // before the first broadcast. This can be null if no fix is cached.
            LastLocation = locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            ApplicationLogging.LogInfo("GPSLocationReceiver :: GPS location received");
            // The extra key must match the one GPSLocationService puts on its broadcast.
            LastLocation = (Location)intent.Extras.Get("LocationServiceData");

            var locationDto = new WorkerLocationDto();
            locationDto.WorkerBizId = TorvotorApp.AppContext.User.BizId;
            locationDto.Latitude = LastLocation.Latitude;
            locationDto.Longitude = LastLocation.Longitude;
            locationDto.Altitude = LastLocation.Altitude;
            locationDto.Speed = LastLocation.Speed;
            locationDto.Bearing = LastLocation.Bearing;
            // The timestamp is the time of receipt in UTC, not the fix's own time.
            locationDto.Time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

            // The callback runs only after this send call returns.
            WorkerService.Instance.SendWorkerLocation(locationDto);

            if (OnLocationChanged != null)
            {
                OnLocationChanged(LastLocation);
            }
        }
    }
}
