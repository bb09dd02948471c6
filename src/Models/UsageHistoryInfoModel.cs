/*
 * Fetches a usage-bill report for an entitlement over a date range and turns it into per-user
 * usage sessions. It also computes how many sessions overlap each one and can export the list to
 * CSV. UpdateUsageHistoryList stores the entitlement DTO, builds the request URI and query
 * parameters, gets the XML response, parses it, and fills UsageHistoryList. The error check comes
 * first. Each parsed session is appended to the list. SetSimultaneousUseCount then re-sorts the
 * list by start time and fills in the overlap counts.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using ScribeAssistEntitlementManagement.Constants;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Utilities;
using ScribeAssistEntitlementManagement.Converters;
using System.Collections.ObjectModel;

namespace ScribeAssistEntitlementManagement.Models
{
    public class UsageHistoryInfoModel
    {
        /// <summary>
        /// Entries are appended to whatever the list already holds, and the whole collection is
        /// replaced with a newly ordered instance after each successful parse.
        /// </summary>
        public ObservableCollection<UsageHistoryInfoResponseDto> UsageHistoryList { get; set; } = new ObservableCollection<UsageHistoryInfoResponseDto>();
        /// <summary>
        /// Set only by UpdateUsageHistoryList; the URI, parameter and request helpers read it, so
        /// they depend on that call having run first.
        /// </summary>
        private AuthorizeEntitlementIdResponseDto _authorizeEntitlementIdResponseDto;
        /// <summary>
        /// Returns a user-facing error message when the report response carries an error, otherwise
        /// null. Parse failures on the session timestamps are not caught and propagate to the
        /// caller.
        /// </summary>
        public string UpdateUsageHistoryList(AuthorizeEntitlementIdResponseDto authorizeEntitlementIdResponseDto, string startDate, string endDate)
        {
            _authorizeEntitlementIdResponseDto = authorizeEntitlementIdResponseDto;
            var parsedXml = new XmlParser(GetResponseXml(startDate, endDate)).Parse();
            return SetUsageHistoryList(parsedXml);
        }

        private string GetResponseXml(string startDate, string endDate)
        {
            var uri = CreateUri();
            var authorizedId = CommonConstants.USER_ID;
            var entitlementId = _authorizeEntitlementIdResponseDto.EntitlementId;
            var parameters = CreateParameters(startDate, endDate);
            // The request is sent with the fixed user id, the stored entitlement id, no fourth
            // argument, and the response requested as XML.
            return HttpClientHelper.Instance.Get(uri, authorizedId, entitlementId, null, parameters, Enums.ResponseType.Xml);
        }

        private string CreateUri()
        {
            var uri = new StringBuilder();
            var urlSegments = new List<string>()
            {
                "reports",
                "name=UsageBill"
            };
            // Produces the base URI followed by "/reports/name=UsageBill".
            uri.Append(CommonUtility.GetBaseUri());
            foreach (var urlSegment in urlSegments)
            {
                uri.Append("/" + urlSegment);
            }
            return uri.ToString();
        }

        private Dictionary<string, object> CreateParameters(string startDate , string endDate)
        {
            return new Dictionary<string, object>() {
                { "productKey", _authorizeEntitlementIdResponseDto.ProductKey },
                { "billType", "3" },
                { "StartDate", startDate.Replace('/','-') },
                { "EndDate" , endDate.Replace('/','-') }
            };
        }

        private string SetUsageHistoryList(dynamic parsedXml)
        {
            var errorMessage = IsErrorResponse(parsedXml);
            // On an error response the method returns before touching UsageHistoryList, so the
            // list keeps its previous contents.
            if (errorMessage != null)
            {
                return errorMessage;
            }
            if (parsedXml.reportExecuted.reportContent.usageBill.ItemizedBillingInformation == null)
            {
                // With no itemized billing section, nothing is added and the simultaneous-use
                // counts are not recalculated.
                return null;
            }
            var identityConsumption = parsedXml.reportExecuted.reportContent.usageBill.ItemizedBillingInformation.BreakUpInformation.FeatureConsumption.CustomerConsumption.IdentityConsumption;

            // The parsed tree holds a repeated element as a JArray and a single one as a JObject.
            // Both the identity level and the consumption level handle each shape, giving four
            // branches that all end in AddUsageHistoryList. A value of any other shape is skipped
            // silently.
            if (identityConsumption is JArray)
            {
                foreach (var identity in identityConsumption)
                {
                    var consumptionPattern = identity.ConsumptionPattern.Consumption;
                    if (consumptionPattern is JArray)
                    {
                        foreach (var consumption in identity.ConsumptionPattern.Consumption)
                        {
                            AddUsageHistoryList(identity.UserName.ToString(),
                                                consumption.Duration.From.Value.ToString(),
                                                consumption.Duration.Till.Value.ToString());
                        }
                    }
                    else if (consumptionPattern is JObject)
                    {
                        AddUsageHistoryList(identity.UserName.Value.ToString(),
                                            consumptionPattern.Duration.From.Value.ToString(),
                                            consumptionPattern.Duration.Till.Value.ToString());
                    }
                }
            }
            else if (identityConsumption is JObject)
            {
                var consumptionPattern = identityConsumption.ConsumptionPattern.Consumption;
                if (consumptionPattern is JArray)
                {
                    foreach (var consumption in consumptionPattern)
                    {
                        AddUsageHistoryList(identityConsumption.UserName.ToString(),
                                            consumption.Duration.From.Value.ToString(),
                                            consumption.Duration.Till.Value.ToString());
                    }
                }
                else if (consumptionPattern is JObject)
                {
                    AddUsageHistoryList(identityConsumption.UserName.ToString(),
                                        consumptionPattern.Duration.From.Value.ToString(),
                                        consumptionPattern.Duration.Till.Value.ToString());
                }
            }
            SetSimultaneousUseCount();

            return null;
        }

        private void AddUsageHistoryList(string UserName,string UseStartDateTime,string UseEndDateTime)
        {
            var responseDto = new UsageHistoryInfoResponseDto();
            responseDto.UserName = UserName;
            // The format is weekday abbreviation, day, month abbreviation, four-digit year,
            // 24-hour time and milliseconds, read with en-US names. ParseExact throws
            // FormatException on any mismatch.
            var dateTimeFormat = @"ddd, d MMM yyyy HH:mm:ss fff";
            responseDto.UseStartDateTime = CommonUtility.ToJstDateTime(DateTime.ParseExact(UseStartDateTime, dateTimeFormat, new CultureInfo("en-US")));
            responseDto.UseEndDateTime = CommonUtility.ToJstDateTime(DateTime.ParseExact(UseEndDateTime, dateTimeFormat, new CultureInfo("en-US")));
            // The duration is computed after both timestamps have gone through the same
            // conversion.
            responseDto.TotalUseTime = responseDto.UseEndDateTime - responseDto.UseStartDateTime;
            UsageHistoryList.Add(responseDto);

        }
        private string IsErrorResponse(dynamic parsedXml)
        {
            if (parsedXml.errorResponse == null)
            {
                return null;
            }
            var errorCode = parsedXml.errorResponse.errorCode;
            string message = null;
            // Each of the three known error codes maps to its own fixed message, and any other
            // code gets a generic message. The raw code and description are logged in every error
            // case.
            if (errorCode == 3238)
            {
                message = "検索範囲は1440日に納めてください。";
            }
            else if (errorCode == 1023)
            {
                message = "指定された日付は有効な範囲ではありませんでした。";
            }
            else if (errorCode == 999)
            {
                message = "該当期間の履歴が2000件を超えた可能性があります。\n検索期間を短くして再度実行してください。\n解決しない場合はサポートにご連絡ください。";
            }
            else
            {
                message = "原因不明のエラーが発生しました。";
            }
            Logger.WriteLog(parsedXml.errorResponse.errorCode.ToString() + ":" + parsedXml.errorResponse.description);
            return message;
        }
        /// <summary>
        /// Sweeps the sessions in start order while keeping the end times of earlier sessions that
        /// are still running. For example, sessions of 9:00–10:00, 9:30–11:00 and 10:00–10:30 get
        /// counts 1, 2 and 2. The first session ends exactly when the third starts, so it is
        /// dropped.
        /// </summary>
        private void SetSimultaneousUseCount()
        {
            var orderedUsageHistoryList = UsageHistoryList.OrderBy(x => x.UseStartDateTime);

            List<DateTime> workList = new List<DateTime>();
            foreach (var item in orderedUsageHistoryList)
            {

                // Sorting the end times in descending order makes the break below valid. Once one
                // end time is at or before the current start, every remaining one is too.
                workList = workList.OrderByDescending(x => x).ToList();
                var copiedList = new List<DateTime>();
                foreach (var endDateTime in workList)
                {
                    if (item.UseStartDateTime >= endDateTime)
                    {
                        break;

                    }else
                    {
                        copiedList.Add(endDateTime);
                    }
                }
                workList = copiedList;
                // The session's own end time is added, so each count includes the session itself
                // and is at least 1.
                workList.Add(item.UseEndDateTime);
                item.SimultaneousUseCount = workList.Count;
            }
            // OrderBy is lazy and is evaluated again here. The items are the same objects whose
            // counts were just set, so the new collection is in start order with the counts
            // filled.
            UsageHistoryList = new ObservableCollection<UsageHistoryInfoResponseDto>(orderedUsageHistoryList);
        }

        /// <summary>
        /// Writes a fixed header row and then one line per session, each field wrapped in double
        /// quotes. Any exception is logged and reported as false rather than thrown.
        /// </summary>
        public bool SaveCsvFile(string fullPath, List<UsageHistoryInfoResponseDto> usageHistoryList)
        {
            try
            {

                var csvTextBuf = new StringBuilder();
                csvTextBuf.Append("ユーザー名,利用開始,利用終了,利用時間,同時利用数");
                csvTextBuf.Append(Environment.NewLine);
                var converter = new TimeSpanToStringConverter();
                foreach (var UsageHistoryInfo in usageHistoryList)
                {
                    csvTextBuf.Append(EncloseChar(UsageHistoryInfo.UserName, '"'));
                    csvTextBuf.Append(",");
                    csvTextBuf.Append(EncloseChar(UsageHistoryInfo.UseStartDateTime, '"'));
                    csvTextBuf.Append(",");
                    csvTextBuf.Append(EncloseChar(UsageHistoryInfo.UseEndDateTime, '"'));
                    csvTextBuf.Append(",");
                    // The converter is called with null target type, parameter and culture, so its
                    // output must not depend on those arguments.
                    csvTextBuf.Append(EncloseChar(converter.Convert(UsageHistoryInfo.TotalUseTime,null,null,null), '"'));
                    csvTextBuf.Append(",");
                    csvTextBuf.Append(EncloseChar(UsageHistoryInfo.SimultaneousUseCount, '"'));
                    csvTextBuf.Append(Environment.NewLine);
                }
                SaveCsvHelper.Instance.SaveCsvFile(fullPath, csvTextBuf);
                return true;

            }
            catch (Exception e)
            {
                Logger.WriteErrorLog(e);
                return false;
            }
        }
        private string EncloseChar(object value, char enclose)
        {
            // The value is formatted with its default string conversion, so dates come out in the
            // current culture's format.
            return $"{enclose}{value}{enclose}";
        }
    }
}
