namespace WinGAEB
{
    /// <summary>
    /// Values are set explicitly, so reordering the members does not change them.
    /// </summary>
    public enum ReturnCode
    {
        Ok=0,                       // no problem
        Ecxeption=1,                // exception occured
        File1NotFound=2,            // no match for file 1
        File2NotFound=3,            // no match for file 2
        OutputProblem=4,            // probably writing problem
        LicenseProblem=5,           // something with the license.xml file
        ParameterProblem=6          // some problems in the given parameters
    }
}
