// Stand-in for Google Analytics for Unity (v4): the tracker instance; transactions it is told to
// log are printed.
using UnityEngine;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        EngineHost.Print("Google Analytics: transaction " + transID + " (" + affiliation + ") revenue " + revenue
            + " tax " + tax + " shipping " + shipping + " " + currencyCode);
    }
}
