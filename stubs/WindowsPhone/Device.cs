/*
 * Stand-in for the phone's device APIs: touch and gestures (System.Windows.Input), location
 * (System.Device.Location), the accelerometer (Microsoft.Devices.Sensors), XNA sound and title
 * storage (Microsoft.Xna.Framework) and the app's persisted settings (IsolatedStorageSettings).
 * Positions, readings and touches come from the phone's user through the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using WindowsPhone;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public enum TouchAction
    {
        Down = 1, Move = 2, Up = 3
    }

    public class TouchPoint
    {
        internal TouchPoint(TouchAction action, Point position)
        {
            Action = action;
            Position = position;
        }

        public TouchAction Action { get; private set; }
        public Point Position { get; private set; }
    }

    public class TouchPointCollection : List<TouchPoint>
    {
    }

    public class TouchFrameEventArgs : EventArgs
    {
        private readonly TouchPoint _point;

        internal TouchFrameEventArgs(TouchPoint point)
        {
            _point = point;
        }

        /// <summary>
        /// relativeTo is ignored and only this report's one point is returned, at the host's
        /// position; Silverlight returns every point of the touch frame, placed relative to
        /// relativeTo.
        /// </summary>
        public TouchPointCollection GetTouchPoints(UIElement relativeTo)
        {
            return new TouchPointCollection { _point };
        }
    }

    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

    public static class Touch
    {
        public static event TouchFrameEventHandler FrameReported;

        internal static void Reset()
        {
            FrameReported = null;
        }

        internal static void Report(TouchAction action, Point position)
        {
            if (FrameReported != null) FrameReported(null, new TouchFrameEventArgs(new TouchPoint(action, position)));
        }
    }
}

namespace System.Device.Location
{
    public enum GeoPositionAccuracy
    {
        Default
    }

    public enum GeoPositionStatus
    {
        Ready
    }

    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T position)
        {
            Location = position;
        }

        public T Location { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        public GeoPositionStatus Status { get; private set; }
    }

    /// <summary>Reports Ready with the phone's position once the phone knows one.</summary>
    public class GeoCoordinateWatcher
    {
        private static readonly List<GeoCoordinateWatcher> _started = new List<GeoCoordinateWatcher>();

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
        }

        internal static GeoCoordinate PhonePosition { get; set; }

        public GeoPosition<GeoCoordinate> Position { get; private set; }

        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Only StatusChanged with Ready is raised here, queued on the UI thread, and it is raised
        /// again on each Locate; the platform's watcher also raises PositionChanged and raises
        /// StatusChanged only when the status changes.
        /// </summary>
        public void Start()
        {
            lock (_started) if (!_started.Contains(this)) _started.Add(this);
            if (PhonePosition != null) Report(PhonePosition);
        }

        public void Stop()
        {
            lock (_started) _started.Remove(this);
        }

        internal static void Reset()
        {
            lock (_started) _started.Clear();
            PhonePosition = null;
        }

        /// <summary>The phone learns where it is; every started watcher reports it.</summary>
        internal static void Locate(GeoCoordinate position)
        {
            PhonePosition = position;
            List<GeoCoordinateWatcher> started;
            lock (_started) started = new List<GeoCoordinateWatcher>(_started);
            foreach (var watcher in started) watcher.Report(position);
        }

        private void Report(GeoCoordinate position)
        {
            Position = new GeoPosition<GeoCoordinate>(position);
            System.Windows.Threading.Dispatcher.Current.BeginInvoke(() =>
            {
                if (StatusChanged != null) StatusChanged(this, new GeoPositionStatusChangedEventArgs(GeoPositionStatus.Ready));
            });
        }

    }
}

namespace Microsoft.Devices.Sensors
{
    /// <summary>
    /// The platform's reading also carries a Z value; this stub has only X and Y.
    /// </summary>
    public class AccelerometerReadingEventArgs : EventArgs
    {
        internal AccelerometerReadingEventArgs(double x, double y)
        {
            X = x;
            Y = y;
            Timestamp = DateTimeOffset.Now;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public DateTimeOffset Timestamp { get; private set; }
    }

    /// <summary>Readings come from the phone's user (a shake), on the sensor's own thread.</summary>
    public class Accelerometer
    {
        private static readonly List<Accelerometer> _started = new List<Accelerometer>();

        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start()
        {
            lock (_started) if (!_started.Contains(this)) _started.Add(this);
        }

        public void Stop()
        {
            lock (_started) _started.Remove(this);
        }

        internal static void Reset()
        {
            lock (_started) _started.Clear();
        }

        internal static void Feed(double x, double y)
        {
            List<Accelerometer> started;
            lock (_started) started = new List<Accelerometer>(_started);
            foreach (var sensor in started)
            {
                if (sensor.ReadingChanged != null) sensor.ReadingChanged(sensor, new AccelerometerReadingEventArgs(x, y));
            }
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        public static void Update()
        {
        }
    }

    /// <summary>Opens files of the app's install folder (the build output).</summary>
    public static class TitleContainer
    {
        public static Stream OpenStream(string name)
        {
            return File.OpenRead(InstallPath(name));
        }

        internal static string InstallPath(string name)
        {
            var folder = Path.GetDirectoryName(Application.Current.GetType().Assembly.Location);
            return Path.Combine(folder, name.TrimStart('.', '/').Replace('\\', '/'));
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState
    {
        Playing, Stopped
    }

    /// <summary>A WAV sound; the phone tells its user what plays.</summary>
    public class SoundEffect
    {
        private SoundEffect(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        /// <summary>
        /// Only the 12-byte RIFF/WAVE header is checked and the audio data is never read, so WAV
        /// formats that XNA rejects load here.
        /// </summary>
        public static SoundEffect FromStream(Stream stream)
        {
            var header = new BinaryReader(stream).ReadBytes(12);
            if (header.Length < 12 || Encoding.ASCII.GetString(header, 0, 4) != "RIFF" || Encoding.ASCII.GetString(header, 8, 4) != "WAVE")
            {
                throw new ArgumentException("Not a WAV stream.");
            }
            var file = stream as FileStream;
            return new SoundEffect(file != null ? Path.GetFileName(file.Name) : "sound");
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance(this);
        }
    }

    public class SoundEffectInstance
    {
        private readonly SoundEffect _effect;

        internal SoundEffectInstance(SoundEffect effect)
        {
            _effect = effect;
            State = SoundState.Stopped;
        }

        public bool IsLooped { get; set; }
        /// <summary>
        /// Starts at 0 here, since nothing sets it; XNA starts an instance at 1.0 and rejects
        /// values outside 0 to 1.
        /// </summary>
        public float Volume { get; set; }
        public SoundState State { get; private set; }

        /// <summary>
        /// State stays Playing until Stop, even when the sound is not looped; in XNA it returns to
        /// Stopped when the sound ends.
        /// </summary>
        public void Play()
        {
            State = SoundState.Playing;
            WindowsPhone.Phone.Tell("sound plays " + _effect.Name + (IsLooped ? " (looped)" : string.Empty));
        }

        public void Stop()
        {
            if (State != SoundState.Playing) return;
            State = SoundState.Stopped;
            WindowsPhone.Phone.Tell("sound stops " + _effect.Name);
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings, kept in a file of the phone's storage folder (PHONE_STORAGE, by default
    /// IsolatedStore beside the host program) with DataContractSerializer.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (typeof(IsolatedStorageSettings))
                {
                    if (_applicationSettings == null)
                    {
                        _applicationSettings = new IsolatedStorageSettings();
                        _applicationSettings.Load();
                    }
                    return _applicationSettings;
                }
            }
        }

        internal static string Folder
        {
            get
            {
                return Environment.GetEnvironmentVariable("PHONE_STORAGE") ?? Path.Combine(AppContext.BaseDirectory, "IsolatedStore");
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Folder, "ApplicationSettings.xml"); }
        }

        /// <summary>Forgets what is in memory, so the next use reads the file again (a new app process).</summary>
        internal static void Reload()
        {
            lock (typeof(IsolatedStorageSettings)) _applicationSettings = null;
        }

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return _values.Remove(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (_values.TryGetValue(key, out stored) && stored is T)
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Save()
        {
            var root = new XElement("Settings");
            foreach (var pair in _values)
            {
                // A null value is not written, so after Reload its key is gone; the platform's
                // settings keep such a key.
                if (pair.Value == null) continue;
                var type = pair.Value.GetType();
                var text = new StringBuilder();
                using (var writer = XmlWriter.Create(text))
                {
                    new DataContractSerializer(type).WriteObject(writer, pair.Value);
                }
                root.Add(new XElement("Setting", new XAttribute("Key", pair.Key), new XAttribute("Type", type.AssemblyQualifiedName), XElement.Parse(text.ToString())));
            }
            Directory.CreateDirectory(Folder);
            root.Save(FilePath);
        }

        private void Load()
        {
            if (!File.Exists(FilePath)) return;
            foreach (var setting in XElement.Load(FilePath).Elements("Setting"))
            {
                var type = Type.GetType((string)setting.Attribute("Type"));
                if (type == null) continue;
                using (var reader = setting.Elements().First().CreateReader())
                {
                    _values[(string)setting.Attribute("Key")] = new DataContractSerializer(type).ReadObject(reader);
                }
            }
        }
    }
}
