/*
 * Declares the handler shape, sender plus EventArgs, for navigate-settings notifications.
 */
using System;

namespace NightStandClock.Common
{
    public delegate void NavigateSettingsEventHandler(object sender, EventArgs e);
}
