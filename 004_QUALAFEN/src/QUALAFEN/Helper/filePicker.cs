using System.IO;
using Microsoft.Win32;

namespace picker
{
    /// <summary>
    /// File picker over the standard open-file dialog. After ShowDialog returns true,
    /// GetSelectedItems splits the chosen path into SelectFolder and SelectedFiles (the file name).
    /// </summary>
    public class filePicker
    {
        public string FileFilter = "*.*";
        public string bgColor = "0";
        public string DefaultPath = "";
        public string SelectFolder = "";
        public string SelectedFiles = "";
        private readonly OpenFileDialog dialog = new OpenFileDialog();

        public bool? ShowDialog()
        {
            dialog.Filter = FileFilter + "|" + FileFilter;
            if (Directory.Exists(DefaultPath))
            {
                dialog.InitialDirectory = DefaultPath;
            }
            return dialog.ShowDialog();
        }

        public void GetSelectedItems()
        {
            SelectFolder = Path.GetDirectoryName(dialog.FileName);
            SelectedFiles = Path.GetFileName(dialog.FileName);
        }
    }
}
