/*
 * Polls a condition every 20 ms until it holds and returns true, or until timeoutMs (default 5000)
 * has passed on the monotonic tick count and returns false.
 */
using System;
using System.Threading;

namespace Security.Tests.Core
{
    internal static class Wait
    {
        public static bool Until(Func<bool> condition, int timeoutMs = 5000)
        {
            long end = Environment.TickCount64 + timeoutMs;
            while (!condition()) {
                if (Environment.TickCount64 > end) {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
