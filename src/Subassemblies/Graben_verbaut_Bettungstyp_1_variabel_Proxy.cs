/*
 * On first use of the type, the static constructor makes sure a compiled proxy DLL sits beside the
 * executing assembly. It rebuilds that DLL from a text template, with its placeholders filled in,
 * when the DLL is missing or older than the template. It then loads the DLL by reflection and
 * caches four method handles plus one instance of the target class in static fields. The public
 * instance methods forward to those cached methods with no arguments, so all proxy objects share
 * one target instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Subassembly
{
	/// <summary>
	/// Subassembly Proxy Class, directs the calls to Subassembly instance
	/// </summary>
	internal class Graben_verbaut_Bettungstyp_1_variabel
	{
		static Graben_verbaut_Bettungstyp_1_variabel()
		{
			_subassemblyProxy = null;
			_DrawMethod = null;
			_GetLogicalNamesMethod = null;
			_GetInputParametersMethod = null;
			_GetOutputParametersMethod = null;

			// Prepare 
			string executingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string subassemblyDLLPath = Path.Combine(executingDirectory, "69536cda93cf4dcc96ffb16fff2de7dd_Proxy.dll");

			// The template is looked up beside the host executable, not beside this assembly, so
			// the two directories can differ.
			string dllTemplatePath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "ProxyDllTemplate.tpl");
			// The DLL is rebuilt when absent, or when the template was written later than the DLL,
			// for example after the template file is updated.
			bool needCompileDLL = false;
			if (!File.Exists(subassemblyDLLPath))
				needCompileDLL = true;
			else if (File.Exists(dllTemplatePath))
			{
				var xamlDLLModifiedTime = File.GetLastWriteTime(subassemblyDLLPath);
				var dllTemplateModifiedTime = File.GetLastWriteTime(dllTemplatePath);
				if (xamlDLLModifiedTime < dllTemplateModifiedTime)
					needCompileDLL = true;
			}
			else
			{
				// if no template file found, keep the compiled DLL
			}

			if ( needCompileDLL )
			{

				// Generate C# source codes
				string templateContent = File.ReadAllText(dllTemplatePath);
				string sourceCodes = templateContent.Replace("%SubassemblyClassName_Proxy%", "Graben_verbaut_Bettungstyp_1_variabel");
				sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "69536cda93cf4dcc96ffb16fff2de7dd");
				sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.2.1758.0");
				// Compiling Variables
				string[] dllReferencesPaths = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };

				// The existing DLL is deleted before compiling, so the new output is written to
				// the same path.
				if ( File.Exists(subassemblyDLLPath) )
					File.Delete(subassemblyDLLPath);

				
				CompileCodes(sourceCodes, dllReferencesPaths, subassemblyDLLPath);
				
			}
			InitializeMethods(subassemblyDLLPath);
		}

		/// <summary>
		/// Initialize methods of the class
		/// </summary>
		static void InitializeMethods(string dllFile)
		{
			// load the DLL library and find class type
			var assembly = Assembly.LoadFrom(dllFile);
			// Passing true makes GetType throw when the class is absent instead of returning null.
			var type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Graben_verbaut_Bettungstyp_1_variabel", true);

			_DrawMethod = type.GetMethod("Draw");
			_GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
			_GetInputParametersMethod = type.GetMethod("GetInputParameters");
			_GetOutputParametersMethod = type.GetMethod("GetOutputParameters");

			// One instance is created here and reused by every call from every proxy object.
			_subassemblyProxy = Activator.CreateInstance(type);
		}

		/// <summary>
		/// Compiling code to Assembly
		/// </summary>
		static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// The third argument asks for debug information, and GenerateExecutable false makes
			// the output a class library.
			var compilerParams = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
			compilerParams.GenerateExecutable = false;
	
			using (var cSharpCodeProvider = new Microsoft.CSharp.CSharpCodeProvider())
			{
				System.CodeDom.Compiler.CompilerResults result = cSharpCodeProvider.CompileAssemblyFromSource(compilerParams, sourceCodes);
				if (result.Errors.HasErrors)
				{
					// Because this runs inside the static constructor, the exception surfaces as a
					// type initialization failure on every later use of this class.
					throw new ApplicationException("Failed to compile assembly from source!" + result.Errors.ToString());
				}
			}
		}
		public void Draw()
		{
			// Any return value is discarded, and exceptions thrown by the target arrive wrapped by
			// reflection.
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}
		public void GetLogicalNames()
		{
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}
		public void GetOutputParameters()
		{
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}
		public void GetInputParameters()
		{
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}
	public Graben_verbaut_Bettungstyp_1_variabel()
	{
	}

		/// <summary>
		/// target method
		/// </summary>
		private static System.Reflection.MethodInfo _DrawMethod;
		/// <summary>
		/// target method
		/// </summary>
		private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
		/// <summary>
		/// target method
		/// </summary>
		private static System.Reflection.MethodInfo _GetInputParametersMethod;
		/// <summary>
		/// target method
		/// </summary>
		private static System.Reflection.MethodInfo _GetOutputParametersMethod;
		/// <summary>
		/// target instance
		/// </summary>
		private static object _subassemblyProxy;
	}
}
