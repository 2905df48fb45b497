/*
 * Shows the time in binary with six columns of Dot objects, which hold the tens and units digits
 * of hour, minute and second. Loaded builds the columns in LayoutRoot, shows the time at once and
 * starts a one-second DispatcherTimer. Unloaded stops and unhooks the timer and removes the dots.
 * Each refresh reads the clock, splits each value into digits and switches each dot On or Off by
 * its bit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace NightStandClock.Themes.BinaryClock
{
    public partial class BinaryClockControl : UserControl
    {
        /// <summary>
        /// Sizes match the largest digit each column holds: hour tens reach 2 (two bits), minute
        /// and second tens reach 5 (three bits), and units reach 9 (four bits).
        /// </summary>
        private readonly Dot[] _tensHour = new Dot[2];
        private readonly Dot[] _tensMinute = new Dot[3];
        private readonly Dot[] _tensSecond = new Dot[3];
        private readonly Dot[] _unitsHour = new Dot[4];
        private readonly Dot[] _unitsMinute = new Dot[4];
        private readonly Dot[] _unitsSecond = new Dot[4];
        /// <summary>
        /// Digits from the last reading: fields ending in 1 hold tens and fields ending in 2 hold
        /// units.
        /// </summary>
        private int _h1;
        private int _h2;
        private int _m1;
        private int _m2;
        private int _s1;
        private int _s2;
        private DispatcherTimer _timer;            

        public BinaryClockControl()
        {
            InitializeComponent();
            Loaded += BinaryClockControlLoaded;
            Unloaded += BinaryClockControlUnloaded;

            // The timer is created here but started only in the Loaded handler.
            _timer = new DispatcherTimer {Interval = new TimeSpan(0, 0, 0, 0, 1000)};
        }

        private void BinaryClockControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Unhooking Tick and clearing the children let a later Loaded rebuild the dots and
            // attach Tick just once.
            _timer.Stop();
            _timer.Tick -= Tick;
            LayoutRoot.Children.Clear();
        }

        private void BinaryClockControlLoaded(object sender, RoutedEventArgs e)
        {
            SetHour();
            SetMinute();
            SetSecond();
            // Refreshing before Start shows the time without waiting one interval.
            RefreshTime();
            _timer.Tick += Tick;
            _timer.Start();
        }

        public string Hour { get; set; }
        public string Minute { get; set; }
        public string Second { get; set; }

        private void Tick(object sender, EventArgs e)
        {
            RefreshTime();
        }

        /// <summary>
        /// Dots sit 20 apart, with Y growing downward. Every column's lowest dot is at Y 30, so
        /// columns of 2, 3 and 4 dots share a bottom line.
        /// </summary>
        private void SetHour()
        {
            for (int i = 0; i < 2; i++)
            {
                var transform = new TranslateTransform();
                _tensHour[i] = new Dot();
                transform.X = -1*60;
                transform.Y = (20*i + 20) - 10;
                LayoutRoot.Children.Add(_tensHour[i]);
                _tensHour[i].RenderTransform = transform;
            }
            for (int i = 0; i < 4; i++)
            {
                var transform = new TranslateTransform();
                _unitsHour[i] = new Dot();
                transform.X = -1*40;
                transform.Y = ((i - 1)*20) - 10;
                LayoutRoot.Children.Add(_unitsHour[i]);
                _unitsHour[i].RenderTransform = transform;
            }
        }

        private void SetMinute()
        {
            for (int i = 0; i < 3; i++)
            {
                var transform = new TranslateTransform();
                _tensMinute[i] = new Dot();
                transform.X = -1*10;
                transform.Y = (20*i) - 10;
                LayoutRoot.Children.Add(_tensMinute[i]);
                _tensMinute[i].RenderTransform = transform;
            }
            for (int i = 0; i < 4; i++)
            {
                var transform = new TranslateTransform();
                _unitsMinute[i] = new Dot();
                transform.X = 1*10;
                transform.Y = ((i - 1)*20) - 10;
                LayoutRoot.Children.Add(_unitsMinute[i]);
                _unitsMinute[i].RenderTransform = transform;
            }
        }

        private void SetSecond()
        {
            for (int i = 0; i < 3; i++)
            {
                var transform = new TranslateTransform();
                _tensSecond[i] = new Dot();
                transform.X = 1*40;
                transform.Y = (20*i) - 10;
                LayoutRoot.Children.Add(_tensSecond[i]);
                _tensSecond[i].RenderTransform = transform;
            }
            for (int i = 0; i < 4; i++)
            {
                var transform = new TranslateTransform();
                _unitsSecond[i] = new Dot();
                transform.X = 1*60;
                transform.Y = ((i - 1)*20) - 10;
                LayoutRoot.Children.Add(_unitsSecond[i]);
                _unitsSecond[i].RenderTransform = transform;
            }
        }

        private void RefreshTime()
        {
            GetClientTime();
            HighLightBulbs(_tensHour, _h1, 2);
            HighLightBulbs(_unitsHour, _h2, 4);
            HighLightBulbs(_tensMinute, _m1, 3);
            HighLightBulbs(_unitsMinute, _m2, 4);
            HighLightBulbs(_tensSecond, _s1, 3);
            HighLightBulbs(_unitsSecond, _s2, 4);
        }

        private void GetClientTime()
        {
            Hour = Convert.ToString(DateTime.Now.Hour);
            Minute = Convert.ToString(DateTime.Now.Minute);
            Second = Convert.ToString(DateTime.Now.Second);
            GetTensAndUnits(Hour, out _h1, out _h2);
            GetTensAndUnits(Minute, out _m1, out _m2);
            GetTensAndUnits(Second, out _s1, out _s2);
        }

        /// <summary>
        /// Splits a decimal value by integer division: "47" gives tens 4 and units 7, and "5" gives
        /// 0 and 5.
        /// </summary>
        private void GetTensAndUnits(string number, out int tens, out int units)
        {
            int n = Convert.ToInt16(number);
            tens = n/10;
            units = n%10;
        }

        /// <summary>
        /// Dot index 0 takes the most significant bit, so the top dot has the highest place value.
        /// Example: value 5 with total 4 gives "0101", which turns dots[1] and dots[3] on and
        /// dots[0] and dots[2] off.
        /// </summary>
        private void HighLightBulbs(IList<Dot> dots, int value, int total)
        {
            string bin = Convert.ToString(value, 2).PadLeft(total, '0');
            for (int i = bin.Length; i > 0; i--)
            {
                // Each pass reads the last remaining character, which is the bit for position i -
                // 1. The trim at the end of the pass moves the next pass one bit to the left.
                string bit = bin.Substring(bin.Length - 1, 1);
                if (bit == "1")
                {
                    dots[i - 1].On();
                }
                else
                {
                    dots[i - 1].Off();
                }
                bin = bin.Substring(0, bin.Length - 1);
            }
        }
    }
}
