using System;

namespace ZenmeNia
{
    /// <summary>Small helpers of the framework.</summary>
    public static class CCTool
    {
        /// <summary>The time now in milliseconds since 1970 (UTC), e.g. to name a file.</summary>
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
