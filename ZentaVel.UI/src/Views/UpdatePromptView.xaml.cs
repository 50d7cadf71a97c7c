/*
 * Shows the offered version; each button records in UpdateAccepted whether the update was accepted
 * and closes the window, and closing it any other way leaves the value false.
 */
using System.Windows;

namespace ZentaVel.UI.Views;

public partial class UpdatePromptView : Window
{
    public bool UpdateAccepted { get; private set; }

    public UpdatePromptView(string version)
    {
        InitializeComponent();
        VersionText.Text = $"Nowa wersja: {version}";
    }

    private void UpdateNow_Click(object sender, RoutedEventArgs e)
    {
        UpdateAccepted = true;
        Close();
    }

    private void RemindLater_Click(object sender, RoutedEventArgs e)
    {
        UpdateAccepted = false;
        Close();
    }
} 
