// =========================================================================
// Stand-in for the host's proxy template: the subassembly fills its three
// tokens and compiles it to the proxy, whose methods say what was filled in.
// =========================================================================
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public void Draw()
        {
            Report("Draw");
        }

        public void GetLogicalNames()
        {
            Report("GetLogicalNames");
        }

        public void GetInputParameters()
        {
            Report("GetInputParameters");
        }

        public void GetOutputParameters()
        {
            Report("GetOutputParameters");
        }

        private static void Report(string method)
        {
            Console.WriteLine("%SubassemblyClassName_Proxy%.{0}: %XamlFileName_Proxy%.xaml, version %Version_Proxy%", method);
        }
    }
}
