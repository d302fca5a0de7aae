// Stand-in for the analytics service's client: each call is written to standard output.
using System;

public static class DCAgent
{
    public static void reportError(string title, string message)
    {
        Console.WriteLine("DCAgent.reportError: " + title + " " + message);
    }
}

public static class DCEvent
{
    public static void onEvent(string eventId, string label)
    {
        Console.WriteLine("DCEvent.onEvent: " + eventId + " " + label);
    }
}
