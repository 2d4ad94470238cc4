namespace WinGAEBConsole
{
    /// <summary>
    /// Exit codes of the console; the numbers are the ones the help text gives.
    /// </summary>
    public enum CreationReturnCodes
    {
        ok = 0,
        exceptionOccurred = 1,
        fileNotExisting = 2,
        fileNotExisting2 = 3,
        destinationFileExceptionOccurred = 4,
        mainNoLicense = 5,
        mainWrongParameters = 6,
        unsupportedFileFormatGaeb2000 = 7
    }
}
