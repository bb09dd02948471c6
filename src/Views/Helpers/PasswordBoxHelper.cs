/*
 * Adds two attached properties that let a PasswordBox's password take part in data binding, since
 * PasswordBox.Password is not a dependency property. Setting IsAttachment to true subscribes to
 * the box's PasswordChanged event, and each change is copied into the attached Password property,
 * which binds two-way by default. A value pushed from the bound source into Password is written
 * back into the box, but only while IsAttachment is true.
 */
namespace ScribeAssistEntitlementManagement.Views.Helpers;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// パスワードボックスヘルパー。PasswordBoxにバインドできなくて困っているので。
/// </summary>
public class PasswordBoxHelper
{
    /// <summary>
    /// 添付プロパティは、バインドを有効にするために登録されます
    /// </summary>
    public static readonly DependencyProperty IS_ATTACHMENT_PROPERTY =
        DependencyProperty.RegisterAttached("IsAttachment", typeof(bool), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsAttachmentProperty_Changed));

    /// <summary>
    /// パスワードボックスの添付プロパティ
    /// </summary>
    public static readonly DependencyProperty PASSWORD_PROPERTY =
        DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PasswordProperty_Changed));
    
    /// <summary>
    /// 添付プロパティの取得
    /// </summary>
    /// <param name="dp">関連付けられたオブジェクト</param>
    /// <returns>添付プロパティの値</returns>
    public static bool GetIsAttachment(DependencyObject dp)
    {
        return (bool)dp.GetValue(IS_ATTACHMENT_PROPERTY);
    }

    /// <summary>
    /// 添付プロパティの設定
    /// </summary>
    /// <param name="dp">関連付けられたオブジェクト</param>
    /// <param name="value">値</param>
    public static void SetIsAttachment(DependencyObject dp, bool value)
    {
        dp.SetValue(IS_ATTACHMENT_PROPERTY, value);
    }

    /// <summary>
    /// パスワードの取得
    /// </summary>
    /// <param name="dp">関連付けられたオブジェクト</param>
    /// <returns>パスワード</returns>
    public static string GetPassword(DependencyObject dp)
    {
        return (string)dp.GetValue(PASSWORD_PROPERTY);
    }

    /// <summary>
    /// パスワードの設定
    /// </summary>
    /// <param name="dp">関連付けられたオブジェクト</param>
    /// <param name="value">値</param>
    public static void SetPassword(DependencyObject dp, string value)
    {
        dp.SetValue(PASSWORD_PROPERTY, value);
    }

    /// <summary>
    /// 添付プロパティが変更されたときのハンドラー
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private static void IsAttachmentProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        // Attaching to any element other than a PasswordBox does nothing.
        if (sender is not PasswordBox passwordBox)
        {
            return;
        }

        // The callback runs only when the value actually changes, so setting true twice subscribes
        // once, and setting false removes the handler.
        if ((bool)e.NewValue)
        {
            passwordBox.PasswordChanged += PasswordBox_PasswordChanged;
        }
        else
        {
            passwordBox.PasswordChanged -= PasswordBox_PasswordChanged;
        }
    }

    /// <summary>
    /// パスワードが変更されたときのハンドラー
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private static void PasswordProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var newPassword = e.NewValue?.ToString();
        if (sender is PasswordBox passwordBox && GetIsAttachment(passwordBox))
        {
            // This comparison stops a loop. Assigning Password raises PasswordChanged, which calls
            // SetPassword with the same text, and that equal value produces no further change.
            if (passwordBox.Password != newPassword)
            {
                passwordBox.Password = newPassword;
            }
        }
    }

    /// <summary>
    /// パスワードボックスのパスワードが変更されたときのイベントハンドラー
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        if (sender is not PasswordBox passwordBox)
        {
            return;
        }

        // Writing through SetPassword updates the attached property. Its two-way binding then
        // carries the full current password text to the bound source on every change.
        SetPassword(passwordBox, passwordBox.Password);
    }
}
