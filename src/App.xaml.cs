/*
 * Sets the log folder beside the exe before any window opens, then alternates two modal dialogs,
 * creating new view models on every pass so no view-model state carries over, and passes the
 * authentication response into the main window. Shutdown is called once the loop ends.
 */
namespace ScribeAssistEntitlementManagement;

using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.ViewModels;
using ScribeAssistEntitlementManagement.Views;
using System;
using System.IO;
using System.Windows;

/// <summary>
/// App.xaml の相互作用ロジック
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// 認証画面を表示し、認証に成功したらメイン画面を表示する。メイン画面で認証画面に戻る操作をした場合は認証画面からやり直す
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        Logger.SetLogFilePath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"));

        while (true)
        {
            var authenticationViewModel = new EIDAuthenticationViewModel();
            new EIDAuthenticationView { DataContext = authenticationViewModel }.ShowDialog();
            var result = authenticationViewModel.AuthorizeEntitlementIdResponseDto;
            // A dialog closed with no response (null) and a refused sign-in both end the program
            // here.
            if (result == null || !result.IsAuthenticated)
            {
                break;
            }

            var mainWindowViewModel = new MainWindowViewModel(result);
            new MainWindowView { DataContext = mainWindowViewModel }.ShowDialog();
            if (!mainWindowViewModel.IsChangedEID)
            {
                break;
            }
        }
        Shutdown();
    }
}
