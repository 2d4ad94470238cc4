/*
 * Exposes a GAEB XML handler to COM clients. Each instance builds one handler when created and
 * passes every instance call straight to it, returning the handler's result unchanged. The static
 * hello call goes to the handler type itself, so it needs no instance.
 */
using System;
using System.Runtime.InteropServices;
using FenveLin.LoadStatistics;

namespace wingaebInterface
{
    /// <summary>
    /// ProgId and Guid give COM clients a fixed name and class ID to create this type by; AutoDual
    /// exposes its public instance methods for early and late binding.
    /// </summary>
    [ProgId("wingaebInterface.GAEBXMLHandlerInterface")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("B1D7D911-EE03-4E62-B677-D65AA8B19381")]
    public class GAEBXMLHandlerInterface
    {
        readonly FenveLin.GAEB_XML_Handler myHandler;
        /// <summary>
        /// COM creation needs this public parameterless constructor. The null is cast so the call
        /// binds to the overload taking that mutex type, and the one handler is reused by every
        /// later call.
        /// </summary>
        public GAEBXMLHandlerInterface()
        {
            myHandler = new FenveLin.GAEB_XML_Handler((BimBase.FileOpenMutex)null);
           
        }

        public string C_GaebXmlToReducedXml(string input, string extensionWithDot)
        {
            return myHandler.C_GaebXmlToReducedXml(input, extensionWithDot);
        }


        public LoadStatistics GetLoadStatistics() {
            return myHandler.GetLoadStatistics();
        }

        public string C_GaebXml83And84ToReducedX84(string input83, string input84) {
            return myHandler.C_GaebXml83And84ToReducedX84(input83, input84);
        }

        public static string SayHello()
        {
            return FenveLin.GAEB_XML_Handler.SayHello();
        }

        public string ReturnOneString(string input)
        {
            return myHandler.ReturnOneString(input);
        }

        public string LoadStatisticsFromGaebXmlToReducedXml()
        {
            return myHandler.LoadStatisticsFromGaebXmlToReducedXml();
        }
        public string NewLoadStatisticsFromGaebXmlToReducedXml()
        {
            return myHandler.NewLoadStatisticsFromGaebXmlToReducedXml();
        }

        public string C_GaebXml86And31ToReducedX31(string input86, string input31) {
            return myHandler.C_GaebXml86And31ToReducedX31(input86, input31);
        }
        public string C_GaebXml86And86ToReducedX86(string input86Old, string input86New) {
            return myHandler.C_GaebXml86And86ToReducedX86(input86Old, input86New);
        }
    }
}
