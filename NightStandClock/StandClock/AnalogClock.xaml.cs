/*
 * Moves the hands of the analog face. The constructor starts a one-second dispatcher timer, and on
 * each tick Clock reads the current time and gives each hand and its shadow the same new rotation,
 * so the two always point together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace StandClock
{
	public partial class AnalogClock
	{
		private readonly DispatcherTimer _timer;

		public AnalogClock()
		{
			InitializeComponent();

			_timer = new DispatcherTimer();
			InitializeComponent();
			_timer.Tick += new EventHandler(Clock);
			_timer.Interval = TimeSpan.FromSeconds(1);
			_timer.Start();
			// The timer runs only while the face is shown.
			Loaded += (sender, e) => _timer.Start();
			Unloaded += (sender, e) => _timer.Stop();
		}

		private void Clock(object sender, EventArgs e)
		{
			RotateTransform secondsRot = new RotateTransform();
			secondsRot.Angle = DateTime.Now.Second * 6;
			Second.RenderTransform = secondsRot;
			SecondShadow.RenderTransform = secondsRot;

			RotateTransform minuteRot = new RotateTransform();
			minuteRot.Angle = DateTime.Now.Minute * 6;
			Minute.RenderTransform = minuteRot;
			MinuteShadow.RenderTransform = minuteRot;

			int hr = DateTime.Now.Hour;
			if (hr >= 12) hr -= 12;
			RotateTransform hourRot = new RotateTransform();
			// Thirty degrees per hour plus half a degree per minute, using integer division: 15:45
			// becomes 3*30 + 22 = 112 degrees.
			hourRot.Angle = hr * (360 / 12) + DateTime.Now.Minute / 2;
			Hour.RenderTransform = hourRot;
			HourShadow.RenderTransform = hourRot;
		}
	}
}
