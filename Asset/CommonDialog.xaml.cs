using System.ComponentModel;
using System.Windows;

namespace IXVEVO.SCCM.Asset
{
    /// <summary>
    /// A message with either Yes and No buttons (YesORNO) or a single OK button (every other type).
    /// </summary>
    public partial class CommonDialog : Window
    {
        public enum CommonDialogType
        {
            YesORNO,
            OKONLY,
            OkOnly,
            OK,
            Info,
            Warning,
            Error
        }

        private bool closedByButton;

        /// <summary>
        /// True when the title bar's close button, not one of the dialog's buttons, closed it.
        /// </summary>
        public bool IsClosedbySystembutton { get; private set; }

        public CommonDialog(CommonDialogType type, string title, string message)
            : this(type, title, message, "Yes", "No")
        {
        }

        public CommonDialog(CommonDialogType type, string title, string message, string yesText, string noText)
        {
            InitializeComponent();
            Title = title;
            ui_Message.Text = message;
            if (type == CommonDialogType.YesORNO)
            {
                ui_YesButton.Content = yesText;
                ui_NoButton.Content = noText;
            }
            else
            {
                ui_YesButton.Content = "OK";
                ui_NoButton.Visibility = Visibility.Collapsed;
            }
        }

        private void ui_YesButton_Click(object sender, RoutedEventArgs e)
        {
            closedByButton = true;
            DialogResult = true;
        }

        private void ui_NoButton_Click(object sender, RoutedEventArgs e)
        {
            closedByButton = true;
            DialogResult = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            IsClosedbySystembutton = !closedByButton;
            base.OnClosing(e);
        }
    }
}
