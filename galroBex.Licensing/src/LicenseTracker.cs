using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Globalization;

namespace galroBex.Licensing
{
	/// <summary>
	/// The LicenseTracker class serves as a monitoring tool for product usage.
	/// By default, it persists information in the 
	/// windows directory. Users can change the storage location of the information
	/// by specifying a path when initing the class.
	/// </summary>
	public class LicenseTracker 
	{
		private string StorageContainer;

		public LicenseTracker()
		{
			//Set win dir as default storage container 
			StorageContainer = Encrypt(Environment.ExpandEnvironmentVariables("%WINDIR%"));
		}

		/// <summary>
		/// StorageContainer must already be in Encrypt's hex form, because every use passes it
		/// through Decrypt.
		/// </summary>
		public LicenseTracker(string StorageContainer)
		{
			this.StorageContainer = StorageContainer;
		}

		#region Private Members
		private XmlDocument GetLicenseInfo(string ProductID)
		{
			string StorageLocation = Path.Combine(Decrypt(StorageContainer), ProductID);
			Stream StorageFile = null;
			TextReader ReadStorage = null;

			try
			{
				StorageFile = new FileStream(StorageLocation, FileMode.Open, FileAccess.Read);

				//Decrypt the file
				ReadStorage = new StreamReader(StorageFile, Encoding.UTF8);
				string content = ReadStorage.ReadToEnd();
                ReadStorage.Close();

                content = Decrypt(content);

                //Create XmlDocument with the decrypted data
                XmlDocument LicenseData = new XmlDocument();
				ReadStorage = new StringReader(content);
				LicenseData.Load(ReadStorage);
            
				return LicenseData;
			}
			finally
			{
				if (ReadStorage != null) ReadStorage.Close();
				if (StorageFile !=  null) StorageFile.Close();
			}
		}

		/// <summary>
		/// Writes to .tmp, moves the current file to .bak, then moves .tmp into place. File.Move
		/// throws if the target exists, so both the stale .bak and the current file are moved out
		/// of the way first. Only IOException triggers the restore from .bak; other exceptions
		/// reach the caller.
		/// </summary>
		private void UpdateLicenseInfo(string ProductID, XmlDocument Info)
		{
			//Init .tmp and .bak file names
			string StorageLocation = Path.Combine(Decrypt(StorageContainer), ProductID);
			string WriteFile = StorageLocation + ".tmp";	 //Tmp of current info
			string TrashFile = StorageLocation + ".bak";	 //Store to-be-deleted file
			
			Stream WriteNew = null;
			TextWriter WriteUsage = null;

			try
			{
				//If directory doesn't exist, create it
				Directory.CreateDirectory(Decrypt(StorageContainer));
				
				StringBuilder sb = new StringBuilder();
				WriteUsage = new StringWriter(sb);

				//Save data to file
				Info.Save(WriteUsage);
				// The XML is loaded back from a TextReader, so the encoding named in the
				// declaration StringWriter writes does not drive decoding.
				string content = sb.ToString();

                string encrypted = Encrypt(content);

                //Open stream and write
                WriteNew = new FileStream(
                    WriteFile, FileMode.Create, FileAccess.ReadWrite);
				WriteUsage = new StreamWriter(WriteNew, Encoding.UTF8);
				WriteUsage.Write(encrypted);
				WriteUsage.Close();
				WriteNew.Close();
	            
				try
				{
				//Remove .bak file if exists; we want to make sure that the old 
				//file is deleted, regardless of the behavior of File.Move method.
					if (File.Exists(TrashFile)) File.Delete(TrashFile);

				//Move existing to .bak IF the file exists
					if (File.Exists(StorageLocation)) File.Move(StorageLocation, TrashFile);
	            
				//Copy from .tmp to .dat
					File.Move(WriteFile, StorageLocation); 


					//If everything is successful, delete the .bak file
					if (File.Exists(TrashFile)) File.Delete(TrashFile);
				} 
				catch (IOException)
				{
					//Move the original file back if exceptions occur
					if (File.Exists(TrashFile)) File.Move(TrashFile, StorageLocation);
				}
			} 
			finally
			{
				if (WriteUsage !=  null) WriteUsage.Close();
				if (WriteNew !=  null) WriteNew.Close(); 
			}
		}

		/// <summary>
		/// When the value holds both quote kinds it is split on double quotes. For example a"b'c
		/// becomes concat("a", '"', "b'c").
		/// </summary>
		private static string XPathLiteral(string Value)
		{
			//Quote a value so it can be used safely inside an XPath expression
			if (Value == null) return "\"\"";
			if (Value.IndexOf('"') < 0) return "\"" + Value + "\"";
			if (Value.IndexOf('\'') < 0) return "'" + Value + "'";
			return "concat(\"" + Value.Replace("\"", "\", '\"', \"") + "\")";
		}
		#endregion

		#region Using the Class
		/// <summary>
		/// ProductID is the encrypted hex form; its decrypted text becomes the file name under the
		/// storage directory. This method returns -1 on any failure, including a product that was
		/// never added.
		/// </summary>
		public int GetDaysUsed(string ProductID)
		{
			//Decrypt ID before hand to ensure
			//all calls to this class method
			//are unaffected by encryption method
			ProductID = Decrypt(ProductID);

			try
			{	
				XmlDocument LicenseData = GetLicenseInfo(ProductID);

				//Return total number of days used
				return Int32.Parse(LicenseData["LicenseInfo"].Attributes["DaysUsed"].Value);
			}
			catch (Exception)
			{
				//File corruption?
				return -1;
			}
		}

		/// <summary>
		/// FirstUse is only written by RegisterUse, so before the first registered use this returns
		/// -1. The count is whole 24-hour periods since first use, in local time.
		/// </summary>
		public int GetTotalDaysUsed(string ProductID)
		{
			//Decrypt ID before hand to ensure
			//all calls to this class method
			//are unaffected by encryption method
			ProductID = Decrypt(ProductID);

			try
			{	
				XmlDocument LicenseData = GetLicenseInfo(ProductID);

				//Get Current date
				DateTime now = DateTime.Now;

				//Get first usage date
				DateTime first = 
					DateTime.Parse(
					LicenseData["LicenseInfo"].Attributes["FirstUse"].Value, 
					DateTimeFormatInfo.InvariantInfo);

				//Return total number of days used
				return now.Subtract(first).Days;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// Replaces any existing file, resetting both counters and dropping all serial keys.
		/// Failures are swallowed, so callers cannot tell whether the file was written.
		/// </summary>
		public void AddProduct(string ProductID)
		{
			//Decrypt ID before hand to ensure
			//all calls to this class method
			//are unaffected by encryption method
			ProductID = Decrypt(ProductID);

			try
			{
				//Add new product to LicenseTracker
				//Overwrites existing file if one
				//exists
				XmlDocument LicenseData = new XmlDocument();

				//Create root node LicenseInfo
				XmlNode LicenseInfo = LicenseData.CreateElement("LicenseInfo");
				LicenseInfo.Attributes.Append(LicenseData.CreateAttribute("TotalUse"));
				LicenseInfo.Attributes.Append(LicenseData.CreateAttribute("DaysUsed"));

				//Add it to license data
				LicenseData.AppendChild(LicenseInfo);

				//Set Initial values of childnodes
				LicenseData["LicenseInfo"].Attributes["TotalUse"].Value = "0";
				LicenseData["LicenseInfo"].Attributes["DaysUsed"].Value = "0";
				
				UpdateLicenseInfo(ProductID, LicenseData);
			}
			catch (Exception)
			{
				//Fail silently, and let the product run forever
			}
		}

		/// <summary>
		/// Needs a file created by AddProduct, otherwise it returns -1. It returns the new
		/// TotalUse.
		/// </summary>
		public int RegisterUse(string ProductID)
		{
			//Decrypt ID before hand to ensure
			//all calls to this class method
			//are unaffected by encryption method
			ProductID = Decrypt(ProductID);

			try
			{
				XmlDocument LicenseData = GetLicenseInfo(ProductID);
			
				//GetTotalUse and update
				int newTotalUseCount = 
					Int32.Parse(
						LicenseData["LicenseInfo"].Attributes["TotalUse"].Value) + 1;
				LicenseData["LicenseInfo"].Attributes["TotalUse"].Value = 
					newTotalUseCount.ToString();

				//Get Current date
				DateTime now = DateTime.Now;

				//If FirstUse doesn't exist, add both it and LastUse
				if (!LicenseData["LicenseInfo"].HasAttribute("FirstUse"))
				{
					LicenseData["LicenseInfo"].Attributes.Append(
						LicenseData.CreateAttribute("FirstUse"));
					// Dates are written and parsed with the invariant culture, so the stored text
					// reads back the same under any user locale.
					LicenseData["LicenseInfo"].Attributes["FirstUse"].Value = 
						now.ToString(DateTimeFormatInfo.InvariantInfo);

					LicenseData["LicenseInfo"].Attributes.Append(
						LicenseData.CreateAttribute("LastUse"));
					LicenseData["LicenseInfo"].Attributes["LastUse"].Value = 
						now.ToString(DateTimeFormatInfo.InvariantInfo);
				
					//Init current DaysUsed value to 1
					LicenseData["LicenseInfo"].Attributes["DaysUsed"].Value = "1";
				}
				else
				{
					//Get last use and update
					DateTime last = 
						DateTime.Parse(
							LicenseData["LicenseInfo"].Attributes["LastUse"].Value,
							DateTimeFormatInfo.InvariantInfo);

					// Counts only gaps of a full 24 hours, not calendar days. A last use at 23:00
					// followed by one at 08:00 the next day is 9 hours, so DaysUsed stays the same
					// and LastUse is kept.
					if (now.Subtract(last).Days >= 1)
					{
						//Increment days used  
						int newDaysUsedCount = 
							Int32.Parse(
								LicenseData["LicenseInfo"].Attributes["DaysUsed"].Value) + 1;

						LicenseData["LicenseInfo"].Attributes["DaysUsed"].Value = 
							newDaysUsedCount.ToString();
						LicenseData["LicenseInfo"].Attributes["LastUse"].Value = 
							now.ToString(DateTimeFormatInfo.InvariantInfo);
					}
				}
				
				UpdateLicenseInfo(ProductID, LicenseData);

				return newTotalUseCount;
			}
			catch (Exception)
			{
				//Return -1 to indicate failure
				return -1;
			}
		}

		/// <summary>
		/// Returns null on failure and an empty list when the product has no keys.
		/// </summary>
		public XmlNodeList GetSerialKeys(string ProductID)
		{
			//Decrypt ID before hand to ensure
			//all calls to this class method
			//are unaffected by encryption method
			ProductID = Decrypt(ProductID);

			try
			{
				XmlDocument LicenseData = GetLicenseInfo(ProductID);

				return LicenseData.SelectNodes("LicenseInfo/SerialKey");
			}
			catch (Exception)
			{
				//Return null to indicate failure
				return null;
			}
		}

		public bool RegisterSerialKey(string ProductID, string Key, string Name)
		{
			//Decrypt ID before hand to ensure
			//all calls to this class method
			//are unaffected by encryption method
			ProductID = Decrypt(ProductID);

			try
			{
				// Lookup is an exact match on Key. A key already present returns true without
				// updating its Name or machine details.
				XmlDocument LicenseData = GetLicenseInfo(ProductID);

				//Check if key registered already
				XmlNodeList SerialKeys;
				SerialKeys = LicenseData.SelectNodes(
					String.Format("LicenseInfo/SerialKey[@Key={0}]", XPathLiteral(Key)));

				//If serial is registered, return true to indicate success
				if (SerialKeys.Count != 0) return true;
            
				//Else, create a new serial key
				XmlNode SerialKey = LicenseData.CreateElement("SerialKey");
				SerialKey.Attributes.Append(LicenseData.CreateAttribute("Key"));
				SerialKey.Attributes["Key"].Value = Key;

				SerialKey.Attributes.Append(LicenseData.CreateAttribute("Name"));
				SerialKey.Attributes["Name"].Value = Name;

				SerialKey.Attributes.Append(LicenseData.CreateAttribute("MachineName"));
				SerialKey.Attributes["MachineName"].Value = Environment.MachineName;
				
				SerialKey.Attributes.Append(LicenseData.CreateAttribute("Platform"));
                SerialKey.Attributes["Platform"].Value = Environment.OSVersion.Platform.ToString();

				SerialKey.Attributes.Append(LicenseData.CreateAttribute("MajorVersion"));
                SerialKey.Attributes["MajorVersion"].Value = Environment.OSVersion.Version.Major.ToString();

				LicenseData["LicenseInfo"].AppendChild(SerialKey);

				UpdateLicenseInfo(ProductID, LicenseData);

				//Return true to indicate success
				return true;
			}
			catch (Exception)
			{
				//Return false to indicate failure
				return false;
			}
		}

		/// <summary>
		/// Returns false both when the key is absent and when reading or writing fails.
		/// </summary>
		public bool UnregisterSerialKey(string ProductID, string Key)
		{
			//Decrypt ID before hand to ensure
			//all calls to this class method
			//are unaffected by encryption method
			ProductID = Decrypt(ProductID);

			try
			{
				XmlDocument LicenseData = GetLicenseInfo(ProductID);

				//Check if key registered already
				XmlNodeList SerialKeys;
				SerialKeys = LicenseData.SelectNodes(
					String.Format("LicenseInfo/SerialKey[@Key={0}]", XPathLiteral(Key)));

				//If serial is registered, 
				if (SerialKeys.Count != 0)
				{
					//Remove all instances of the same serial
					//Should only be 1, but continue traversing so
					//corrupt data doesn't prevent operations.
					foreach (XmlNode n in SerialKeys)
					{
						LicenseData["LicenseInfo"].RemoveChild(n);
					}

					UpdateLicenseInfo(ProductID, LicenseData);

					//Return true to indicate success
					return true;
				} 

				//Return false to indicate failure
				return false;
			}
			catch (Exception)
			{
				//Return false to indicate failure
				return false;
			}
		}
		#endregion

		#region Static Methods: Encrypt, Decrypt
		/// <summary>
		/// Output is uppercase hex, two characters per cipher byte, which is the form Decrypt
		/// expects and the form callers must pass as ProductID or StorageContainer. DES pads to
		/// 8-byte blocks, so 5 UTF-8 bytes give 16 hex characters and 8 bytes give 32.
		/// </summary>
		public static string Encrypt(string ToEncrypt)
		{
			//Null-initialized instance
			DESCryptoServiceProvider Provider = 
				new DESCryptoServiceProvider();

			//Get bytes to encrypt
			byte[] Bytes = Encoding.UTF8.GetBytes(ToEncrypt);

			//Key/IV pair to encrypt with (placeholder)
			byte[] KeyIV = {0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF};

			//Set key
			Provider.Key = KeyIV; 
			Provider.IV = KeyIV;

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, Provider.CreateEncryptor(), CryptoStreamMode.Write); 
			
			//Write data given
			cs.Write(Bytes, 0, Bytes.Length);
			cs.FlushFinalBlock();

			StringBuilder sb = new StringBuilder();

			//Convert String to Bytes and write them to sb
			foreach (byte b in ms.ToArray()) 
			{
				sb.AppendFormat("{0:X2}", b);
			}

			//Convert back to string and return
			return sb.ToString();
		}

		/// <summary>
		/// Reads the input two characters at a time as hex, so an odd trailing character is ignored
		/// and a non-hex pair throws. Input that is not valid ciphertext for this key throws when
		/// the final block is flushed.
		/// </summary>
		public static string Decrypt(string ToDecrypt)
		{
			DESCryptoServiceProvider Provider = 
				new DESCryptoServiceProvider();

			//Convert string to legal byte array
			byte[] Bytes =
				new byte[ToDecrypt.Length / 2];

			for (int i=0; i < ToDecrypt.Length / 2; i++)
			{
				int j = Convert.ToInt32(ToDecrypt.Substring(i*2, 2), 16);
				Bytes[i] = (byte)j;
			}

			//Key/IV pair to encrypt with (placeholder)
			byte[] KeyIV = {0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF};

			//Set key
			Provider.Key = KeyIV; 
			Provider.IV = KeyIV;

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, Provider.CreateDecryptor(), CryptoStreamMode.Write); 
			
			//Write data given
			cs.Write(Bytes, 0, Bytes.Length);
			cs.FlushFinalBlock();

			StringBuilder sb = new StringBuilder();

			//Convert decrypted UTF-8 bytes back to text and write them to sb
			sb.Append(Encoding.UTF8.GetString(ms.ToArray()));

			//Convert back to string and return
			return sb.ToString();
		}
		#endregion
	}
}
