/*
 * Backs the main window by building the concurrent-user and usage-history child view models from
 * one authorization response and exposing three commands for the window's buttons. The proxy
 * command opens a modal settings window. The manual command launches the guide address through the
 * shell and shows a warning dialog on any failure. The return command asks for confirmation
 * through a DialogHost dialog before closing the window it is given, and IsChangedEID is the only
 * state it changes after construction.
 */
using Prism.Commands;
using Prism.Mvvm;
using ScribeAssistEntitlementManagement.Constants;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Views;
using System;
using System.Diagnostics;
using System.Windows;

namespace ScribeAssistEntitlementManagement.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        /// <summary>
        /// Becomes true only when the user confirms the return-to-authentication dialog and is
        /// never reset; it is set before the window closes, so code reacting to the close can
        /// already read it.
        /// </summary>
        public bool IsChangedEID = false;

        public DelegateCommand ProxySettingsOpenCommand { get; set; }
        public OnlineUserManagementUserControlViewModel OnlineUserManagementUserControlViewModel { get; set; }
        public UsageHistoryUserControlViewModel UsageHistoryUserControlViewModel { get; set; }

        // ユーザーマニュアル オープンコマンド
        public DelegateCommand ManualOpenCommand { get; set; }

        // 認証画面に戻るコマンド
        public DelegateCommand<Window> OpenAuthenticationCommand { get; set; }

        /// <summary>
        /// Leaves every property and command null; only the other constructor creates the child
        /// view models and commands.
        /// </summary>
        public MainWindowViewModel()
        {
        }
        public MainWindowViewModel(AuthorizeEntitlementIdResponseDto authorizeEntitlementIdResponseDto)
        {
            // 同時接続ユーザー数管理を初期化
            OnlineUserManagementUserControlViewModel = new OnlineUserManagementUserControlViewModel(authorizeEntitlementIdResponseDto);

            // 利用履歴を初期化
            UsageHistoryUserControlViewModel = new UsageHistoryUserControlViewModel(authorizeEntitlementIdResponseDto);

            // プロキシ設定を開くコマンドを初期化
            ProxySettingsOpenCommand = new DelegateCommand(() =>
            {
                var view = new ProxyWindowView();
                var viewModel = new ProxyWindowViewModel();
                view.DataContext = viewModel;
                view.ShowDialog();
            });

            // ユーザーマニュアルを開くコマンドを初期化
            ManualOpenCommand = new DelegateCommand(async () =>
            {
                // ユーザーマニュアル
                try
                {
                    Process.Start(CommonConstants.GUIDE_URI);
                }
                catch
                {
                    var dialog = new CustomDialogUserControlView();
                    var viewModel = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Warning)
                    {
                        Message = "システムエラーが発生しました。アプリケーションを再インストールして解決するかお試しください。" +
                        "\n解決しない場合はサポートにご連絡ください。"
                    };
                    dialog.DataContext = viewModel;
                    await MaterialDesignThemes.Wpf.DialogHost.Show(dialog);
                }
            });

            // 認証画面に戻るコマンドを初期化
            OpenAuthenticationCommand = new DelegateCommand<Window>(async (x) =>
            {
                var dialog = new CustomDialogUserControlView();
                var viewModel = new CustomDialogUserControlViewModel(MessageBoxButton.OKCancel, MessageBoxImage.Question)
                {
                    Message = "認証画面に戻ります。"
                };
                dialog.DataContext = viewModel;
                Logger.WriteLog(viewModel.Message);
                // The dialog result is unboxed to bool; only a true result (OK) sets the flag and
                // closes the window passed as the command parameter, so Cancel leaves the main
                // window open.
                if ((bool)await MaterialDesignThemes.Wpf.DialogHost.Show(dialog))
                {
                    IsChangedEID = true;
                    x.Close();
                }
            });
        }
    }
}
