// Stand-in for the FlurryWP7SDK analytics: nothing is sent; each call is logged in Api.Log.
using System;
using System.Collections.Generic;
using System.Linq;
using FlurryWP7SDK.Models;

namespace FlurryWP7SDK
{
    public static class Api
    {
        public static readonly List<string> Log = new List<string>();

        public static void LogPageView()
        {
            Log.Add("PAGEVIEW");
        }

        public static void LogEvent(string eventName)
        {
            Log.Add(eventName);
        }

        public static void LogEvent(string eventName, List<Parameter> parameters)
        {
            Log.Add(eventName + (parameters == null ? "" : " " + string.Join(" ", parameters.Select(p => p.Name + "=" + p.Value))));
        }

        public static void LogError(string message, Exception exception)
        {
            Log.Add("ERROR " + message + ": " + exception.Message);
        }

        public static void EndTimedEvent(string eventName)
        {
            Log.Add("END " + eventName);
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
