/*
 * A confirmation dialog whose title, message and button text come from the constructor. Confirmed
 * is set only by the confirm button, so cancelling or closing the window leaves it false.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Quaravex.DevAssist.Extension.Manager.Views;

public partial class ConfirmWindow : Window
{
    public bool Confirmed { get; private set; }
    public string ConfirmTitle { get; set; } = "Confirm action";
    public string ConfirmMessage { get; set; } = string.Empty;
    public string ConfirmButtonText { get; set; } = "Continue";

    public ConfirmWindow(string confirmMessage, string confirmTitle, string confirmButtonText)
    {
        ConfirmMessage = confirmMessage;
        ConfirmTitle = confirmTitle;
        ConfirmButtonText = confirmButtonText;
        InitializeComponent();
        // The window binds to its own plain properties, which raise no change notifications, so
        // the texts must be set before this line.
        DataContext = this;
    }

    private void ConfirmClicked(object? sender, RoutedEventArgs e)
    {
        Confirmed = true;

        Close();
    }

    private void CancelClicked(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
