/*
 * Backs the usage-history view. The user types a start and end date, a search fetches records for
 * the stored entitlement response through UsageHistoryInfoModel, and a download writes the current
 * list to a CSV file. Every outcome, including invalid dates, empty results, failures and
 * exceptions, is logged and shown in a Material Design dialog. Each successful search replaces the
 * list as a whole, and a download works on whatever the last search returned.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using ScribeAssistEntitlementManagement.Constants;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Utilities;
using ScribeAssistEntitlementManagement.Views;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;
using MaterialDesignThemes.Wpf;
using System.Windows.Input;

namespace ScribeAssistEntitlementManagement.ViewModels
{
    public class UsageHistoryUserControlViewModel : BindableBase
    {
        private string _startDate;
        public string StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }

        private string _endDate;
        public string EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }
        /// <summary>
        /// Collapsed by default; only SearchAsync makes the searching indicator visible.
        /// </summary>
        private Visibility _searchingVisibility;

        public Visibility SearchingVisibility
        {
            get { return _searchingVisibility; }
            set { SetProperty(ref _searchingVisibility, value); }
        }

        private ObservableCollection<UsageHistoryInfoResponseDto> _usageHistoryList;
        public ObservableCollection<UsageHistoryInfoResponseDto> UsageHistoryList
        {
            get => _usageHistoryList;
            set => SetProperty(ref _usageHistoryList, value);
        }

        /// <summary>
        /// Kept from construction and passed unchanged with each search request.
        /// </summary>
        readonly AuthorizeEntitlementIdResponseDto _authorizeEntitlementIdResponseDto;

        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand DownloadCommand { get; set; }

        public UsageHistoryUserControlViewModel(AuthorizeEntitlementIdResponseDto authorizeEntitlementIdResponseDto)
        {
            // The default period runs from one month back to today, as culture-dependent short
            // date strings that UpdateUsageHistoryList parses back.
            _startDate = DateTime.Now.AddMonths(-1).ToShortDateString();
            _endDate = DateTime.Now.ToShortDateString();
            _searchingVisibility = Visibility.Collapsed;
            _usageHistoryList = new ObservableCollection<UsageHistoryInfoResponseDto>();

            _authorizeEntitlementIdResponseDto = authorizeEntitlementIdResponseDto;
            SearchCommand = new DelegateCommand(() =>
            {
                //// 同期処理（アプリケーションが非同期で待つことはないのでマウスカーソルの制御は同期で良さそう）
                Mouse.OverrideCursor = Cursors.Wait;
                // UpdateUsageHistoryList is async void, so it returns at its first await, such as
                // a dialog opening, and the cursor is reset then; the model's request itself runs
                // synchronously under the wait cursor.
                UpdateUsageHistoryList();
                Mouse.OverrideCursor = null;
            });

            DownloadCommand = new DelegateCommand(() =>
            {
                DownloadUsageHistory();
            });
        }


        /// <summary>
        /// async void, so callers cannot await it or catch its errors.
        /// </summary>
        public async void SearchAsync()
        {
            // グルグル表示
            await Task.Run(() =>
            {
                // 「検索中」表示
                Application.Current.Dispatcher.Invoke(
                    () => { SearchingVisibility = Visibility.Visible; });

                // Invoke blocks the worker until the update returns on the UI thread, that is,
                // until it finishes or reaches its first await.
                Application.Current.Dispatcher.Invoke(UpdateUsageHistoryList);

                // 少し待機させないと「検索中」が表示されずにグルグル表示が消えてしまう
                System.Threading.Thread.Sleep(3000);

                // 「検索」表示
                Application.Current.Dispatcher.Invoke(
                   () => { SearchingVisibility = Visibility.Collapsed; });
            });
        }


        private async void UpdateUsageHistoryList()
        {
            try
            {

                // Parsing uses the current culture; equal start and end dates pass because
                // CompareTo returns 0, and only an earlier end date fails.
                if (string.IsNullOrWhiteSpace(StartDate) || string.IsNullOrWhiteSpace(EndDate) // 文字列の空欄チェック
                  || !DateTime.TryParse(StartDate, out DateTime startDate) || !DateTime.TryParse(EndDate, out DateTime endDate) // 日付に変換できない文字列のチェック
                  || endDate.CompareTo(startDate) == -1) // EndDateが早い日付になっていないかチェック
                {
                    // No model is created for invalid dates, so no request is sent.
                    CustomDialogUserControlView dlg = new CustomDialogUserControlView();
                    CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Warning)
                    {
                        Message = "検索に失敗しました。指定の日付が空文字または不正な値です。"
                    };
                    dlg.DataContext = vm;
                    Logger.WriteLog(vm.Message);
                    await DialogHost.Show(dlg);
                }
                else
                {
                    UsageHistoryInfoModel usageHistoryInfoModel = new UsageHistoryInfoModel();
                    // The model returns a message on failure and null on success; the raw date
                    // strings, not the parsed values, are sent.
                    string httpResponseMessage = usageHistoryInfoModel.UpdateUsageHistoryList(_authorizeEntitlementIdResponseDto, StartDate, EndDate);
                    if (httpResponseMessage != null)
                    {
                        CustomDialogUserControlView dlg = new CustomDialogUserControlView();
                        CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Warning)
                        {
                            Message = httpResponseMessage
                        };
                        dlg.DataContext = vm;
                        Logger.WriteLog(vm.Message);
                        await DialogHost.Show(dlg);
                    }
                    else
                    {
                        // Replacing the collection instead of refilling it raises a property
                        // change, so the bound view switches to the new list.
                        UsageHistoryList = usageHistoryInfoModel.UsageHistoryList;
                        // A successful search with no rows still replaces the list, so a later
                        // download reports that there is nothing to output.
                        if (UsageHistoryList.Count == 0) // 抽出件数0
                        {
                            CustomDialogUserControlView dlg = new CustomDialogUserControlView();
                            CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Information)
                            {
                                Message = "検索条件の期間での利用は0件でした。"
                            };
                            dlg.DataContext = vm;
                            Logger.WriteLog(vm.Message);
                            await DialogHost.Show(dlg);
                        }
                    }
                }
            }
            catch (Exception ex) // HTTPサーバー側のエラーはここでcatchされる
            {
                Logger.WriteErrorLog(ex);
                // ShowExceptionMessage is async void, so this method returns without waiting for
                // the dialog.
                CommonUtility.ShowExceptionMessage(ex);
            }
        }



        /// <summary>
        /// 利用履歴をCSVファイルに保存する
        /// </summary>
        private async void DownloadUsageHistory()
        {
            // Checks the result of the last search; nothing is fetched here.
            if (UsageHistoryList.Count == 0)
            {
                CustomDialogUserControlView emptyDialog = new CustomDialogUserControlView();
                CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Information)
                {
                    Message = "出力対象が存在しないため、処理を終了します。"
                };
                emptyDialog.DataContext = vm;

                await DialogHost.Show(emptyDialog);
                // Logged only after the user closes the dialog, unlike the other branches, which
                // log before showing it.
                Logger.WriteLog(vm.Message);
                return;
            }

            // Suggests UsageHistory.csv in the user's Documents folder, and the filter offers only
            // .csv.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = "UsageHistory.csv",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Filter = "csvファイル(*.csv)|*.csv",
                Title = "保存するファイル名を入力してください"
            };

            // Only an explicit false, meaning the user cancelled, stops here.
            if (saveFileDialog.ShowDialog() == false)
            {
                return;
            }

            UsageHistoryInfoModel usageHistoryInfoModel = new UsageHistoryInfoModel();
            CustomDialogUserControlView dlg = new CustomDialogUserControlView();
            // Passes a snapshot list; SaveCsvFile reports failure by returning false, and the
            // dialog created above gets a view model matching the result.
            if (!usageHistoryInfoModel.SaveCsvFile(saveFileDialog.FileName, UsageHistoryList.ToList()))
            {
                CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Warning)
                {
                    Message = "処理に失敗しました。データ保存先フォルダに問題がないか確認した後、再度お試しください。"
                };
                dlg.DataContext = vm;
                Logger.WriteLog(vm.Message);
                await DialogHost.Show(dlg);
            }
            else
            {
                CustomDialogUserControlViewModel vm = new CustomDialogUserControlViewModel(MessageBoxButton.OK, MessageBoxImage.Information)
                {
                    Message = "ダウンロード処理が完了しました。" + "\n\n" + saveFileDialog.FileName
                };
                dlg.DataContext = vm;
                Logger.WriteLog(vm.Message);
                await DialogHost.Show(dlg);
            }
        }
    }
}
