/*
 * Derives an Argon2 hash from a UTF-8 encoded password and a caller-supplied salt. The cost
 * parameters are looked up by a version key, and "2019" is the only entry.
 */
using Isopoh.Cryptography.Argon2;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LibData.Tools;

namespace QUANOLIO_RICH.classes.utils
{
	public static class HashingUtils
	{
		/// <summary>
		/// MemoryCost evaluates to 128 * (2 &lt;&lt; 9) = 128 * 1024 = 131072, and HashLength fixes
		/// the result at 32 bytes.
		/// </summary>
		private static Dictionary<string, Argon2Config> Argon2Configs = new Dictionary<string, Argon2Config>
		{
			{ "2019", new Argon2Config(){ Type = Argon2Type.HybridAddressing, Version = Argon2Version.Nineteen, TimeCost = 3, MemoryCost = 128 * (2 << 9), Lanes = 4, Threads = 4, Password = new byte[8], Salt = new byte[8], HashLength = 32} },
		};

		/// <param name="configVersion">Version Argon2-Einstellungen</param>
		public static byte[] CreateArgon2Hash(string password, byte[] salt, string configVersion = "2019")
		{
			// An unknown configVersion makes the dictionary indexer throw KeyNotFoundException.
			// Only the cost fields are copied from the stored entry, while the password and salt
			// come from the arguments.
			using (var argon2 = new Argon2(new Argon2Config()
			{
				Type = Argon2Configs[configVersion].Type,
				Version = Argon2Configs[configVersion].Version,
				TimeCost = Argon2Configs[configVersion].TimeCost,
				MemoryCost = Argon2Configs[configVersion].MemoryCost,
				Lanes = Argon2Configs[configVersion].Lanes,
				Threads = Argon2Configs[configVersion].Threads,
				HashLength = Argon2Configs[configVersion].HashLength,
				Password = Encoding.UTF8.GetBytes(password),
				Salt = salt
			}))
				using (var secure = argon2.Hash())
				{
					// ToArray copies the bytes out before the using block disposes the secure
					// buffer.
					return secure.Buffer.ToArray();
				}
		}
	}
}
