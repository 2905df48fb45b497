/*
 * The clock faces: each shows the time through its view's bindings, in portrait and landscape;
 * rotation, dimming by a swipe and the flashlight on a shake.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    /// <summary>
    /// Runs every clock theme in portrait and landscape and checks that the right view is shown and
    /// that its bound parts carry the current hour and minute. Each theme's parts are read in their
    /// own way: texts, digit image paths, dot opacities or hand angles. Other tests cover turning
    /// the phone before and after the trial screen, dimming by swipes, and when accelerometer
    /// readings do or do not count as a shake that shows the flashlight.
    /// </summary>
    public class FaceTests
    {
        /// <summary>
        /// Yields each ClockThemes value twice, first with landscape false and then true, so the
        /// theory runs twice as many cases as there are themes.
        /// </summary>
        public static IEnumerable<object[]> Faces()
        {
            foreach (ClockThemes theme in Enum.GetValues(typeof(ClockThemes)))
            {
                yield return new object[] { theme, false };
                yield return new object[] { theme, true };
            }
        }

        /// <summary>Shows the face the way the app does: the theme is loaded on coming back from settings.</summary>
        private static void ShowFace(ClockThemes theme, bool landscape)
        {
            Phone.Invoke(() => App.ViewModel.CurrentTheme = new ClockThemeView { Title = theme.ToString(), Theme = theme });
            Phone.Rotate(landscape);
            Phone.Tap("infoButton");
            Phone.Back();
        }

        [Theory]
        [MemberData(nameof(Faces))]
        public void EachFaceShowsTheCurrentTime(ClockThemes theme, bool landscape)
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                ShowFace(theme, landscape);
                PhoneSession.FaceTicked();
                var now = DateTime.Now;
                var screen = phone.Screen;
                var hh = now.ToString("hh");
                var mm = now.ToString("mm");

                // Maps a theme to the prefix of its view's name: every theme whose name starts
                // with "Led" shares the LedClock views, and the others keep their own names.
                var variant = theme.ToString().StartsWith("Led") ? "LedClock" : theme == ClockThemes.LocalAnalogClock ? "LocalAnalogClock" : theme.ToString();
                // LocalAnalogClock is expected in its Portrait view even when turned; every other
                // face must switch to its Landscape view.
                Assert.Contains(variant + (landscape && theme != ClockThemes.LocalAnalogClock ? "Landscape" : "Portrait"), screen);
                switch (theme)
                {
                    case ClockThemes.FlipClock:
                        Assert.Contains("Flip #Hours Value \"" + hh + "\"", screen);
                        Assert.Contains("Flip #Minutes Value \"" + mm + "\"", screen);
                        break;
                    case ClockThemes.NixieClock:
                        // Only the hour's units digit (second character of hh) and the minute's
                        // tens digit (first character of mm) are checked. At 09:47, for example,
                        // the expected images are 9_act.png and 4_act.png.
                        Assert.Contains("#hoursUnits image /NightStandClock;component/Images/Nixie/digits/" + hh[1] + "_act.png", screen);
                        Assert.Contains("#minutesTens image /NightStandClock;component/Images/Nixie/digits/" + mm[0] + "_act.png", screen);
                        break;
                    case ClockThemes.BinaryClock:
                        // Reads the Dot lines in screen order: a dot whose line mentions opacity
                        // counts as 0 (off), and any other dot counts as 1.
                        var bits = string.Concat(screen.Split('\n').Where(l => l.Trim().StartsWith("Dot")).Select(l => l.Contains("opacity") ? '0' : '1'));
                        // Uses the 24-hour Hour and pads each digit's binary form to 2, 4, 3 and 4
                        // bits. At 21:47 this gives 10, 0001, 100 and 0111, which makes 13 bits.
                        var expected = Convert.ToString(now.Hour / 10, 2).PadLeft(2, '0') + Convert.ToString(now.Hour % 10, 2).PadLeft(4, '0')
                            + Convert.ToString(now.Minute / 10, 2).PadLeft(3, '0') + Convert.ToString(now.Minute % 10, 2).PadLeft(4, '0');
                        // Only the first 13 dots are compared, so any dots after them are not
                        // checked.
                        Assert.Equal(expected, bits.Substring(0, 13));
                        break;
                    case ClockThemes.AnalogClock:
                        // In landscape the hour hand turns half a degree per minute of the day, so
                        // 14:30 gives (14·60+30)/2 = 435. In portrait it turns 30 degrees per
                        // 12-hour hour with integer division and no minute part, so 02:30 gives
                        // 60.
                        var hourAngle = landscape ? (now.Hour * 60 + now.Minute) / 2.0 : 360 * int.Parse(hh) / 12;
                        // The invariant culture keeps a "." in a fractional angle such as 435.5.
                        Assert.Contains("Canvas #hourHand rotated " + hourAngle.ToString(CultureInfo.InvariantCulture), screen);
                        // The minute hand turns 6 degrees per minute, so minute 47 gives 282.
                        Assert.Contains("Canvas #minuteHand rotated " + now.Minute * 6, screen);
                        break;
                    case ClockThemes.LocalAnalogClock:
                        Assert.Contains("Canvas #Minute rotated " + now.Minute * 6, screen);
                        break;
                    case ClockThemes.DigitalClock:
                        Assert.Contains("TextBlock #hours \"" + hh + "\"", screen);
                        Assert.Contains("TextBlock #minutes \"" + mm + "\"", screen);
                        // The day is matched by its enum name, such as "Monday".
                        Assert.Contains("\"" + now.DayOfWeek + "\"", screen);
                        break;
                    default:
                        // This case is every theme the switch does not list, which the view check
                        // above treats as LED faces. They must show the bitmap at that size, and
                        // their hh and mm are read with Shown.
                        Assert.Contains("Image #ledImage image bitmap 1350x270", screen);
                        Assert.Equal(hh, phone.Shown("hoursLed"));
                        Assert.Equal(mm, phone.Shown("minutesLed"));
                        break;
                }
            }
        }
    
        /// <summary>
        /// While the trial screen is up a turn leaves the page in PortraitUp. After it is dismissed
        /// the page follows the turn, and the default LED face changes view in both directions.
        /// </summary>
        [Fact]
        public void LandscapeOnlyOnceTheTrialScreenIsDismissedAndTheFaceFollowsTheTurn()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start();
                Phone.Rotate(true);
                Assert.Contains("MainPage (PortraitUp)", phone.Screen);

                Phone.Tap("CONTINUE TRIAL");
                Phone.Rotate(true);
                Assert.Contains("MainPage (LandscapeLeft)", phone.Screen);
                Assert.Contains("LedClockLandscape", phone.Screen);

                Phone.Rotate(false);
                Assert.Contains("LedClockPortrait", phone.Screen);
            }
        }

        /// <summary>
        /// Vertical swipes raise or lower the opacity of the dark overlay: 150 gives 0.5, a further
        /// 300 stops at 0.7, and -600 brings it down to 0.
        /// </summary>
        [Fact]
        public void SwipingDimsTheScreenWithinItsBounds()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Swipe(0, 150);
                Assert.Contains("Grid #darkGrid opacity 0.5", phone.Screen);
                Phone.Swipe(0, 300);
                Assert.Contains("Grid #darkGrid opacity 0.7", phone.Screen);
                Phone.Swipe(0, -600);
                // Carriage returns are dropped first, so the trailing "\n" then proves the value
                // is exactly 0 and not 0.x.
                Assert.Contains("Grid #darkGrid opacity 0\n", phone.Screen.Replace("\r", string.Empty));

                Phone.Rotate(true);
                // In landscape a horizontal swipe dims instead: -90 along x takes the opacity from
                // 0 to 0.3.
                Phone.Swipe(-90, 0);
                Assert.Contains("Grid #darkGrid opacity 0.3", phone.Screen);
            }
        }

        [Fact]
        public void ShakeTurnsTheFlashlightOnAndADoubleTapEndsIt()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Assert.DoesNotContain("flashlightGrid", phone.Screen);

                Phone.Shake();
                Assert.Contains("Grid #flashlightGrid", phone.Screen);
                // The second argument asks for a double tap, as the test's name has it.
                Phone.Tap("stop flashlight", true);
                Assert.DoesNotContain("flashlightGrid", phone.Screen);
            }
        }

        /// <summary>
        /// Readings are fed straight to the accelerometer, and the screen is read after
        /// Phone.Settle.
        /// </summary>
        [Fact]
        public void OnlyEightStrongMovesToAndFroMakeAShake()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                // Seven strong readings alternating ±1.8 stay one short of the eight named in the
                // test.
                for (var i = 0; i < 7; i++) Microsoft.Devices.Sensors.Accelerometer.Feed(i % 2 == 0 ? 1.8 : -1.8, 0);
                // Weak ±0.5 readings after them must not complete the count.
                for (var i = 0; i < 8; i++) Microsoft.Devices.Sensors.Accelerometer.Feed(0.5 * (i % 2 == 0 ? 1 : -1), 0);
                Phone.Settle();
                Assert.DoesNotContain("flashlightGrid", phone.Screen);

                // Eight readings at full strength but all with the same sign make no to and fro,
                // so there is still no shake.
                for (var i = 0; i < 8; i++) Microsoft.Devices.Sensors.Accelerometer.Feed(1.8, 0);
                Phone.Settle();
                Assert.DoesNotContain("flashlightGrid", phone.Screen);
            }
        }
    }
}
