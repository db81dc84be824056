/*
 * Raises OnNotMovingEvent when the device has stayed still for more than 10 seconds of sensor
 * time. It uses the gyroscope, or the accelerometer if there is no gyroscope. EnableDetection
 * registers for sensor events. DisableDetection unregisters and resets all tracking state, so the
 * next enable starts fresh. OnSensorChanged compares the magnitudes of successive readings and
 * keeps a decaying sum of their changes. A sum above 0.5 counts as movement.
 */
using Android.Content;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Util;
using System;

namespace Torvotor.App.Android.Services.Sensor
{
    public class MovementDetectionService : Java.Lang.Object, ISensorEventListener
    {
        private SensorManager sensorManager;
        private Context context;
        private float lastAcceleration;
        private float acceleration;
        private float currentAcceleration;
        /// <summary>
        /// This holds the sensor timestamp, in nanoseconds, of the last movement or event. Zero
        /// means no event has been seen since construction or the last disable.
        /// </summary>
        private long lastMovementTime;
        private global::Android.Hardware.Sensor movementSensor;

        public NotMovingEvent OnNotMovingEvent { get; set; }

        public MovementDetectionService(Context context)
        {
            this.context = context;

            sensorManager = (SensorManager)context.GetSystemService(Context.SensorService);
            movementSensor = sensorManager.GetDefaultSensor(SensorType.Gyroscope);
            if (movementSensor == null)
            {
                movementSensor = sensorManager.GetDefaultSensor(SensorType.Accelerometer);
            }
        }

        public void EnableDetection()
        {
            sensorManager.RegisterListener(this, movementSensor, SensorDelay.Normal);
        }

        public void DisableDetection()
        {
            sensorManager.UnregisterListener(this, movementSensor);
            // The second call removes this listener from every sensor, not just movementSensor.
            sensorManager.UnregisterListener(this);
            lastAcceleration = 0;
            acceleration = 0;
            currentAcceleration = 0;
            lastMovementTime = 0;
        }

        public void OnAccuracyChanged(global::Android.Hardware.Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            if (e.Sensor.Type == SensorType.Gyroscope || e.Sensor.Type == SensorType.Accelerometer)
            {
                // The first event only sets the reference time and does not compute an
                // acceleration.
                if (lastMovementTime == 0)
                {
                    lastMovementTime = e.Timestamp;
                    return;
                }

                float x = e.Values[0];
                float y = e.Values[1];
                float z = e.Values[2];
                lastAcceleration = currentAcceleration;
                currentAcceleration = FloatMath.Sqrt(x * x + y * y + z * z);
                // Right after a reset, lastAcceleration is 0, so the first delta is the whole
                // magnitude. For an accelerometer at rest, that is about 9.8, which is read as
                // movement.
                float delta = currentAcceleration - lastAcceleration;
                // Each event scales the old sum by 0.9 and adds the new delta. With zero deltas,
                // 9.8 falls below 0.5 after about 29 events.
                acceleration = acceleration * 0.9f + delta;
                if (acceleration > 0.5)
                {
                    lastMovementTime = e.Timestamp;
                    return;
                }
                
                long timeSinceMovement = e.Timestamp - lastMovementTime;
                // Resetting the time after firing means the event repeats at most once per 10
                // seconds of continued stillness.
                if (timeSinceMovement > 10000000000L) // 10 Seconds
                {
                    // device not moving for sometime
                    lastMovementTime = e.Timestamp;
                    if (OnNotMovingEvent != null)
                    {
                        OnNotMovingEvent();
                    }
                }
            }
        }
    }
}
