using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Xna.Framework;


namespace NightStandClock
{
    /// <summary>
    /// An IApplicationService service that manages the periodic calling of
    /// FrameworkDispatcher.Update to ensure events, completion routines, 
    /// and DispatcherTimer objects are handled correctly.
    /// </summary>
    public class XnaFrameworkDispatcherService : IApplicationService
    {
        readonly DispatcherTimer _frameworkDispatcherTimer;

        public XnaFrameworkDispatcherService()
        {
           _frameworkDispatcherTimer = new DispatcherTimer();
           // 333333 ticks is about 33 ms, or roughly 30 updates per second.
           _frameworkDispatcherTimer.Interval = TimeSpan.FromTicks(333333);
           _frameworkDispatcherTimer.Tick += frameworkDispatcherTimer_Tick;
           // An update runs right away so XNA calls made before the service starts still work.
           FrameworkDispatcher.Update();
        }

        void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }

        /// <summary>
        /// The timer runs only while the application service is active and is stopped with it.
        /// </summary>
        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            _frameworkDispatcherTimer.Start();
        }

        void IApplicationService.StopService()
        {
            _frameworkDispatcherTimer.Stop();
        }
    }
}
