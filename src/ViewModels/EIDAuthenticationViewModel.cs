/*
 * Drives the sign-in window, where a user types or picks an EID, has it checked, and keeps a
 * history of EIDs that passed. The constructor loads the settings once and fills UsageEidList from
 * them. Every command closure shares that same settings object, rewriting its EID list and saving
 * it after a successful sign-in or a confirmed deletion. LoginCommand trims EId and runs Login,
 * which leaves either the check result or a failure message in AuthorizeEntitlementIdResponseDto.
 * It then either closes the window or shows that message in a dialog.
 */
namespace ScribeAssistEntitlementManagement.ViewModels;

using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Mvvm;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Views;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// EID認証情報ViewModel
/// </summary>
public class EIDAuthenticationViewModel : BindableBase
{
    #region 変数

    /// <summary>
    /// EIDを格納する変数
    /// </summary>
    private string _eId = string.Empty;

    /// <summary>
    /// エラーメッセージ用の表示変数
    /// </summary>
    private Visibility _errorMessageVisible = Visibility.Hidden;

    /// <summary>
    /// 利用履歴リスト
    /// </summary>
    private ObservableCollection<string> _usageEidList = new();

    /// <summary>
    /// 利用履歴選択リスト
    /// </summary>
    private string _selectedUsageEid;
    #endregion

    #region コマンド

    /// <summary>
    /// ログインコマンド
    /// </summary>
    public DelegateCommand<Window> LoginCommand { get; set; }

    /// <summary>
    /// 閉じるコマンド
    /// </summary>
    public DelegateCommand<Window> ClosedCommand { get; set; }

    /// <summary>
    /// プロキシウィンドウ展開コマンド
    /// </summary>
    public DelegateCommand<Window> ProxyWindowOpenCommand { get; set; }

    /// <summary>
    /// EID削除コマンド
    /// </summary>
    public DelegateCommand<string> DeleteEIDCommand { get; set; }

    #endregion

    #region プロパティ

    /// <summary>
    /// EIDプロパティ
    /// </summary>
    public string EId
    {
        get { return _eId; }
        set { SetProperty(ref _eId, value); }
    }
    /// <summary>
    /// エラーメッセージ表示プロパティ
    /// </summary>
    public Visibility ErrorMessageVisible
    {
        get { return _errorMessageVisible; }
        set { SetProperty(ref _errorMessageVisible, value); }
    }

    /// <summary>
    /// 利用履歴EIDリストプロパティ
    /// </summary>
    public ObservableCollection<string> UsageEidList
    {
        get { return _usageEidList; }
        set { SetProperty(ref _usageEidList, value); }
    }

    /// <summary>
    /// 利用履歴選択プロパティ
    /// </summary>
    public string SelectedUsageEid
    {
        get { return _selectedUsageEid; }
        set { SetProperty(ref _selectedUsageEid, value); }
    }

    /// <summary>
    /// EID認証情報応答メッセージ
    /// </summary>
    public AuthorizeEntitlementIdResponseDto AuthorizeEntitlementIdResponseDto { get; set; }


    #endregion
    /// <summary>
    /// 初期化
    /// </summary>
    public EIDAuthenticationViewModel()
    {
        //利用履歴に保存されているEIDを取得
        SystemSettingsDto systemSettings = SystemSettingsHelper.Instance.Load();
        //リストに格納
        foreach (var eid in systemSettings.IsAuthenticatedEidList)
        {
            // UsageEidList starts as the field's empty collection, so after this loop it holds the
            // saved entries in their stored order.
            UsageEidList.Add(eid);
        }



        //認証ボタン
        LoginCommand = new(async (x) =>
        {
            //処理中はカーソルをWaitにセット
            Mouse.OverrideCursor = Cursors.Wait;
            //語尾の空白を削除する
            EId = EId.Trim();
            //EID認証処理
            Login();

            // Login runs synchronously, so the wait cursor covers the whole check and is cleared
            // before any dialog appears.
            Mouse.OverrideCursor = null;
            //EID認証の判定
            if (AuthorizeEntitlementIdResponseDto != null && AuthorizeEntitlementIdResponseDto.IsAuthenticated)
            {
                //メインウィンドウを開く
                x.Close();
                //認証が完了したIDを使用履歴に格納する。
                systemSettings.IsAuthenticatedEidList = SystemSettingsHelper.Instance.SortEidCollection(UsageEidList, EId);
                // x.Close() runs before this save. The list is rebuilt by SortEidCollection from
                // the current history and the accepted EId, then written back through the settings
                // object loaded at construction.
                SystemSettingsHelper.Instance.Save(systemSettings);
            }
            else
            {
                //エラーメッセージを表示
                CustomDialogUserControlView dialogUserControlView = new CustomDialogUserControlView();
                // If Login caught an exception, it has already put a failure message in the
                // result, so this dialog shows either the check's own message or that replacement.
                // The log entry is written only after the dialog is dismissed.
                var viewModel = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Exclamation) { Message = AuthorizeEntitlementIdResponseDto.Message };
                dialogUserControlView.DataContext = viewModel;
                await DialogHost.Show(dialogUserControlView);

                //エラーログ
                Logger.WriteLog(viewModel.Message);
            }
        });

        //閉じる
        ClosedCommand = new(x =>
        {
        });


        //プロキシUIオープン
        ProxyWindowOpenCommand = new(x =>
        {
            //プロキシ設定ウィンドウ
            ProxyWindowView proxyWindowView = new ProxyWindowView() { DataContext = new ProxyWindowViewModel(), Owner = x };
            // ShowDialog blocks this command until the proxy window closes, and setting Owner to
            // the sign-in window ties the modal window to it.
            proxyWindowView.ShowDialog();

        });


        //EID削除
        DeleteEIDCommand = new(async x =>
        {
            CustomDialogUserControlView dialogUserControlView = new CustomDialogUserControlView();

            // The EID passed as the command parameter is shown in the confirmation text, so the
            // user sees which entry will be removed.
            var viewModel = new CustomDialogUserControlViewModel(MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) { Message = ($"このEIDを履歴から削除します。続行しますか？\n({x})") };
            dialogUserControlView.DataContext = viewModel;

            //確認
            var action = (bool)await DialogHost.Show(dialogUserControlView); //ダイアログを開く
            // The dialog's close result is cast to bool, and only true removes the entry;
            // otherwise the history and the saved settings stay unchanged.
            if (action)
            {
                // Remove drops only the first matching string and does nothing if the EID is
                // absent.
                UsageEidList.Remove(x);

                //認証が完了したIDを使用履歴に格納する。
                systemSettings.IsAuthenticatedEidList = SystemSettingsHelper.Instance.SortEidCollection(UsageEidList, "");
                // The remaining history is passed with an empty string in place of an EID, and the
                // result is saved so the deletion persists. The message is logged whether or not
                // the user confirmed.
                SystemSettingsHelper.Instance.Save(systemSettings);
            }
            //エラーログ
            Logger.WriteLog(viewModel.Message);

        });

    }

    /// <summary>
    /// ライセンス認証処理
    /// </summary>
    private void Login()
    {
            try
            {
            //EID認証し結果を格納
            EIDAuthenticationInfoModel eIDAuthenticationInfoModel = new();
            // AuthenticationEID performs the check, and the result is read from the model only
            // after it returns. If it throws, the response is set only in the catch block.
            eIDAuthenticationInfoModel.AuthenticationEID(EId);
            AuthorizeEntitlementIdResponseDto = eIDAuthenticationInfoModel.AuthorizeEntitlementIdResponseDto;

            }
            catch (Exception ex)
            {
            // Any exception is logged first and then turned into a failed result. After an error
            // the caller therefore finds a non-null response with IsAuthenticated false.
            Logger.WriteErrorLog(ex);

            //プロキシのエラーメッセージの場合はプロキシの設定を確認するようにメッセージを上書きする
            if (ex.InnerException != null && ex.InnerException.Message.Contains("(407)"))
            {
                // HTTP 407 is Proxy Authentication Required, and the code is searched for in the
                // inner exception's message text, not the outer one.
                AuthorizeEntitlementIdResponseDto = new AuthorizeEntitlementIdResponseDto { Message = "プロキシ認証に失敗しました。\nプロキシの設定を確認してください。", IsAuthenticated = false };

            }
            else
            {

                // Any other exception, including one without an inner exception, gets this general
                // connection message.
                AuthorizeEntitlementIdResponseDto = new AuthorizeEntitlementIdResponseDto { Message = "インターネット接続、あるいはプロキシサーバーを利用している場合はプロキシ設定をご確認の上、再度お試しください。\n解決されない場合はサポートまでご連絡ください。", IsAuthenticated = false };
            }

        }




    }





}
