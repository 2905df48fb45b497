/*
 * Stand-in for the Flurry analytics SDK (FlurryWP7SDK): records the session and each event with
 * its parameters on the phone's record, and sends nothing.
 */
using System.Collections.Generic;
using System.Linq;
using FlurryWP7SDK.Models;
using WindowsPhone;

namespace FlurryWP7SDK
{
    public static class Api
    {
        public static void StartSession(string apiKey)
        {
            Phone.Tell("analytics: session " + apiKey);
        }

        public static void LogEvent(string eventName)
        {
            Phone.Tell("analytics: " + eventName);
        }

        public static void LogEvent(string eventName, List<Parameter> parameters)
        {
            Phone.Tell("analytics: " + eventName + " " + string.Join(", ", parameters.Select(p => p.Name + "=" + p.Value)));
        }
    }
}

namespace FlurryWP7SDK.Models
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
