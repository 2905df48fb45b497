/*
 * Base for themed clock controls: subclasses call RaiseNavigateSettingsEvent, which invokes the
 * NavigateSettings delegate with this control only when one is assigned.
 */
using System;
using System.Windows.Controls;
using NightStandClock.Common;

namespace NightStandClock.Themes
{
    public class BaseThemedClock : UserControl
    {
        public NavigateSettingsEventHandler NavigateSettings;

        protected void RaiseNavigateSettingsEvent()
        {
            if (NavigateSettings != null)
            {
                NavigateSettings(this, new EventArgs());
            }
        }
    }
}
