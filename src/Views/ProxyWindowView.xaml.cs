namespace ScribeAssistEntitlementManagement.Views;

using System.Windows;

/// <summary>
/// ProxyWindowView.xaml の相互作用ロジック
/// </summary>
public partial class ProxyWindowView : Window
{
    /// <summary>初期化</summary>
    public ProxyWindowView()
    {
        // Loads the XAML layout only; no DataContext is set here.
        InitializeComponent();
    }
}
