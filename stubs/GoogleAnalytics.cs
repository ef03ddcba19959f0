// Stand-in for the Google Analytics plug-in and its service: hits are kept and printed, nothing is sent.
using System;
using System.Collections.Generic;

public class GoogleAnalyticsClient
{
    // Kept as "<category> <action> <label> <value>", the label in quotes.
    public void SendEventHit(string category, string action, string label, int value, bool nonInteraction)
    {
        GoogleAnalytics.hit(category + " " + action + " \"" + label + "\" " + value);
    }
}

public static class GoogleAnalytics
{
    // Every hit so far, in order, as printed after "analytics: ".
    public static List<string> hits = new List<string>();
    static readonly GoogleAnalyticsClient client = new GoogleAnalyticsClient();

    internal static void hit(string line)
    {
        hits.Add(line);
        Console.WriteLine("analytics: " + line);
    }

    public static void StartTracking() { hit("start tracking"); }
    public static GoogleAnalyticsClient Client => client;
}
