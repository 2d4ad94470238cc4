using System.Windows.Forms;
using System.Reflection;

namespace WinGAEB
{
  public static class OpenFileDialogLongPathExtension
  {
    #region OpenFileDialog
    /// <summary>
    /// The file names are read from the non-public FileNamesInternal property through reflection.
    /// If the property does not exist, the result is null.
    /// </summary>
    private static string[] GetFileNames_WindowsForms(this OpenFileDialog dialog)
    {
      // Get PropertyInfo.
      PropertyInfo propertyInfo = dialog.GetType().GetProperty(
        "FileNamesInternal",
        BindingFlags.NonPublic | BindingFlags.Instance);

      // Read non-public property.
      return (string[])propertyInfo?.GetValue(dialog); ;
    }
    /// <summary>I had to modify the returned filename because of the exception that is thrown on x64 machines.</summary>
    public static string GetFileName_WindowsForms(this OpenFileDialog dialog)
    {
      // The result is the empty string when the dialog returns no names. Otherwise it is only the
      // first name.
      string fileName = string.Empty;
      string[] fileNames = dialog.GetFileNames_WindowsForms();

      if (fileNames.Length > 0)
        fileName = fileNames[0];

      return fileName;
    }
    #endregion

    #region SaveFileDialog
    private static string[] GetFileNames_WindowsForms(this SaveFileDialog dialog)
    {
      // Get PropertyInfo.
      PropertyInfo propertyInfo = dialog.GetType().GetProperty(
        "FileNamesInternal",
        BindingFlags.NonPublic | BindingFlags.Instance);

      // Read non-public property.
      return (string[])propertyInfo?.GetValue(dialog); ;
    }
    /// <summary>I had to modify the returned filename because of the exception that is thrown on x64 machines.</summary>
    public static string GetFileName_WindowsForms(this SaveFileDialog dialog)
    {
      // The result is the empty string when no name is returned. Otherwise it is the first name.
      string fileName = string.Empty;
      string[] fileNames = dialog.GetFileNames_WindowsForms();

      if (fileNames.Length > 0)
        fileName = fileNames[0];

      return fileName;
    }
    #endregion
  }
}
