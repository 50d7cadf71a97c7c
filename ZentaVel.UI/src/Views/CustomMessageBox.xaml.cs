/*
 * Shows a borderless modal yes/no dialog with a title, message and button labels supplied by the
 * caller, and reports which button closed it. The static Show method builds the dialog and blocks
 * in ShowDialog until a button handler sets Result and closes the window, then returns Result.
 */
using System.Windows;
using System.Windows.Input;

namespace ZentaVel.UI.Views
{
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Stays false when the window closes any way other than the yes button.
        /// </summary>
        public bool Result { get; private set; } = false;

        public CustomMessageBox(string message, string title, string yesText, string noText)
        {
            InitializeComponent();

            TitleText.Text = title;
            MessageText.Text = message;
            
            YesButton.Content = yesText;
            NoButton.Content = noText;
            
            // Umożliwiamy przesuwanie okna bez ramki
            this.MouseLeftButtonDown += (s, e) =>
            {
                // DragMove is called only while the left button is held, since it requires a
                // pressed button.
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            // Setting DialogResult ends ShowDialog; Result mirrors it so Show can return a plain
            // bool.
            this.DialogResult = true;
            this.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            this.DialogResult = false;
            this.Close();
        }

        public static bool Show(string message, string title, string yesText = "Tak", string noText = "Przerwij")
        {
            var dialog = new CustomMessageBox(message, title, yesText, noText);
            dialog.ShowDialog();
            return dialog.Result;
        }
    }
}
