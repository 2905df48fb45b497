/*
 * Gives each clock theme an explicit number, so the numbers, not the declaration order, identify a
 * theme.
 */
namespace NightStandClock
{
    public enum ClockThemes
    {
        DigitalClock=21,
        AnalogClock=20,
        FlipClock = 4,
        NixieClock = 2,
        BinaryClock = 3,
        LocalAnalogClock = 5,
        LedClockGreen = 1,
        LedClockBlue = 6,
        LedClockDarkBlue = 7,
        LedClockRed = 8,
        LedClockViolet = 9,
        LedClockYellow = 10
    }
}
