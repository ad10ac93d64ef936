using System;
using System.IO;
using System.Reflection;
using Path = System.IO.Path;

namespace NetCommands {
	public class AthCommandsPlugin : Autodesk.AutoCAD.Runtime.IExtensionApplication {
		private static System.Windows.Forms.Control _SyncCtrl;
		private static RalvoNor.ATHENAApp _App;
		internal static RalvoNor.ATHENAApp App {
			get {
				return _App;
			}
		}
		public AthCommandsPlugin() {
			// The handler is hooked when the add-in is constructed, so it is in place before any
			// referenced type is first touched.
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
		}
		private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) {
			//Get .net plugin folder
			var cplCurVer = Environment.GetEnvironmentVariable("CPL_CURVER");
			var regKey = Environment.GetEnvironmentVariable("CPL_BASE_PATH") + @"\CPL\" + cplCurVer;
			var applic = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\" + regKey, "Applic", string.Empty);

			// The per-user setting wins; the machine-wide setting is read only when the user value
			// is empty or its key is missing.
			if (string.IsNullOrEmpty(applic))
				applic = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + regKey, "Applic", string.Empty);

			var netPluginFolder = string.IsNullOrEmpty(applic) ? null : new DirectoryInfo(Environment.ExpandEnvironmentVariables(applic)).FullName;

			var thisAssembly = Assembly.GetExecutingAssembly();

			AssemblyName[] refAssemNameArray = thisAssembly.GetReferencedAssemblies();

			// Get the argument name and cut the version information
			int index = args.Name.IndexOf(",");
			// A name without a comma, or starting with one, has no simple name to match and is
			// left to other resolvers.
			if (index <= 0) {
				return null;
			}

			string targetName = args.Name.Substring(0, index);

			// Only assemblies this assembly references are resolved; any other request returns
			// null.
			foreach (AssemblyName assemblyName in refAssemNameArray) {
				index = assemblyName.FullName.IndexOf(",");
				if (index > 0 && assemblyName.FullName.Substring(0, index) == targetName) {
					string assemblyPath;
					if (targetName.StartsWith("Xbim")) {
						// Xbim assemblies load from an XBim2 folder beside this assembly's parent
						// folder, not from the plug-in folder.
						assemblyPath = Path.Combine(Path.GetDirectoryName(thisAssembly.Location), "..", "XBim2", targetName + ".dll");
					}
					else {
						// The folder is joined by plain concatenation, so the setting must end
						// with a path separator; without a setting the request is left to others.
						if (netPluginFolder == null) return null;
						assemblyPath = netPluginFolder + targetName + ".dll";
					}

					// Return assembly if find in list, bypass others
					return Assembly.LoadFrom(assemblyPath);
				}
			}
			return null;
		}
		void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize() {
			_App = new RalvoNor.ATHENAApp(new Autodesk.AutoCAD.ApplicationServices.Core.Application());
		}
		void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate() {
			// Terminate assumes the app was created; if it is null this call throws.
			_App.Dispose();
			_App = null;
		}

	}
}
