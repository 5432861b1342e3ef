// =========================================================================
// Stand-in for the CAD host, which is not rebuilt here: it does the host's
// part and no more, creating the subassembly by name and calling its wrappers.
// =========================================================================
using System;

namespace Host
{
    internal static class Program
    {
        private static void Main()
        {
            // The subassembly's class is internal, so the host reaches it by name.
            Type type = Type.GetType("Subassembly.PlantingKerbB_D12, PlantingKerbB_D12", true);
            object subassembly = Activator.CreateInstance(type, true);

            foreach (string name in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                type.GetMethod(name).Invoke(subassembly, null);
            }
        }
    }
}
