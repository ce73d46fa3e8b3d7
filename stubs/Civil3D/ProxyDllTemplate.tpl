// Stands in for the ProxyDllTemplate.tpl that Civil 3D ships beside its program, written from what
// the subassembly proxy expects and nothing of Autodesk's: each call names itself on standard output.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	public class %SubassemblyClassName_Proxy%
	{
		public void GetLogicalNames()
		{
			Say("GetLogicalNames");
		}
		public void GetInputParameters()
		{
			Say("GetInputParameters");
		}
		public void GetOutputParameters()
		{
			Say("GetOutputParameters");
		}
		public void Draw()
		{
			Say("Draw");
		}
		static void Say(string call)
		{
			Console.WriteLine(call + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy%.xaml %Version_Proxy%");
		}
	}
}
