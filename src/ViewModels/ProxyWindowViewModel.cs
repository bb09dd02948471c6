/*
 * Backs the proxy settings window. LoadedCommand copies the saved settings into bindable
 * properties, the user edits them, and SettingProxyCommand validates, saves, logs and reapplies
 * them to the shared HTTP client, then closes the window. Validation failures are shown in a
 * dialog inside this window, and nothing is saved. The saved flag DisableProxySetting is the
 * inverse of IsCheckEnabled and is inverted back on load.
 */
using Prism.Commands;
using Prism.Mvvm;
using static ScribeAssistEntitlementManagement.Constants.Enums;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Views;
using System;
using System.Text;
using System.Windows;
using MaterialDesignThemes.Wpf;

namespace ScribeAssistEntitlementManagement.ViewModels
{
    public class ProxyWindowViewModel : BindableBase
    {
        private string _proxyHostName = string.Empty;
        public string ProxyHostName
        {
            get => _proxyHostName;
            set => SetProperty(ref _proxyHostName, value);
        }
        /// <summary>
        /// Nullable so that an empty entry can be bound.
        /// </summary>
        private int? _proxyPortNumber = 8080;
        public int? ProxyPortNumber
        {
            get => _proxyPortNumber;
            set
            {
                // The value is stored and the command requeried before the range check, so an
                // out-of-range or null value stays in the property after the exception, and
                // GetErrorMessage checks it again.
                SetProperty(ref _proxyPortNumber, value);
                // SettingProxyCommand has no can-execute predicate, so this only makes bound
                // controls requery, and the command stays enabled.
                SettingProxyCommand.RaiseCanExecuteChanged();
                if (!IsPortNumberWithInRange(value))
                {
                    throw new ArgumentException();
                }
            }
        }
        private bool _isProxyEnabled = false;
        public bool IsProxyEnabled
        {
            get => _isProxyEnabled;
            set => SetProperty(ref _isProxyEnabled, value);
        }
        private string _userName = string.Empty;
        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }
        private string _password = null;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
        private bool _isPasswordAuthentication = false;
        public bool IsPasswordAuthentication
        {
            get => _isPasswordAuthentication;
            set => SetProperty(ref _isPasswordAuthentication, value);
        }
        private ProxySettingPattern proxySettingPattern = ProxySettingPattern.DefaultProxySettings;
        public ProxySettingPattern ProxySettingPattern
        {
            get => proxySettingPattern;
            set => SetProperty(ref proxySettingPattern, value);
        }
        private bool isCheckEnabled = false;
        public bool IsCheckEnabled
        {
            get => isCheckEnabled;
            set => SetProperty(ref isCheckEnabled, value);
        }

        // commands;
        public DelegateCommand<Window> SettingProxyCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }
        public DelegateCommand<Window> LoadedCommand { get; set; }

        public ProxyWindowViewModel()
        {
            SettingProxyCommand = new DelegateCommand<Window>(async x =>
            {
                var message = GetErrorMessage();
                if (!string.IsNullOrEmpty(message))
                {
                    CustomDialogUserControlView dlg = new CustomDialogUserControlView();
                    CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Warning)
                    {
                        Message = message
                    };
                    dlg.DataContext = vm;
                    Logger.WriteLog(vm.Message);
                    // Targets the DialogHost registered as ProxyWindow, so the dialog appears over
                    // this window.
                    await DialogHost.Show(dlg, "ProxyWindow");
                    return;
                }
                var proxySettings = new ProxySettingsDto();
                proxySettings.IsProxyEnabled = IsProxyEnabled;
                proxySettings.ProxySettingPattern = this.ProxySettingPattern;
                proxySettings.ProxyHostName = ProxyHostName;
                // A null port gets past validation only when the proxy is off or the pattern is
                // not the custom one, and it is then saved as 0.
                proxySettings.ProxyPortNumber = !ProxyPortNumber.HasValue ? 0 : (int)ProxyPortNumber;
                proxySettings.IsPasswordAuthentication = IsPasswordAuthentication;
                proxySettings.AuthenticationUsername = UserName;
                proxySettings.AuthenticationPassword = Password;
                // Stored inverted: a checked box saves false here, and LoadedCommand inverts it
                // back.
                proxySettings.DisableProxySetting = !IsCheckEnabled;
                // Save runs before SetProxy, so the client is rebuilt from the same settings that
                // were persisted; the window closes only after both.
                ProxySettingHelper.Instance.Save(proxySettings);
                ProxySettingHelper.Instance.WriteProxySettingToLog(proxySettings);
                // APIへhttpリクエストを投げるHttpClientを初期化し直す。
                HttpClientHelper.Instance.SetProxy(proxySettings);
                x.Close();
            });

            CancelCommand = new DelegateCommand<Window>(x =>
            {
                x.Close();
            });

            LoadedCommand = new DelegateCommand<Window>(x =>
            {
                ProxySettingsDto proxySettings = ProxySettingHelper.Instance.Load();
                this.IsProxyEnabled = proxySettings.IsProxyEnabled;
                this.ProxySettingPattern = proxySettings.ProxySettingPattern;
                this.ProxyHostName = proxySettings.ProxyHostName;
                // Goes through the property setter, so a stored port outside 0 to 65535 would
                // throw from this command.
                this.ProxyPortNumber = proxySettings.ProxyPortNumber;
                this.IsPasswordAuthentication = proxySettings.IsPasswordAuthentication;
                this.UserName = proxySettings.AuthenticationUsername;
                this.Password = proxySettings.AuthenticationPassword;
                this.IsCheckEnabled = !proxySettings.DisableProxySetting;
            });
        }

        private bool IsPortNumberWithInRange(int? portNumber)
        {
            // Inclusive range: 0 and 65535 pass, while -1, 65536 and null fail.
            if (portNumber is null || portNumber < 0 || portNumber > 65535)
            {
                return false;
            }
            return true;
        }

        private string GetErrorMessage()
        {
            StringBuilder message = new StringBuilder();
            // No checks run when the proxy is off, even if other fields are invalid.
            if (!IsProxyEnabled)
            {
                return "";
            }
            // Host and port matter only for the custom pattern; the credential checks below apply
            // to any pattern.
            if (ProxySettingPattern == ProxySettingPattern.OriginalProxySettings)
            {
                if (string.IsNullOrEmpty(ProxyHostName))
                {
                    message.AppendLine("・ホスト名が入力されていません。");
                }
                if (!IsPortNumberWithInRange(ProxyPortNumber))
                {
                    message.AppendLine("・ポート番号は0～65535の範囲で入力してください。");
                }
            }
            if (IsPasswordAuthentication)
            {
                if (string.IsNullOrEmpty(UserName))
                {
                    message.AppendLine("・ユーザー名が入力されていません。");
                }
                if (string.IsNullOrEmpty(Password))
                {
                    message.AppendLine("・パスワードが入力されていません。");
                }
            }
            // Example: the custom pattern with an empty host, plus password authentication with no
            // password, yields the header and two bullet lines; an empty result means the input is
            // valid.
            if (message.Length > 0)
            {
                return "入力値に誤りがあります。以下をご確認ください。\n\n" + message.ToString();
            }
            return "";
        }

    }
}
