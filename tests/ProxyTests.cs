using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Loads the subassembly in the Civil 3D stand-in, each test in a fresh folder
	/// </summary>
	public class ProxyTests : IDisposable
	{
		/// <summary>
		/// Expected text between the method name and the version on every output line.
		/// </summary>
		const string Names = " Graben_verbaut_Bettungstyp_1_variabel 69536cda93cf4dcc96ffb16fff2de7dd.xaml ";
		readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		readonly string template;
		readonly string proxy;

		public ProxyTests()
		{
			foreach (string file in new[] { "Civil3D.exe", "Subassemblies.dll", "ProxyDllTemplate.tpl" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
			template = Path.Combine(folder, "ProxyDllTemplate.tpl");
			proxy = Path.Combine(folder, "69536cda93cf4dcc96ffb16fff2de7dd_Proxy.dll");
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		int Run(out string output)
		{
			// The working directory is the test folder, so these relative names resolve to the
			// copies the constructor made.
			var start = new ProcessStartInfo("mono", "Civil3D.exe Subassemblies.dll Subassembly.Graben_verbaut_Bettungstyp_1_variabel")
			{
				WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			};
			using (var process = Process.Start(start))
			{
				// Both streams are joined, stdout first, so assertions can search either.
				output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		[Fact]
		public void FirstLoadCompilesProxyAndForwardsCalls()
		{
			string output;
			Assert.Equal(0, Run(out output));
			Assert.Equal("GetLogicalNames" + Names + "13.2.1758.0\nGetInputParameters" + Names + "13.2.1758.0\nGetOutputParameters" + Names + "13.2.1758.0\nDraw" + Names + "13.2.1758.0\n", output);
			Assert.True(File.Exists(proxy));
		}

		[Fact]
		public void LaterLoadCompilesAgainOnlyOnceTemplateIsNewer()
		{
			string output;
			Run(out output);
			File.WriteAllText(template, File.ReadAllText(template).Replace("%Version_Proxy%", "changed"));
			// Dated an hour before the proxy, the edited template is ignored and the old version
			// 13.2.1758.0 still prints.
			File.SetLastWriteTime(template, File.GetLastWriteTime(proxy).AddHours(-1));
			Run(out output);
			Assert.EndsWith("Draw" + Names + "13.2.1758.0\n", output);
			// Now newer than the proxy, so the run prints the replaced placeholder "changed".
			File.SetLastWriteTime(template, File.GetLastWriteTime(proxy).AddHours(1));
			Run(out output);
			Assert.EndsWith("Draw" + Names + "changed\n", output);
			// With the template gone, the proxy already built still loads and the run succeeds.
			File.Delete(template);
			Assert.Equal(0, Run(out output));
			Assert.EndsWith("Draw" + Names + "changed\n", output);
		}

		[Fact]
		public void BrokenTemplateFailsToCompile()
		{
			File.WriteAllText(template, "broken");
			string output;
			Assert.NotEqual(0, Run(out output));
			Assert.Contains("Failed to compile assembly from source!", output);
			// The renamed class still compiles, but the type the proxy needs is then absent, which
			// shows up as a TypeLoadException.
			File.WriteAllText(template, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProxyDllTemplate.tpl")).Replace("class %SubassemblyClassName_Proxy%", "class Other"));
			Assert.NotEqual(0, Run(out output));
			Assert.Contains("TypeLoadException", output);
		}
	}
}
