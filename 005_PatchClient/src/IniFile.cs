/*
 * Reads and writes typed values in a Windows INI file through the kernel32 private-profile
 * functions, using the FileName given at construction for every call. Each typed read goes through
 * ReadKey and falls back to the caller's default when the key is missing, empty or does not parse.
 * Each typed write turns its value into text and goes through WriteKey.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace PatchClient
{
	public class IniFile
	{
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern int GetPrivateProfileString(
		   string lpSectionName, 
		   string lpKeyName,
		   string lpDefault, 
		   StringBuilder lpReturnedString, 
		   int nSize,
		   string lpFileName
		);
		 
		/// <summary>
		/// No CharSet is given, so strings are marshalled as ANSI, which matches the explicit ANSI
		/// entry point.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileStringA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int WritePrivateProfileString(
			string lpSectionName,
			string lpKeyName,
			string lpKeyValue,
			string lpFileName
		);

		public string FileName { get; set; }

		public IniFile(string fileName)
		{
			this.FileName = fileName;
		}

		public int ReadInteger(string sectionName, string keyName, int defaultValue)
		{
			var value = ReadKey(sectionName, keyName);
			int result;
			// Text such as "12" parses, while "abc", an empty value or a missing key gives
			// defaultValue.
			if (int.TryParse(value, out result))
			{
				return result;
			}

			return defaultValue;
		}

		public bool ReadBoolean(string sectionName, string keyName, bool defaultValue)
		{
			var value = ReadKey(sectionName, keyName);
			bool result;
			// bool.TryParse accepts only "true" or "false" in any case, which is what WriteBoolean
			// writes; "1" or "yes" give defaultValue.
			if (bool.TryParse(value, out result))
			{
				return result;
			}

			return defaultValue;
		}

		public string ReadString(string sectionName, string keyName, string defaultValue)
		{
			var result = ReadKey(sectionName, keyName);
			return string.IsNullOrEmpty(result) ? defaultValue : result;
		}

		public void WriteInteger(string sectionName, string keyName, int value)
		{
			WriteKey(sectionName, keyName, value.ToString());
		}

		public void WriteBoolean(string sectionName, string keyName, bool value)
		{
			WriteKey(sectionName, keyName, value.ToString());
		}

		public void WriteString(string sectionName, string keyName, string value)
		{
			WriteKey(sectionName, keyName, value);
		}

		string ReadKey(string sectionName, string keyName)
		{
			var sb = new StringBuilder(2048);
			// The API copies the empty default when the key is missing and returns the number of
			// characters copied, so 0 means missing or empty; longer values are cut to fit the
			// 2048-character buffer.
			var size = GetPrivateProfileString(sectionName, keyName, "", sb, sb.Capacity, this.FileName);
			return (size == 0) ? string.Empty : sb.ToString();
		}

		public bool WriteKey(string sectionName, string keyName, string value)
		{
			var result = WritePrivateProfileString(sectionName, keyName, value, this.FileName);
			// Nonzero from the API means success; the typed Write methods discard this result.
			return (result != 0);
		}
	}
}
