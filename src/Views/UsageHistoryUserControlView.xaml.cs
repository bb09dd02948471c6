namespace ScribeAssistEntitlementManagement.Views;

using System.Windows.Controls;

/// <summary>
/// UsageHistoryUserControlView.xaml の相互作用ロジック
/// </summary>
public partial class UsageHistoryUserControlView : UserControl
{
    /// <summary>
    /// 初期化
    /// </summary>
    public UsageHistoryUserControlView()
    {
        // Loads the XAML layout only; this view sets no DataContext itself.
        InitializeComponent();
    }
}
