/*
 * Saves and loads flat string-to-string settings as JSON, optionally Base64-encoding each value,
 * and reads an OAuthConfig. All access goes through the injected IFileSystem. Failures are logged,
 * not thrown: writing fails silently and reading returns null. The base64 flag used for reading
 * must match the one used for writing.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using LibData.Tools;
using Newtonsoft.Json;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.classes.utils
{
	public class JsonConfig
	{
		private readonly IFileSystem Filesystem;

		public JsonConfig(IFileSystem filesystem)
		{
			Filesystem = filesystem;
		}

		/// <summary>
		/// Settings
		/// </summary>
		/// <param name="file"></param>
		/// <param name="dict"></param>
		public void WriteJsonConfig(string file, Dictionary<string, string> dict, bool base64 = true)
		{
			try
			{
				// The parent directory is created first so that WriteAllText can write to a new
				// path.
				var fileInfo = Filesystem.FileInfo.New(file);
				if (!fileInfo.Directory.Exists)
					Filesystem.Directory.CreateDirectory(fileInfo.Directory.FullName);
				if (base64)
					dict = dict.ToDictionary(k => k.Key, v => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(v.Value)));
				string text = JsonConvert.SerializeObject(dict);
				Filesystem.File.WriteAllText(file, text);
			}
			catch (Exception ex)
			{
				Logging.LogException("Fehler beim Speichern der Datei " + file, Logging.LogLevel.Error, ex, true);
			}
		}

		/// <summary>
		/// Settings
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public Dictionary<string, string> ReadJsonConfig(string file, bool base64 = true)
		{
			try
			{
				var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Filesystem.File.ReadAllText(file));
				if (base64)
					dict = dict.ToDictionary(k => k.Key, v => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(v.Value)));
				return dict;
			}
			catch (Exception ex)
			{
				Logging.LogException("Fehler beim Lesen der Datei " + file, Logging.LogLevel.Debug, ex, true);
				// A missing file, invalid JSON or a value that is not valid Base64 all end here
				// with null, logged only at Debug level.
				return null;
			}
		}

		public OAuthConfig ReadOAuthConfig(string file)
		{
			try
			{
				// A missing file returns null without any log entry, unlike a parse failure.
				if (!Filesystem.File.Exists(file))
					return null;
				return JsonConvert.DeserializeObject<OAuthConfig>(Filesystem.File.ReadAllText(file));
			}
			catch (Exception ex)
			{
				Logging.LogException("Fehler beim Lesen der OAuth-Config " + file, Logging.LogLevel.Debug, ex, true);
				return null;
			}
		}
	}
}
