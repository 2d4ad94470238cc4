namespace PrintDll
{
    /// <summary>
    /// Outcome of a print library call. Ok and NoError are the same value, so either name tests for
    /// success.
    /// </summary>
    public enum ReturnCodes
    {
        Ok = 0,
        NoError = Ok,
        Exception,
        File1NotFound,
        NoValidInputFile,
        GAEB2000
    }

    /// <summary>
    /// Return code and, on failure, the message; a successful read carries the file text in
    /// ReturnMessage.
    /// </summary>
    public class ResultObject
    {
        public ReturnCodes ReturnCode { get; set; }

        public string ReturnMessage { get; set; }
    }
}
