/*
 * Shows a wait window whose title and message come from the caller and are bound through its own
 * data context.
 */
using Avalonia.Controls;

namespace Quaravex.DevAssist.Extension.Manager.Views;

public partial class ProgressWindow : Window
{
    public string TitleText { get; set; } = "Please wait";
    public string Message { get; set; } = string.Empty;

    public ProgressWindow(string titleText, string message)
    {
        TitleText = titleText;
        Message = message;
        InitializeComponent();
        DataContext = this;
    }
}
