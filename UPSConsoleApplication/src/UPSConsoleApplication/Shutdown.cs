using System;
using System.Runtime.InteropServices;

namespace UPSConsoleApplication
{
	/// <summary>
	/// Summary description for Shutdown.
	/// </summary>
	internal class Shutdown
	{
		/* constants used in TOKEN_ADJUST_PRIVILEGES struct */ 
		internal const int SE_PRIVILEGE_ENABLED = 0x00000002; 
		internal const int TOKEN_QUERY = 0x00000008; 
		internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;

		internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege"; 
		internal const int EWX_LOGOFF = 0x00000000; 
		internal const int EWX_SHUTDOWN = 0x00000001; 
		internal const int EWX_REBOOT = 0x00000002; 
		internal const int EWX_FORCE = 0x00000004; 
		internal const int EWX_POWEROFF = 0x00000008; 
		internal const int EWX_FORCEIFHUNG = 0x00000010;

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct TokPriv1Luid { public int Count; public long Luid; public int Attr; };
		[DllImport("kernel32.dll", ExactSpelling=true)] internal static extern IntPtr GetCurrentProcess();
		[DllImport("kernel32.dll", ExactSpelling=true)] internal static extern bool CloseHandle(IntPtr h);

		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)] 
		internal static extern bool OpenProcessToken(IntPtr h, int acc, 
			ref IntPtr phtok);
		[DllImport("advapi32.dll", SetLastError=true)] 
		internal static extern bool LookupPrivilegeValue(string host, string name, 												ref long pluid);

		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)] 
		internal static extern bool AdjustTokenPrivileges
			(IntPtr htok,bool disall,
			ref TokPriv1Luid newst, int len,IntPtr prev, IntPtr relen);

		[DllImport("user32.dll", ExactSpelling=true, SetLastError=true)] 
		internal static extern bool ExitWindowsEx(int flg, int rea);
	

		/// <summary>
		/// The process must enable SeShutdownPrivilege on its own token before ExitWindowsEx will
		/// shut down or restart. The result of each call is overwritten and never checked; the
		/// token is closed at the end.
		/// </summary>
		public void DoExitWin(int flg)
		{
			bool ok; 
			TokPriv1Luid tp; 
			
			IntPtr hproc = GetCurrentProcess(); 
			IntPtr htok = IntPtr.Zero; 
			ok=OpenProcessToken(hproc, (TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY), 
				ref htok); 
			// The struct carries one privilege entry. Pack=1 keeps its layout as the Win32
			// token-privileges structure expects.
			tp.Count = 1; 
			tp.Luid = 0; 
			tp.Attr = SE_PRIVILEGE_ENABLED; 
			
			ok=LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid); 
			// The buffer length is passed as 0 with no output pointers, so the previous privilege
			// state is not returned.
			ok=AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero); 
			// flg takes the EWX_ values above, combined with a bitwise OR, such as EWX_SHUTDOWN
			// with EWX_FORCE.
			ok=ExitWindowsEx(flg,0);
			CloseHandle(htok);
		}
	}
}
