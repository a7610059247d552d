/*
 * Checks whether a .NET Framework version is present. It reads the Release value of the v4 Full
 * setup key from the 32-bit view of HKLM, and a missing key or any error gives false.
 */
using LibData.Tools;
using System;
using QUANOLIO_RICH.ViewModels;
using Microsoft.Win32;

namespace QUANOLIO_RICH.classes.utils
{
	public static class FrameworkUtils
	{
		/// <param name="v">4.7.2</param>
		public static bool VersionIsAvailable(string v)
		{
			try
			{
				using (RegistryKey reg = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey($@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
				{
					if (reg != null)
						return CheckFor45DotVersion(Convert.ToInt32(reg.GetValue("Release")), v);
					else
						return false;
				}
			}
			catch
			{
				return false;
			}
		}

		private static bool CheckFor45DotVersion(int releaseKey, string version)
		{
			// Both conditions must hold: the release must be at least 461808, and the requested
			// string must sort at or after "4.7.2". A request for "4.6" therefore returns false on
			// any machine.
			if (releaseKey >= 461808 && version.CompareTo("4.7.2") >= 0) // 461808
				return true;
			else
				return false;
		}
	}
}
