/*
 * Supplies the icon name, color, message and button labels that a custom dialog view binds to. The
 * button and icon values are chosen once in the constructor from a standard MessageBoxButton and
 * MessageBoxImage pair. Each setter goes through SetProperty, so values set after construction,
 * such as Message in an object initializer, still notify the bound view.
 */
namespace ScribeAssistEntitlementManagement.ViewModels;

using Prism.Mvvm;
using System.Windows;

/// <summary>
/// カスタムダイアログViewModel
/// </summary>
public class CustomDialogUserControlViewModel : BindableBase
{

    private string _dialogIcon = "";
    private string _dialogColor = "";
    private string _message = string.Empty;
    private string _primmaryButtonLabel = string.Empty;
    private string _secondaryButtonLabel = string.Empty;
    /// <summary>
    /// Left at its default, this is Visibility.Visible, the enum's zero value, and only the OK case
    /// below switches it to Collapsed.
    /// </summary>
    private Visibility _seccondaryButtonVisibility;
    
    /// <summary>
    /// ダイアログアイコン
    /// </summary>
    public string DialogIcon
    {
        get { return _dialogIcon; }
        set { SetProperty(ref _dialogIcon, value); }
    }

    /// <summary>
    /// ダイアログ色
    /// </summary>
    public string DialogColor
    {
        get { return _dialogColor; }
        set { SetProperty(ref _dialogColor, value); }
    }

    /// <summary>
    /// メッセージ
    /// </summary>
    public string Message
    {
        get { return _message; }
        set { SetProperty(ref _message, value); }
    }

    /// <summary>
    /// PrimmaryButtonのテキストプロパティ
    /// </summary>
    public string PrimmaryButtonLabel
    {
        get { return _primmaryButtonLabel; }
        set { SetProperty(ref _primmaryButtonLabel, value); }
    }

    /// <summary>
    /// SecondaryButtonのテキストプロパティ
    /// </summary>
    public string SecondaryButtonLabel
    {
        get { return _secondaryButtonLabel; }
        set { SetProperty(ref _secondaryButtonLabel, value); }
    }

    /// <summary>
    /// SecondaryButtonの表示フラグ
    /// </summary>
    public Visibility SecondaryButtonVisibility
    {
        get => _seccondaryButtonVisibility;
        set => SetProperty(ref _seccondaryButtonVisibility, value);
    }



    /// <summary>
    /// CustomDialogUserControlViewModel
    /// アイコンの種類 (MessageBoxImage)
    /// 〇:Hand, Stop, Error
    /// 〇:Information, Asterisk ※i アイコン
    /// 〇:Question ※？アイコン
    /// 〇:Warning, Exclamation ※！アイコン
    /// </summary>
    /// <param name="type">ボタンタイプ</param>
    /// <param name="icon">アイコン</param>
    public CustomDialogUserControlViewModel(MessageBoxButton type,  MessageBoxImage icon)
    {
        // OK shows a single primary button, while OKCancel and YesNo show both and fill both
        // labels. For example, MessageBoxButton.OKCancel gives OK and キャンセル with the secondary
        // button visible.
        switch (type)
        {
            case MessageBoxButton.OK:
                PrimmaryButtonLabel = "OK";
                SecondaryButtonVisibility = Visibility.Collapsed;
                break;

            case MessageBoxButton.OKCancel:
                PrimmaryButtonLabel = "OK";
                SecondaryButtonLabel = "キャンセル";
                SecondaryButtonVisibility = Visibility.Visible;
                break;

            case MessageBoxButton.YesNo:
                PrimmaryButtonLabel = "はい";
                SecondaryButtonLabel = "いいえ";
                SecondaryButtonVisibility = Visibility.Visible;
                break;

            // YesNoCancel lands here and leaves both labels empty, while the secondary button
            // stays visible through the field's default.
            default:
                break;
        }

        // Several MessageBoxImage names share one value: Stop and Error equal Hand, Warning equals
        // Exclamation, and Information equals Asterisk. Each alias is therefore matched by the
        // case for its shared value.
        switch (icon)
        {
            case MessageBoxImage.Hand:
                DialogIcon = "RemoveCircle"; //エラーアイコン
                DialogColor = "#FF6400"; //オレンジ系
                break;

            case MessageBoxImage.Exclamation:
                DialogIcon = "WarningOutline"; //警告アイコン
                DialogColor = "#FF6400"; //オレンジ系
                break;

            case MessageBoxImage.Question:
                DialogIcon = "HelpOutline"; //ヘルプアイコン
                DialogColor = "RoyalBlue"; //青系
                break;

            case MessageBoxImage.Asterisk:
                DialogIcon = "InfoOutline";
                DialogColor = "RoyalBlue"; //青系
                break;

            // MessageBoxImage.None leaves DialogIcon and DialogColor as empty strings.
            default:
                break;

        }
    }
    
}
