/*
 * Shared helpers for time conversion, error reporting and choosing the service base URI. Errors
 * can go to the log alone, to the log plus a modal message box, or to a Material Design dialog
 * whose text depends on whether a proxy rejected authentication.
 */
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.ViewModels;
using ScribeAssistEntitlementManagement.Views;
using System;
using System.Windows;
using ScribeAssistEntitlementManagement.Constants;
using ScribeAssistEntitlementManagement.Helpers;

namespace ScribeAssistEntitlementManagement.Utilities
{
    public static class CommonUtility
    {

        /// <summary>
        /// 受け取ったUTC時刻をJST時刻に変換して返却する
        /// </summary>
        /// <param name="utcDateTime"></param>
        /// <returns>DateTime</returns>
        public static DateTime ToJstDateTime(DateTime utcDateTime)
        {
            // Uses the Windows zone id; Tokyo has a fixed +9 hour offset, so 15:00 UTC becomes
            // 00:00 the next day. A Local-kind input makes ConvertTimeFromUtc throw.
            TimeZoneInfo tokyoZone = TimeZoneInfo.FindSystemTimeZoneById("Tokyo Standard Time");
            return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, tokyoZone);
        }


        /// <summary>
        /// 例外の内容に応じたメッセージをダイアログに表示する
        /// </summary>
        /// <param name="e"></param>
        public static async void ShowExceptionMessage(Exception e)
        {
            string message = string.Empty;
            // HTTP status 407, proxy authentication required, shows up in the inner exception's
            // message text, so only that case gets the proxy-credentials message.
            if (e.InnerException != null && e.InnerException.Message.Contains("(407)"))
            {
                message = "プロキシ認証に失敗しました。\nプロキシの設定を確認してください。";
            }
            else
            {
                message = "インターネット接続、あるいはプロキシサーバーを利用している場合はプロキシ設定をご確認の上、再度お試しください。\n解決されない場合はサポートまでご連絡ください。";
            }
            CustomDialogUserControlView dlg = new CustomDialogUserControlView();
            CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Warning)
            {
                Message = message
            };
            dlg.DataContext = vm;
            // The method is async void, so callers continue at once and do not observe errors
            // raised while the dialog is shown.
            await MaterialDesignThemes.Wpf.DialogHost.Show(dlg);
        }

        /// <summary>
        /// 指定した例外のメッセージをエラーログに吐き出す
        /// bShowMessageがTrueの場合は、Message Boxに出力する。
        /// </summary>
        /// <param name="exception">例外</param>
        /// <param name="bShowMessage">吐き出したメッセージをMessage Boxにも出すかどうかのフラグ</param>
        public static void ExceptionProcessor(System.Exception exception, bool bShowMessage = false)
        {
            if (exception == null)
            {
                return;
            }

            Logger.WriteLog(exception.ToString());
            if (bShowMessage)
            {
                MessageBox.Show(exception.ToString(), "エラーメッセージ", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        public static string GetBaseUri()
        {
            // Settings are loaded on every call; only the exact, case-sensitive value DEV selects
            // the development URI, and anything else selects production.
            if (SystemSettingsHelper.Instance.Load().Environment == "DEV")
            {
                return CommonConstants.DEV_BASE_URI;
            }
            return CommonConstants.PROD_BASE_URI;
        }

    }
}
