/*
 * Code-behind that only loads the XAML of the online user management control through
 * InitializeComponent.
 */
namespace ScribeAssistEntitlementManagement.Views;

using System.Windows.Controls;

/// <summary>
/// OnlineUserManagementUserControlView.xaml の相互作用ロジック
/// </summary>
public partial class OnlineUserManagementUserControlView : UserControl
{
    /// <summary>初期化</summary>
    public OnlineUserManagementUserControlView()
    {
        InitializeComponent();
    }
}
