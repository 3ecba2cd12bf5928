using System;

namespace Priralin.Core.Utils
{
    public static class NRDBUtil
    {
        // Sends a new call when the accuracy improved and more than one second has passed since the previous one
        public static bool ShouldNRDBCallBeSent(double accPrev, double ticksSecondsPrev, double accNew, double ticksSecondsNew)
        {
            if (Math.Abs(ticksSecondsPrev) < 0.001) return true; // The last value was 0 and should be send regardless
            if (accNew >= accPrev) return false; // The accuracy should always be higher
            // Exactly one second apart is rejected: previous 10 and new 11 give a difference of 1,
            // which is not more than 1.
            if (ticksSecondsNew - ticksSecondsPrev <= 1) return false;
            return true;
        }
	}
}
