/*
 * One in-use session row. The tests expect UseStartDateTime in Japan time (UTC+9).
 */
using System;

namespace ScribeAssistEntitlementManagement.Models.Dtos
{
    public class OnlineUserInfoResponseDto
    {
        public string UserName { get; set; }
        public DateTime UseStartDateTime { get; set; }
    }
}
