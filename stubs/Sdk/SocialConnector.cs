/*
 * Stand-in for SocialConnector (the native share sheet plugin): Share prints what it would share,
 * with the image path and whether that file exists, between the OnApplicationPause(true) and
 * (false) that the share sheet brings on the phone. Only the members the game calls.
 */
using System;
using System.IO;

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url = null, string textureUrl = null)
        {
            string line = "[SocialConnector] Share text=\"" + OneLine(text) + "\"";
            if (!string.IsNullOrEmpty(url))
            {
                line += " url=" + url;
            }
            if (string.IsNullOrEmpty(textureUrl))
            {
                line += " image=none";
            }
            else
            {
                line += " image=" + textureUrl + (File.Exists(textureUrl) ? " (exists)" : " (missing)");
            }
            StandIn.GameDriver.OverTheGame(() => Console.WriteLine(line));
        }

        // The message spans lines; print it on one.
        private static string OneLine(string text)
        {
            return (text ?? "").Replace("\r", "").Replace("\n", "\\n");
        }
    }
}
