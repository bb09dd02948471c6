namespace ScribeAssistEntitlementManagement.ViewModels;

using Prism.Commands;
using Prism.Mvvm;
using System.Windows;

/// <summary>
/// 社員データ編集ViewModel
/// </summary>
public class EmployeeEditWindowViewModel : BindableBase
{
    /// <summary>
    /// Loadコマンド
    /// </summary>
    public DelegateCommand LoadCommand { get; set; }

    /// <summary>
    /// 登録コマンド
    /// </summary>
    public DelegateCommand<Window> ResistCommand { get; set; }

    /// <summary>
    /// 取り消しコマンド
    /// </summary>
    public DelegateCommand<Window> CancelCommand { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public EmployeeEditWindowViewModel()
    {

    }
}
