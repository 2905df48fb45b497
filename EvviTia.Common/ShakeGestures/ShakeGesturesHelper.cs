/*
 * Detects shake gestures from the accelerometer. While Active, each reading whose strength on the
 * X or Y axis passes the threshold and reverses the direction of the previous strong reading counts
 * as one move; once MinimumRequiredMovesForShake moves fall within the shake window, ShakeGesture
 * is raised (on the sensor's thread) and counting starts again.
 */
using System;
using Microsoft.Devices.Sensors;

namespace EvviTia.ShakeGestures
{
    public class ShakeGestureEventArgs : EventArgs
    {
    }

    public class ShakeGesturesHelper
    {
        private const double ShakeThreshold = 1.3;
        private static readonly TimeSpan ShakeWindow = TimeSpan.FromSeconds(2);
        private static ShakeGesturesHelper _instance;

        private readonly Accelerometer _accelerometer = new Accelerometer();
        private bool _active;
        private int _moves;
        private int _lastDirection;
        private bool _lastAxisIsX;
        private DateTimeOffset _firstMove;

        private ShakeGesturesHelper()
        {
            MinimumRequiredMovesForShake = 5;
            _accelerometer.ReadingChanged += AccelerometerReadingChanged;
        }

        public static ShakeGesturesHelper Instance
        {
            get { return _instance ?? (_instance = new ShakeGesturesHelper()); }
        }

        public event EventHandler<ShakeGestureEventArgs> ShakeGesture;

        public int MinimumRequiredMovesForShake { get; set; }

        public bool Active
        {
            get { return _active; }
            set
            {
                if (value == _active) return;
                _active = value;
                _moves = 0;
                if (_active) _accelerometer.Start();
                else _accelerometer.Stop();
            }
        }

        private void AccelerometerReadingChanged(object sender, AccelerometerReadingEventArgs e)
        {
            var axisIsX = Math.Abs(e.X) >= Math.Abs(e.Y);
            var value = axisIsX ? e.X : e.Y;
            if (Math.Abs(value) < ShakeThreshold) return;

            var direction = Math.Sign(value);
            if (_moves > 0 && (axisIsX != _lastAxisIsX || e.Timestamp - _firstMove > ShakeWindow))
            {
                _moves = 0;
            }
            if (_moves > 0 && direction == _lastDirection) return;

            if (_moves == 0) _firstMove = e.Timestamp;
            _moves++;
            _lastAxisIsX = axisIsX;
            _lastDirection = direction;

            if (_moves >= MinimumRequiredMovesForShake)
            {
                _moves = 0;
                var handler = ShakeGesture;
                if (handler != null) handler(this, new ShakeGestureEventArgs());
            }
        }
    }
}
