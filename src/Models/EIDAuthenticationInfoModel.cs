/*
 * Checks an entitlement ID against a remote entitlements endpoint and turns the JSON reply into an
 * AuthorizeEntitlementIdResponseDto. AuthenticationEID stores the ID, GetResponseJson sends a GET
 * to the URL built by CreateUri, and the parsed reply goes to SetResponseDto. An error reply is
 * logged and mapped to a failure message; otherwise the first product key's date window and
 * product name are checked, and the concurrency limit is read on success. The outcome is held in
 * the public field, which each completed call replaces.
 */
using Newtonsoft.Json.Linq;
using ScribeAssistEntitlementManagement.Constants;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static ScribeAssistEntitlementManagement.Constants.Enums;

namespace ScribeAssistEntitlementManagement.Models
{
    public class EIDAuthenticationInfoModel
    {
		/// <summary>
		/// Holds a default DTO until AuthenticationEID runs; callers read the outcome here after
		/// the call returns.
		/// </summary>
		public AuthorizeEntitlementIdResponseDto AuthorizeEntitlementIdResponseDto = new AuthorizeEntitlementIdResponseDto();

        /// <summary>
        /// CreateUri and GetResponseJson read this, so it must be set before either runs, which
        /// AuthenticationEID does first.
        /// </summary>
        private string _eID;

        public void AuthenticationEID(string eID)
        {
            _eID = eID;

            // Parsing runs on whatever text Get returns; the result is dynamic, so missing members
            // only fail later, when SetResponseDto reads them.
            dynamic parsedJson = new JsonParser(GetResponseJson()).Parse();

            SetResponseDto(parsedJson);

        }

        private string GetResponseJson()
        {
            var requestedUrl = CreateUri();

            // The same CommonConstants.USER_ID key and EID value that appear in the URL path are
            // also passed to Get, with null for the next two arguments.
            return HttpClientHelper.Instance.Get(requestedUrl, CommonConstants.USER_ID, _eID, null, null, ResponseType.Json);
        }

        private string CreateUri()
        {
            var stringBuilder = new StringBuilder();
            // With base URI B, key K and ID E, the loop yields B/entitlements/K=E, putting the ID
            // in a path segment rather than a query string.
            var pathSegments = new List<string> { "entitlements", $"{ CommonConstants.USER_ID }={ _eID }" };

            stringBuilder.Append(CommonUtility.GetBaseUri());
            foreach (var segment in pathSegments)
            {
                stringBuilder.Append("/" + segment);
            }

            return stringBuilder.ToString();
        }

        private void SetResponseDto(dynamic parsedJson)
        {
            // IsErrorResponse has already stored a failure DTO when it returns true, so nothing
            // more is done here.
            if (IsErrorResponse(parsedJson)) { return; }

            // Only the first product key is examined; DateTime.Parse throws if either date text is
            // not in a parseable format.
            var startDate = DateTime.Parse(parsedJson.entitlement.productKeys.productKey[0].startDate.Value);
            var endDate = DateTime.Parse(parsedJson.entitlement.productKeys.productKey[0].expiry.endDate.Value);

            // Both bounds are inclusive: a key whose end date equals today still passes, and one
            // whose start date is tomorrow fails.
            if ((startDate <= DateTime.Today && DateTime.Today <= endDate) == false)
            {
                AuthorizeEntitlementIdResponseDto = new Models.Dtos.AuthorizeEntitlementIdResponseDto
                {
                    Message = "指定されたEIDは契約期間外です。",

                    IsAuthenticated = false,
                };
                return;
            }

            // This is an exact, case-sensitive match on the product name; any other product is
            // rejected even if it is within its dates.
            var isFloatingLicenseCloud = parsedJson.entitlement.productKeys.productKey[0].item.itemProduct.product.nameVersion.name.Value.Equals("LanneVan ScribeAssist Floating License Cloud");

            if (isFloatingLicenseCloud == false)
            {
                AuthorizeEntitlementIdResponseDto = new Models.Dtos.AuthorizeEntitlementIdResponseDto
                {
                    Message = "指定されたEIDは契約形式がフローティングライセンスクラウドではありません。",

                    IsAuthenticated = false,
                };
                return;
            }

            // Only the first feature's license-model attributes are searched; if no
            // CONCURRENCY_LIMIT attribute exists the limit stays 0.
            var attributes = parsedJson.entitlement.productKeys.productKey[0].item.itemProduct.itemProductFeatures.itemProductFeature[0].itemFeatureLicenseModel.attributes.attribute;
            var concurrencyLimit = 0;

            foreach (JToken attribute in (JArray)attributes)
            {
                if ((string)((JValue)attribute["name"]).Value == "CONCURRENCY_LIMIT")
                {
                    // The first matching attribute wins; int.Parse throws if its value is not an
                    // integer string.
                    concurrencyLimit = int.Parse((string)((JValue)attribute["value"]).Value);
                    break;
                }
            }

            AuthorizeEntitlementIdResponseDto = new Models.Dtos.AuthorizeEntitlementIdResponseDto
            {
                EntitlementId = parsedJson.entitlement.eId,
                CustomerId = parsedJson.entitlement.customer.identifier,
                ProductKey = parsedJson.entitlement.productKeys.productKey[0].pkId,
                ConcurrencyLimit = concurrencyLimit,
                IsAuthenticated = true,
            };
        }

        private bool IsErrorResponse(dynamic parsedJson)
        {
            if (parsedJson.errorResponse == null)
            {
                return false;
            }
            // If errorResponse exists but has no errorCode, none of the comparisons below match
            // and the generic failure message is used.
            var errorCode = parsedJson.errorResponse.errorCode;
            var logMessages = new StringBuilder();

            if (parsedJson.errorResponse.errorCode != null)
            {
                logMessages.Append("errorCode:");
                logMessages.AppendLine(parsedJson.errorResponse.errorCode.ToString());
            }
            if (parsedJson.errorResponse.description != null)
            {
                logMessages.Append("description:");
                logMessages.AppendLine(parsedJson.errorResponse.description.ToString());
            }
            if (parsedJson.errorResponse.developerMessage != null)
            {
                logMessages.Append("developerMessage:");
                logMessages.AppendLine(parsedJson.errorResponse.developerMessage.ToString());
            }
            // Each field present is logged on its own line before the code is mapped to a user
            // message.
            Logger.WriteLog(logMessages.ToString());
            // These three codes share the invalid-EID message, while 657 reuses the same message
            // as the date check in SetResponseDto.
            if (errorCode == 215 || errorCode == 621 || errorCode == 125)
            {
                AuthorizeEntitlementIdResponseDto = new Models.Dtos.AuthorizeEntitlementIdResponseDto
                {
                    IsAuthenticated = false,

                    Message = "入力されたEIDは正しくありません。",
                };
            }
            else if (errorCode == 657)
            {
                AuthorizeEntitlementIdResponseDto = new Models.Dtos.AuthorizeEntitlementIdResponseDto
                {
                    Message = "指定されたEIDは契約期間外です。",

                    IsAuthenticated = false,
                };
            }
            else
            {
                AuthorizeEntitlementIdResponseDto = new Models.Dtos.AuthorizeEntitlementIdResponseDto
                {
                    Message = "原因不明のエラーが発生しました。",

                    IsAuthenticated = false,
                };
            }

            return true;
        }
    }
}
