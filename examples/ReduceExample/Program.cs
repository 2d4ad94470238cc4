using System;
using System.IO;

namespace ReduceExample
{
    /// <summary>
    /// Does a COM client's part: creates wingaebInterface.GAEBXMLHandlerInterface, reduces the GAEB
    /// file named on the command line and prints the reduced XML and the load statistics.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ReduceExample <file.x83>");
                return 6;
            }

            var handler = new wingaebInterface.GAEBXMLHandlerInterface();

            string content = File.ReadAllText(args[0]);
            Console.WriteLine(handler.C_GaebXmlToReducedXml(content, Path.GetExtension(args[0])));
            Console.WriteLine(handler.NewLoadStatisticsFromGaebXmlToReducedXml());
            return 0;
        }
    }
}
