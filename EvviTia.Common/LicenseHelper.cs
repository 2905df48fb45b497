/*
 * Reports whether the app runs under a trial license and whether that trial has run out. The
 * license object is created on first use and kept in a static field. The first read of
 * IsTrialExpired in trial mode stores the current time in isolated settings as the trial start.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

namespace EvviTia.Common
{
	public static class LicenseHelper
	{
		private const int TrialPeriod = 3;

		private static LicenseInformation _licenseInfo;

		public static bool IsInTrialMode
		{
			get
			{
				if (_licenseInfo == null)
				{
					_licenseInfo = new LicenseInformation();
				}
				return _licenseInfo.IsTrial();
			}
		}
		public static bool IsTrialExpired
		{
			get
			{
				if (_licenseInfo == null)
				{
					_licenseInfo = new LicenseInformation();
				}
				if (_licenseInfo.IsTrial())
				{
					var settings = IsolatedStorageSettings.ApplicationSettings;
					if (!settings.Contains("TRIALSTARTDATE"))
					{
						settings["TRIALSTARTDATE"] = DateTime.Now;
						settings.Save();
						return false;
					}
					var trialStartDate = (DateTime)settings["TRIALSTARTDATE"];
					var usageTime = (DateTime.Now - trialStartDate);
					// TotalDays is fractional, so 3.5 days after the start counts as expired while
					// exactly 3 does not.
					var timePassed = usageTime.TotalDays;
					return timePassed > TrialPeriod;
				}
				return false;
			}
		}
	}
}
