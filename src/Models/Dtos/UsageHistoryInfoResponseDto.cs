/*
 * One session row of the usage history. TotalUseTime is a TimeSpan, the type that
 * TimeSpanToStringConverter formats.
 */
using System;

namespace ScribeAssistEntitlementManagement.Models.Dtos
{
    public class UsageHistoryInfoResponseDto
    {
        public string UserName { get; set; }
        public DateTime UseStartDateTime { get; set; }
        public DateTime UseEndDateTime { get; set; }
        public TimeSpan TotalUseTime { get; set; }
        public int SimultaneousUseCount { get; set; }
    }
}
