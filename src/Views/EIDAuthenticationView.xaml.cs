/*
 * Window code-behind that only loads its XAML; App shows it modally with an
 * EIDAuthenticationViewModel as its DataContext.
 */
namespace ScribeAssistEntitlementManagement.Views;

using System.Windows;

/// <summary>
/// EIDAuthenticationView.xaml の相互作用ロジック
/// </summary>
public partial class EIDAuthenticationView : Window
{
    /// <summary>初期化</summary>
    public EIDAuthenticationView()
    {
        InitializeComponent();
    }
}
