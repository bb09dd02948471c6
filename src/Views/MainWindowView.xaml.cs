/*
 * Main window code-behind: it loads its XAML, and its two click handlers pass straight to Logger,
 * one opening the log folder and one saving the logs as a zip.
 */
namespace ScribeAssistEntitlementManagement.Views;

using ScribeAssistEntitlementManagement.Logs;
using System.Windows;

/// <summary>
/// MainWindowView.xaml の相互作用ロジック
/// </summary>
public partial class MainWindowView : Window
{
    /// <summary>初期化</summary>
    public MainWindowView()
    {
        InitializeComponent();
    }

    private void OpenLogDirectory_Click(object sender, RoutedEventArgs e)
    {
        Logger.OpenLogDirectory();
    }

    private void SaveLogZip_Click(object sender, RoutedEventArgs e)
    {
        Logger.SaveLogZipDirectory();
    }
}
