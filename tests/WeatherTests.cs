/*
 * Weather by location: the app asks the weather service (the stand-in, in-process on a free
 * loopback port, reached as the phone's HTTP proxy) once the phone knows where it is.
 */
using System;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows.Threading;
using WeatherService;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    public class WeatherTests
    {
        /// <summary>
        /// One reading sits exactly where the first test locates the phone (21°C, code 113) and the
        /// other near where it moves next (12°C, code 296).
        /// </summary>
        private static readonly Reading[] Readings =
        {
            new Reading { Latitude = 52.23, Longitude = 21.01, WeatherCode = 113, TemperatureC = 21 },
            new Reading { Latitude = 51.51, Longitude = -0.13, WeatherCode = 296, TemperatureC = 12 }
        };

        /// <summary>
        /// Picks the day or night icon text by whether now lies strictly between 05:00 and 20:00
        /// today, so the expected icon follows the clock the test runs at.
        /// </summary>
        private static string Icon(string day, string night)
        {
            var now = DateTime.Now;
            return now > DateTime.Today.AddHours(5) && now < DateTime.Today.AddHours(20) ? day : night;
        }

        private static WeatherServer StartWeather(bool celsius)
        {
            // Port 0 lets the server take a free port, which Port then reports for the proxy
            // address that routes the app's web requests to it.
            var server = new WeatherServer(Readings, 0);
            server.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
            // Weather, location and the unit choice are saved before the app starts so it reads
            // them at launch.
            var settings = IsolatedStorageSettings.ApplicationSettings;
            settings["ShowWeather"] = true;
            settings["UseLocation"] = true;
            settings["UseCelsius"] = celsius;
            settings.Save();
            return server;
        }

        private static void WaitFor(PhoneSession phone, string text)
        {
            // Polls up to 50 times at 0.1 s, about five seconds, then asserts so a failure reports
            // the screen text.
            for (var i = 0; i < 50 && !phone.Screen.Contains(text); i++) Phone.Wait(0.1);
            Assert.Contains(text, phone.Screen);
        }

        [Fact]
        public void WeatherOfWhereThePhoneIsInCelsiusAndAgainEachHour()
        {
            using (var phone = new PhoneSession())
            {
                var server = StartWeather(true);
                try
                {
                    phone.StartPastTrial();
                    Assert.Equal("loading...", phone.Shown("weatherTemperature"));

                    Phone.Locate(52.23, 21.01);
                    WaitFor(phone, "TextBlock #weatherDetails \"21°C, Clear\"");
                    Assert.Equal("21°C", phone.Shown("weatherTemperature"));
                    Assert.Equal(Icon("1", "C"), phone.Shown("weatherIcon"));

                    // Moving the phone does not refetch at once: the old 21°C stays until the
                    // dispatcher is advanced an hour, and the next request returns the nearby
                    // London reading.
                    Phone.Locate(51.5, -0.1);
                    Phone.Wait(0.5);
                    Assert.Equal("21°C", phone.Shown("weatherTemperature"));
                    Dispatcher.Current.Advance(TimeSpan.FromHours(1));
                    WaitFor(phone, "TextBlock #weatherDetails \"12°C, Light rain\"");
                    Assert.Equal(Icon("7", "Q"), phone.Shown("weatherIcon"));
                }
                finally
                {
                    server.Stop();
                }
            }
        }

        [Fact]
        public void FahrenheitWhenCelsiusIsOffAndAConnectionProblemWithoutTheService()
        {
            using (var phone = new PhoneSession())
            {
                var server = StartWeather(false);
                phone.StartPastTrial();
                Phone.Locate(52.23, 21.01);
                // With Celsius off, 21°C is shown as 70° (21 × 9/5 + 32 = 69.8, rounded).
                WaitFor(phone, "TextBlock #weatherDetails \"70°, Clear\"");

                // Once the service is gone, the hourly refresh replaces the temperature with a
                // connection problem.
                server.Stop();
                Dispatcher.Current.Advance(TimeSpan.FromHours(1));
                WaitFor(phone, "TextBlock #weatherTemperature \"connection problem\"");
            }
        }

        [Fact]
        public void NoWeatherWithoutTheSettings()
        {
            using (var phone = new PhoneSession())
            {
                // Without the saved weather settings, a known location starts no request, so
                // neither the loading text nor a degree sign appears.
                phone.StartPastTrial();
                Phone.Locate(52.23, 21.01);

                Assert.DoesNotContain("loading", phone.Screen);
                Assert.DoesNotContain("°", phone.Screen);
            }
        }
    }
}
