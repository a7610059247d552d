using LibData.Tools;
using System;
using System.IO.Abstractions;
namespace QUANOLIO_RICH.classes.utils
{
	public class FileUtils
	{
		private readonly IFileSystem Filesystem;

		public FileUtils(IFileSystem filesystem)
		{
			Filesystem = filesystem;
		}

		/// <summary>
		/// Datei schreiben
		/// </summary>
		/// <param name="fileName">Filename</param>
		/// <param name="byteArray">Datei Byte-Array</param>
		/// <returns></returns>
		public bool WriteByteArrayToFile(string fileName, byte[] byteArray)
		{
			try
			{
				Logging.Debug($"WriteByteArrayToFile: Length of array: {byteArray.Length} bytes");
				// create a file to save to
				using (var fs = Filesystem.FileStream.New(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
				{
					// write the byte array to the file
					fs.Write(byteArray, 0, byteArray.Length);
				}
				return true;
			}
			catch (Exception ex)
			{
				Logging.LogException("Fehler beim Schreiben der Datei " + fileName, Logging.LogLevel.Error, ex, true);

				return false;
			}
		}
	}
}
