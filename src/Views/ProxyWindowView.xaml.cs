namespace ScribeAssistEntitlementManagement.Views;

using ScribeAssistEntitlementManagement.ViewModels;
using System.Windows;

/// <summary>
/// ProxyWindowView.xaml の相互作用ロジック
/// </summary>
public partial class ProxyWindowView : Window
{
    /// <summary>初期化</summary>
    public ProxyWindowView()
    {
        // Loads the XAML layout; the opener sets the DataContext, whose LoadedCommand runs on Loaded.
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        (DataContext as ProxyWindowViewModel)?.LoadedCommand.Execute(this);
    }
}
