/*
 * Code-behind that only loads the control's XAML through the generated InitializeComponent.
 */
namespace ScribeAssistEntitlementManagement.Views;

using System.Windows.Controls;

/// <summary>
/// CustomDialogUserControlView.xaml の相互作用ロジック
/// </summary>
public partial class CustomDialogUserControlView : UserControl
{
    /// <summary>初期化</summary>
    public CustomDialogUserControlView()
    {
        InitializeComponent();
    }
}
