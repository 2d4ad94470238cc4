/*
 * Exposes a COM-visible class whose two methods return fixed values, so COM clients can check that
 * creating and calling it works.
 */
using System;
using System.Runtime.InteropServices;

namespace WinGAEB
{
    // COM registered  https://stackoverflow.com/a/1510593/2845337

    [ProgId("WinGAEB.TestClass")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("1CAAB379-FE0A-404C-B1C7-C74D8DE90A14")]
    public class TestClass : ITestInterface
	{
        [ComVisible(true)]
        public string SayHello()
        {
            return "Hello World!";
        }

        [ComVisible(true)]
        public int SayNumber()
        {
            return 42;
        }
    }
}
