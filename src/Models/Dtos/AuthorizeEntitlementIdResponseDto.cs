/*
 * Result of an EID sign-in. App opens the main window only for a non-null instance with
 * IsAuthenticated true; on refusal, Message holds the text to show.
 */
namespace ScribeAssistEntitlementManagement.Models.Dtos
{
    public class AuthorizeEntitlementIdResponseDto
    {
        public string EntitlementId { get; set; }
        public string CustomerId { get; set; }
        public string ProductKey { get; set; }
        public int ConcurrencyLimit { get; set; }
        public bool IsAuthenticated { get; set; }
        public string Message { get; set; }
    }
}
