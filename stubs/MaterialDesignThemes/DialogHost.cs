// Stand-in for MaterialDesignThemes' DialogHost (the package is not served here): the dialog is shown
// in a modal borderless window that closes only through CloseDialogCommand, whose parameter is the result.
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    public static class DialogHost
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        public static Task<object> Show(object content) => Show(content, null);

        /// <summary>
        /// dialogIdentifier is ignored and ShowDialog blocks, so the returned task is already
        /// complete, unlike the library, which uses the identified DialogHost and completes on
        /// close.
        /// </summary>
        public static Task<object> Show(object content, object dialogIdentifier)
        {
            object result = null;
            bool isClosing = false;
            var window = new Window
            {
                Content = content,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive),
            };
            window.WindowStartupLocation = window.Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            window.CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) =>
            {
                result = e.Parameter;
                isClosing = true;
                window.Close();
            }));
            window.Closing += (s, e) => e.Cancel = !isClosing;
            window.ShowDialog();
            return Task.FromResult(result);
        }
    }
}
