// Stand-in for InstallUtil, the Windows tool that runs an installer class: Mono's installutil
// never gives the installer its Context. This one does InstallUtil's part and no more: it creates
// each [RunInstaller(true)] class of the assembly with an InstallContext whose assemblypath is the
// assembly's path as InstallUtil writes it on Windows (its folder, a backslash, its name), then
// calls Install and Commit, or Uninstall. Mono's Installer methods do not raise the events around
// them (BeforeInstall, AfterInstall, ...) as .NET's do, so this raises them as .NET would.
//   mono InstallUtil.exe [-u] FOLDER/InstallClass.dll
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallUtil
{
    internal static class Program
    {
        private static void Raise(Installer Installer_, string Event, IDictionary State)
        {
            typeof(Installer).GetMethod(Event, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Installer_, new object[] { State });
        }

        private static void Main(string[] args)
        {
            bool Uninstall = args[0] == "-u";
            string File_ = Path.GetFullPath(args[args.Length - 1]);
            string AssemblyPath = Path.GetDirectoryName(File_) + "\\" + Path.GetFileName(File_);
            foreach (Type Type_ in Assembly.LoadFrom(File_).GetTypes().Where(t => t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller)))
            {
                Installer Installer_ = (Installer)Activator.CreateInstance(Type_);
                Installer_.Context = new InstallContext();
                Installer_.Context.Parameters["assemblypath"] = AssemblyPath;
                IDictionary State = new Hashtable();
                if (Uninstall)
                {
                    Raise(Installer_, "OnBeforeUninstall", State);
                    Installer_.Uninstall(State);
                    Raise(Installer_, "OnAfterUninstall", State);
                }
                else
                {
                    Raise(Installer_, "OnBeforeInstall", State);
                    Installer_.Install(State);
                    Raise(Installer_, "OnAfterInstall", State);
                    Raise(Installer_, "OnCommitting", State);
                    Installer_.Commit(State);
                    Raise(Installer_, "OnCommitted", State);
                }
                Console.WriteLine((Uninstall ? "uninstalled " : "installed ") + Type_.FullName);
            }
        }
    }
}
