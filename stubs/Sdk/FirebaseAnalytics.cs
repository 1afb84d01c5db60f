/*
 * Stand-in for Firebase Analytics (Firebase.Analytics): LogEvent prints the event and its
 * parameters instead of sending them. Only the members the game calls.
 */
using System;
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly string Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static string ParameterValue => "value";

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var pairs = new List<string>();
            foreach (Parameter parameter in parameters ?? Array.Empty<Parameter>())
            {
                pairs.Add(parameter.Name + "=" + parameter.Value);
            }
            Console.WriteLine("[Firebase] LogEvent " + name + " (" + string.Join(", ", pairs) + ")");
        }
    }
}
