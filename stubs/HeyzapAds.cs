// Stand-in for the Heyzap ad SDK (not to be had here, and not rebuilt): only the call that the
// debug panel makes. It says that the mediation test suite was opened and keeps that it was asked.
using System;

public static class HeyzapAds
{
    public static bool mediationTestSuiteShown { get; private set; }

    public static void ShowMediationTestSuite()
    {
        mediationTestSuiteShown = true;
        Console.WriteLine("Heyzap mediation test suite opened");
    }
}
