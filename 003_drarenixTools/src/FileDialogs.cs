/*
 * Shows Windows Forms save, open and folder dialogs modally, each parented to a caller-supplied
 * native window handle, and returns the chosen path, or null when the user does not confirm with
 * OK. Each picker blocks in ShowDialog and wraps the result in an already-completed Task, so
 * awaiting it adds no asynchrony. The save and open pickers start in Documents and build their
 * filter with BuildFilter, and the folder picker starts on the Desktop.
 */
using System;
using System.Threading.Tasks;

namespace drarenix.Tools;

public static class FileDialogs
{
    // --- SAVE ---
    public static Task<string?> ShowFileSavePickerAsync(
        IntPtr ownerWindowHandle,
        string filename,
        string fileType = "JSON file",
        string extension = ".json")
    {
        using var dialog = new System.Windows.Forms.SaveFileDialog
        {
            AddExtension = true,
            DefaultExt = extension.TrimStart('.'),
            FileName = filename,
            Filter = BuildFilter(fileType, extension),
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };

        // Wrapping the raw handle as an IWin32Window lets the dialog be modal to that window.
        var result = dialog.ShowDialog(new WindowHandleOwner(ownerWindowHandle));

        return Task.FromResult(result == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null);
    }

    // --- OPEN ---
    public static Task<string?> ShowFileOpenPickerAsync(
        IntPtr ownerWindowHandle,
        string extension = ".json")
    {
        using var dialog = new System.Windows.Forms.OpenFileDialog
        {
            Filter = BuildFilter($"{extension.TrimStart('.').ToUpperInvariant()} files", extension),
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };

        var result = dialog.ShowDialog(new WindowHandleOwner(ownerWindowHandle));

        return Task.FromResult(result == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null);
    }

    // --- FOLDER ---
    public static Task<string?> ShowFolderPickerAsync(IntPtr ownerWindowHandle)
    {
        using var dialog = new System.Windows.Forms.FolderBrowserDialog
        {
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
        };

        var result = dialog.ShowDialog(new WindowHandleOwner(ownerWindowHandle));

        return Task.FromResult(result == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null);
    }

    // --- HELPERS ---
    private static string BuildFilter(string fileType, string extension)
    {
        // The extension is accepted with or without a dot: "json" and ".json" both give "JSON file
        // (*.json)|*.json|All files (*.*)|*.*", the typed entry first and all files second.
        var normalized = extension.StartsWith('.') ? extension : "." + extension;
        return $"{fileType} (*{normalized})|*{normalized}|All files (*.*)|*.*";
    }

    private sealed class WindowHandleOwner : System.Windows.Forms.IWin32Window
    {
        public WindowHandleOwner(IntPtr handle) => Handle = handle;
        public IntPtr Handle { get; }
    }
}
