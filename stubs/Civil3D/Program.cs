// Stands in for Autodesk Civil 3D, a CAD system that is not to be had here: it loads the
// subassembly that its command line names, as Civil 3D's catalog does, and calls it as Civil 3D does.
using System;
using System.Reflection;

namespace Civil3D
{
	class Program
	{
		/// <summary>
		/// Loads the assembly args[0], creates its class args[1] and calls it
		/// </summary>
		static void Main(string[] args)
		{
			var type = Assembly.LoadFrom(args[0]).GetType(args[1], true);
			var subassembly = Activator.CreateInstance(type);
			foreach (string name in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
				type.GetMethod(name).Invoke(subassembly, null);
		}
	}
}
