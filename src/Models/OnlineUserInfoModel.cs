/*
 * Fetches a customer's license sessions from a REST endpoint and adds one entry per session to an
 * observable list. UpdateOnlineUserList stores the response DTO in a field, then GetResponseJson
 * sends a GET to the URI built by CreateUri. The stored CustomerId goes into the URI path and the
 * stored EntitlementId is passed to the request. The parsed JSON is then handed to
 * SetOnlineUserList.
 */
using ScribeAssistEntitlementManagement.Constants;
using static ScribeAssistEntitlementManagement.Constants.Enums;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Models.Dtos;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ScribeAssistEntitlementManagement.Utilities;
using System.Text;

namespace ScribeAssistEntitlementManagement.Models
{
    // ＜クラス概要＞
    // オンラインユーザー情報を管理するクラス
    //
    // ＜機能＞
    // オンラインユーザーのリストを管理する
    public class OnlineUserInfoModel
    {
        /// <summary>
        /// オンラインユーザー一覧
        /// </summary>
        public ObservableCollection<OnlineUserInfoResponseDto> OnlineUserList { get; set; } = new ObservableCollection<OnlineUserInfoResponseDto>();

        /// <summary>
        /// Shared by one update call: CreateUri and GetResponseJson read it, so it must be assigned
        /// before either runs.
        /// </summary>
        private AuthorizeEntitlementIdResponseDto _authorizeEntitlementIdResponseDto;

        /// <summary>
        /// オンラインユーザーリストを更新する
        /// </summary>
        /// <param name="authorizeEntitlementIdResponseDto">レスポンスDto</param>
        public void UpdateOnlineUserList(AuthorizeEntitlementIdResponseDto authorizeEntitlementIdResponseDto)
        {
            // Must come first, since building the URI and sending the request both read this
            // field.
            _authorizeEntitlementIdResponseDto = authorizeEntitlementIdResponseDto;

            var parsedResponseJson = new JsonParser(GetResponseJson()).Parse();

            SetOnlineUserList(parsedResponseJson);
        }

        /// <summary>
        /// アクセスURIのjsonを取得する
        /// </summary>
        /// <returns>アクセスURIのjson</returns>
        private string GetResponseJson()
        {
            var uri = CreateUri();

            return HttpClientHelper.Instance.Get(uri, CommonConstants.USER_ID, _authorizeEntitlementIdResponseDto.EntitlementId, null, null, ResponseType.Json);
        }

        /// <summary>
        /// アクセスURIを作る
        /// </summary>
        /// <returns>アクセスURI</returns>
        private string CreateUri()
        {
            var baseUriStringBuilder = new StringBuilder();
            var uriSegments = new List<string>();

            uriSegments.Add("customers");
            uriSegments.Add("identifier=" + _authorizeEntitlementIdResponseDto.CustomerId);
            uriSegments.Add("licenseSessions");

            baseUriStringBuilder.Append(CommonUtility.GetBaseUri());

            foreach (var item in uriSegments)
            {
                // Each segment is prefixed with a slash; with base URI B and customer id 42 the
                // result is B/customers/identifier=42/licenseSessions.
                baseUriStringBuilder.Append("/" + item);
            }

            return baseUriStringBuilder.ToString();
        }

        /// <summary>
        /// オンラインユーザー一覧を設定する
        /// </summary>
        /// <param name="parsedJson">解析したjson</param>
        private void SetOnlineUserList(dynamic parsedJson)
        {
            // Returns without adding anything if the parse result, licenseSessions or
            // licenseSession is null.
            if (parsedJson?.licenseSessions?.licenseSession == null) return;

            foreach (var licenseSession in parsedJson.licenseSessions.licenseSession)
            {
                var onlineUserInfoResponseDto = new OnlineUserInfoResponseDto()
                {
                    UserName = licenseSession.user.ToString(),
                    UseStartDateTime = CommonUtility.ToJstDateTime(DateTime.Parse(licenseSession.startTime.ToString()))
                };

                // The list is never cleared here, so each update appends to entries from earlier
                // calls.
                OnlineUserList.Add(onlineUserInfoResponseDto);
            }
        }
    }
}
