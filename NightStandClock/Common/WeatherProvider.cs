/*
 * Declares a WeatherProvider class whose only member is an empty parameterless constructor.
 */
using System.Device.Location;
using System.Net.NetworkInformation;
using NightStandClock.Common;
using System.Windows;

namespace NightStandClock.Common
{
    public class WeatherProvider
    {
          
        public WeatherProvider()
        {
          
        }

       
    }
}
