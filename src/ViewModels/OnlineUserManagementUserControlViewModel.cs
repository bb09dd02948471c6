/*
 * Holds the list of currently online users for one authorization, together with its license limit,
 * for the concurrent-user panel to bind to. Each refresh creates a fresh OnlineUserInfoModel, asks
 * it to fetch users for the stored authorization response, replaces OnlineUserList wholesale and
 * raises OnlineUserCount so the count follows. The constructor loads once while IsLoaded is true,
 * which suppresses the zero-users information dialog at startup; later refreshes through
 * ListUpdateCommand or ListUpdateAsync show that dialog when the list comes back empty. Any
 * exception from a refresh is logged and shown to the user instead of propagating.
 */
using Prism.Commands;
using Prism.Mvvm;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Utilities;
using ScribeAssistEntitlementManagement.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ScribeAssistEntitlementManagement.ViewModels
{
    public class OnlineUserManagementUserControlViewModel : BindableBase
    {
        private DateTime _updateAt = DateTime.Now;

        private ObservableCollection<OnlineUserInfoResponseDto> _onlineUserList 
            = new ObservableCollection<OnlineUserInfoResponseDto>();

        private int _onlineUserCount;
        private int _totalLicenseCount;

        private readonly AuthorizeEntitlementIdResponseDto _authorizeEntitlementIdResponseDto;

        /// <summary>
        /// True only during construction; the zero-user check in UpdateOnlineUserList runs before
        /// that method's first await, so the initial load inside the constructor still sees true.
        /// </summary>
        private bool IsLoaded = true;

        public DateTime UpdateAt
        {
            get => _updateAt;
            set => SetProperty(ref _updateAt, value);
        }

        public int OnlineUserCount
        {
            // Derived from the list rather than stored, so it has no setter; the OnlineUserList
            // setter raises its change notification instead.
            get => OnlineUserList.Count;
        }

        public int TotalLicenseCount
        {
            get => _totalLicenseCount;
            set => SetProperty(ref _totalLicenseCount, value);
        }

        public ObservableCollection<OnlineUserInfoResponseDto> OnlineUserList
        {
            get => _onlineUserList;
            set
            {
                SetProperty(ref _onlineUserList, value);
                RaisePropertyChanged("OnlineUserCount");
            }
        }

        private Visibility _searchingVisibility = Visibility.Collapsed;
        public Visibility SearchingVisibility
        {
            get => _searchingVisibility;
            set => SetProperty(ref _searchingVisibility, value);
        }

        public DelegateCommand ListUpdateCommand { get; set; }

        public OnlineUserManagementUserControlViewModel(AuthorizeEntitlementIdResponseDto authorizeEntitlementIdResponseDto)
        {
            _authorizeEntitlementIdResponseDto = authorizeEntitlementIdResponseDto;

            // The license total is read from ConcurrencyLimit once here and is not touched by
            // later list refreshes.
            TotalLicenseCount = authorizeEntitlementIdResponseDto.ConcurrencyLimit;

            // 起動時のみOnlineUserListを更新
            UpdateOnlineUserList();

            UpdateAt = DateTime.Now;

            IsLoaded = false;

            // 更新ボタン押下時、OnlineUserListを更新
            ListUpdateCommand = new DelegateCommand(() =>
            {
                // The wait cursor overrides every control's cursor during the refresh; setting it
                // back to null restores each element's own cursor.
                Mouse.OverrideCursor = Cursors.Wait;
                UpdateOnlineUserList();
                UpdateAt = DateTime.Now;
                Mouse.OverrideCursor = null;
            });
        }

        // OnlineUserListの更新
        public async void ListUpdateAsync()
        {
            await Task.Run(() =>
            {
                // Shows the searching indicator before the refresh and hides it again afterwards,
                // with the list update and timestamp in between.
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    SearchingVisibility = Visibility.Visible;
                });

                UpdateOnlineUserList();
                UpdateAt = DateTime.Now;

                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    SearchingVisibility = Visibility.Collapsed;
                });
            });
        }

        private async void UpdateOnlineUserList()
        {
            try
            {
                var onlineUserInfoModel = new OnlineUserInfoModel();

                // オンラインユーザーを取得・更新
                onlineUserInfoModel.UpdateOnlineUserList(_authorizeEntitlementIdResponseDto);

                // The whole collection is replaced rather than merged, so bound views pick up the
                // new instance and the count notification fires.
                OnlineUserList = onlineUserInfoModel.OnlineUserList;

                if ((OnlineUserList.Count == 0) && !IsLoaded)
                {
                    // 現在、利用中のユーザーは0人です。
                    var dialog = new CustomDialogUserControlView();
                    var viewModel = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Information)
                    {
                        Message = "現在、利用中のユーザーは0人です。"
                    };
                    dialog.DataContext = viewModel;

                    Logger.WriteLog(viewModel.Message);

                    await MaterialDesignThemes.Wpf.DialogHost.Show(dialog);
                }
            }
            catch (Exception e)
            {
                Logger.WriteErrorLog(e);
                CommonUtility.ShowExceptionMessage(e);
            }
        }
    }
}
