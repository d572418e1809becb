/*
 * Manages the game's data files in a "Data" folder under the persistent data path: reading and
 * writing text, splitting quest data into per-quest files, fingerprinting the .qlt master files
 * with MD5, and AES-encrypting text. The Path property creates and caches that folder. Saving
 * quest data sets a flag that SplitAndSaveQuestData clears once the per-quest files are written.
 * Hash info is cached per directory, and a single hash-of-hashes is cached and refreshed whenever
 * LoadMasterDataHashInfo runs. Missing files read as empty strings, and write failures are
 * reported only when they look like a full disk.
 */
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Melvator.Log;
using System.Security.Cryptography;
using Melvator.Util;
using System.Linq;
using System;

namespace Melvator.Util
{
	public struct MasterFileInfo
	{
		public string fileName { get; set; }
		/// <summary>
		/// Filled by LoadMasterDataHashInfo with the string length of the file text, so it counts
		/// characters, not bytes on disk.
		/// </summary>
		public int fileSize { get; set; }
		public string hash { get; set; }
	}

	public static class ResourceHelper
	{
		private static string tempPath = null;
		/// <summary>
		/// Outer key is the directory path and inner key the file name; filled by
		/// GetMasterDataHashInfo.
		/// </summary>
		private static Dictionary<string, Dictionary<string, MasterFileInfo>> MasterMd5HashAtPath = null;
		public static bool IsMasterDataHashInfoLoaded = false;

		public static string Path
		{
			get
			{
				if (tempPath == null)
				{
					tempPath = System.IO.Path.Combine(Application.persistentDataPath, "Data");
					if (!Directory.Exists(tempPath))
					{
						Directory.CreateDirectory(tempPath);
					}
				}
				return tempPath;
			}
		}

		public static string DataUrl
		{
			get
			{
				return string.Format("{0}/Data", Define.GameServerURL);
			}
		}

		public static void ClearData()
		{
			if (!Directory.Exists(Path))
			{
				return;
			}

			// Only top-level files are deleted; subfolders such as Quests and their files remain.
			var filePaths = Directory.GetFiles(Path);
			foreach (var filePath in filePaths)
			{
				File.Delete(filePath);
			}
		}

		public static void SaveText(string path, string content, System.Action errorCallback = null)
		{
			try
			{
				File.WriteAllText(path, content);

				// Any written path containing "QuestData" but not "Adv" marks the quest data for
				// re-splitting.
				if (path.Contains("QuestData") && !path.Contains("Adv"))
				{
					UnityUtils.GameSettings.SetFlagToRenewQuestData = true;
				}
			}
			catch (Exception e)
			{
				// Only exceptions whose message or stack trace mention "disk full" are logged and
				// passed to the callback; others end here silently, so the caller learns nothing
				// of them.
				if ((e.StackTrace != null && e.StackTrace.ToLower().Contains("disk full")) ||
					(e.Message != null && e.Message.ToLower().Contains("disk full")))
				{
					Log.Logger.Instance.LogErrorFormat("ResourceHelper_SaveText", "{0} {1}", e.StackTrace, e.Message);
					if (errorCallback != null)
					{
						errorCallback();
					}
				}
			}
		}
		
		public static void SplitAndSaveQuestData(System.Action errorCallback = null)
		{
			try
			{
				string path = System.IO.Path.Combine(Path, "QuestData.qlt");
				string text = LoadText("QuestData.qlt");
				string basePath = System.IO.Path.Combine(path.Replace("QuestData.qlt", string.Empty), "Quests");

				if (!Directory.Exists(basePath))
				{
					Directory.CreateDirectory(basePath);
				}

				string QuestId = string.Empty;
				string newPath = string.Empty;

				// Assumes the JSON is laid out one element per line: the first and last lines are
				// the outer braces and are skipped, and each line containing "}," ends one quest.
				string[] lines = text.Split(new char[] { '\n' });
				int lineNum = lines.Length;

				StringBuilder newText = new StringBuilder();

				newText.AppendLine("{");
				for (int i = 1; i < lineNum - 1; i++)
				{
					if (lines[i].Contains("},"))
					{
						// The boundary line is replaced by two closing braces so that the chunk
						// stands as its own JSON object.
						newText.AppendLine("}");
						newText.AppendLine("}");

						// Each chunk is named after the most recent "Id" line seen, giving
						// Quests/QuestData<Id>.qlt.
						newPath = path.Replace("QuestData.qlt", System.IO.Path.Combine("Quests", string.Format("QuestData{0}.qlt", QuestId)));
						File.WriteAllText(newPath, newText.ToString());

						// Setting Length to 0 empties the builder for reuse before the next chunk
						// starts.
						newText.Length = 0;
						newText.AppendLine("{");
					}
					else
					{
						newText.AppendLine(lines[i]);

						if (lines[i].Contains("\"Id\""))
						{
							// For the line   "Id": "Q12",   removing the quoted prefix and the
							// trailing quote-comma, then trimming, leaves Q12.
							QuestId = lines[i].Replace("\"Id\": \"", string.Empty).Replace("\",", string.Empty).Trim();
						}
					}
				}
				newText.AppendLine("}");

				newPath = path.Replace("QuestData.qlt", string.Format("Quests/QuestData{0}.qlt", QuestId));
				File.WriteAllText(newPath, newText.ToString());

				// Cleared only after every chunk is written; if an exception occurs, the flag
				// stays set.
				UnityUtils.GameSettings.SetFlagToRenewQuestData = false;
			}
			catch (Exception e)
			{
				if ((e.StackTrace != null && e.StackTrace.ToLower().Contains("disk full")) ||
					(e.Message != null && e.Message.ToLower().Contains("disk full")))
				{
					Log.Logger.Instance.LogErrorFormat("ResourceHelper_SaveText", "{0} {1}", e.StackTrace, e.Message);
					if (errorCallback != null)
					{
						errorCallback();
					}
				}
			}
		}
		
		/// <summary>
		/// Does all its work synchronously in its first step; the flag is false only while the
		/// hashing runs.
		/// </summary>
		public static System.Collections.IEnumerator GetMasterDataHashInfoCoroutine()
		{
			var path = Path;
			IsMasterDataHashInfoLoaded = false;
			ResourceHelper.GetMasterDataHashInfo(path);
			IsMasterDataHashInfoLoaded = true;
			yield break;
		}

		public static Dictionary<string, MasterFileInfo> GetMasterDataHashInfo(string path = null)
		{
			if (string.IsNullOrEmpty(path))
			{
				path = Path;
			}
			if (MasterMd5HashAtPath != null)
			{
				// A cached result is reused only when it holds at least one file, so an empty
				// result is recomputed on the next call.
				if (MasterMd5HashAtPath.ContainsKey(path) && MasterMd5HashAtPath[path].Count > 0)
				{
					return MasterMd5HashAtPath[path];
				}
			}
			else
			{
				MasterMd5HashAtPath = new Dictionary<string, Dictionary<string, MasterFileInfo>>();
			}

			var ret = LoadMasterDataHashInfo(path);
			MasterMd5HashAtPath[path] = ret;
			return ret;
		}
		
		/// <summary>
		/// One value for the whole process, not one per path: after it is set,
		/// GetMasterDataHashOfHash ignores its argument until LoadMasterDataHashInfo recomputes it.
		/// </summary>
		static string _masterMd5HashOfHash = null;
		public static string GetMasterDataHashOfHash(string path)
		{
			if (_masterMd5HashOfHash == null)
			{
				var md5HashInfo = GetMasterDataHashInfo(path);
				// The file hashes are joined with commas in dictionary order and hashed again,
				// giving one fingerprint for the whole set.
				_masterMd5HashOfHash = GetMd5Hash(string.Join(",", md5HashInfo.Select(pair => pair.Value.hash).ToArray()));
			}
			return _masterMd5HashOfHash;
		}
		
		public static Dictionary<string, MasterFileInfo> LoadMasterDataHashInfo(string path)
		{
			var ret = new Dictionary<string, MasterFileInfo>();

			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
				// A missing directory is created and null is returned, not an empty dictionary.
				return null;
			}
			// Only the top level is scanned, so the per-quest files in the Quests subfolder are
			// excluded.
			var qltFilePathList = System.IO.Directory.GetFiles(path, "*.qlt", System.IO.SearchOption.TopDirectoryOnly);
			foreach (var qltFilePath in qltFilePathList)
			{
				var fileName = System.IO.Path.GetFileName(qltFilePath);
				var fileText = ResourceHelper.LoadText(path, fileName);
				if (string.IsNullOrEmpty(fileText))
				{
					// Empty or missing files are left out of the result.
					continue;
				}
				var md5Hash = ResourceHelper.GetMd5Hash(fileText);
				ret[fileName] = new MasterFileInfo() { fileName = fileName, hash = md5Hash, fileSize = fileText.Length };
			}

			// Update masterMd5HashOfHash
			_masterMd5HashOfHash = ResourceHelper.GetMd5Hash(string.Join(",", ret.Select(pair => pair.Value.hash).ToArray()));

			return ret;
		}

		public static string GetGameDataVersion()
		{
			return File.Exists(ResourceHelper.GameDataVersionPath) ? File.ReadAllText(ResourceHelper.GameDataVersionPath) : string.Empty;
		}
		public static void SetGameDataVersion(string gameDataVersion)
		{
			File.WriteAllText(ResourceHelper.GameDataVersionPath, gameDataVersion);
		}
		public static string GameDataVersionPath
		{
			get
			{
				return System.IO.Path.Combine(ResourceHelper.Path, "_GameDataVersion.txt");
			}
		}
		/// <summary>
		/// Hashes the concatenated text of every top-level .qlt file in the order GetFiles returns
		/// them; "none" means the folder did not exist and was just created.
		/// </summary>
		public static string Md5
		{
			get
			{
				if (!Directory.Exists(Path))
				{
					Directory.CreateDirectory(Path);
					return "none";
				}
				var qltFilePaths = Directory.GetFiles(Path, "*.qlt", SearchOption.TopDirectoryOnly);

				var textSB = new StringBuilder();
				foreach (var qltFilePath in qltFilePaths)
				{
					textSB.Append(LoadText(System.IO.Path.GetFileName(qltFilePath)));
				}

				return GetMd5Hash(textSB.ToString());
			}
		}

		/// <summary>
		/// Yields 32 lowercase hex digits, two per byte of the 16-byte digest; a byte 0x0a becomes
		/// "0a".
		/// </summary>
		public static string GetMd5Hash(string input)
		{
			// Create a new instance of the MD5 object.
			using (System.Security.Cryptography.MD5 md5Hash = MD5.Create())
			{
				// Convert the input string to a byte array and compute the hash.
				byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

				// Create a new Stringbuilder to collect the bytes
				// and create a string.
				StringBuilder sBuilder = new StringBuilder();

				// Loop through each byte of the hashed data 
				// and format each one as a hexadecimal string.
				for (int i = 0; i < data.Length; i++)
				{
					sBuilder.Append(data[i].ToString("x2"));
				}

				// Return the hexadecimal string.
				return sBuilder.ToString();
			}
		}

		public static string LoadText(string fileName)
		{
			return ResourceHelper.LoadText(ResourceHelper.Path, fileName);
		}

		public static string LoadText(string path, string fileName)
		{
			string fileFullPath = System.IO.Path.Combine(path, fileName);
			if (!File.Exists(fileFullPath))
			{
				Melvator.Log.Logger.Instance.LogWarningFormat("ErrorLoad", "Text not exist files: {0}", fileFullPath);
				// An empty string stands for a missing file; callers such as
				// LoadTextWithDecryption and LoadMasterDataHashInfo treat it as nothing to
				// process.
				return string.Empty;
			}
			return File.ReadAllText(fileFullPath);
		}

		public static string LoadTextWithDecryption(string fileName)
		{
			var text = ResourceHelper.LoadText(fileName);
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			// If decryption fails, AESDecrypt returns the stored text unchanged.
			return ResourceHelper.AESDecrypt(text);
		}

		public static void SaveTextWithEncryption(string path, string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				// Empty content writes nothing and leaves any existing file untouched.
				return;
			}
			var text = ResourceHelper.AESEncrypt256(content);
			ResourceHelper.SaveText(path, text);
		}

		/// <summary>
		/// Both byte arrays feed Rfc2898DeriveBytes in AESEncrypt256 and AESDecrypt, so changing
		/// either makes previously saved files undecryptable.
		/// </summary>
		private static readonly byte[] PaswordBytes = Encoding.UTF8.GetBytes("AES_KEY_PLACEHOLDER");
		private static readonly byte[] SaltBytes = Encoding.UTF8.GetBytes("AES_SALT_PLACEHOLDER");

		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public static string AESEncrypt256(string inputText)
		{
			try
			{
				var aes = new RijndaelManaged();
				// The text is encoded as UTF-16 and AESDecrypt decodes with the same encoding; the
				// two must match.
				byte[] plainText = Encoding.Unicode.GetBytes(inputText);

				var key = new Rfc2898DeriveBytes(PaswordBytes, SaltBytes, 100);
				// Key and IV come from one derived byte stream, key first: with RijndaelManaged's
				// default 256-bit key and 128-bit block that is 32 bytes and then 16. Decryption
				// must request them in the same order and sizes.
				byte[] bytesKey = key.GetBytes(aes.KeySize / 8);
				byte[] bytesIV = key.GetBytes(aes.BlockSize / 8);

				var Encrypt = aes.CreateEncryptor(bytesKey, bytesIV);
				using (var mSEncrypt = new MemoryStream())
				{
					using (var cSEncrypt = new CryptoStream(mSEncrypt, Encrypt, CryptoStreamMode.Write))
					{
						cSEncrypt.Write(plainText, 0, plainText.Length);
						// Flushing the final block writes the padding before the bytes are read
						// out; without it the last block would be missing.
						cSEncrypt.FlushFinalBlock();
						byte[] bytesResult = mSEncrypt.ToArray();
						return Convert.ToBase64String(bytesResult);
					}
				}
			}
			catch (Exception)
			{
				Debug.LogError("AESEncrypt256");
				// On failure the plain input is returned, so SaveTextWithEncryption then writes it
				// unencrypted.
				return inputText;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public static string AESDecrypt(string inputText)
		{
			try
			{
				var aes = new RijndaelManaged();
				byte[] encryptedBytes = Convert.FromBase64String(inputText);

				var key = new Rfc2898DeriveBytes(PaswordBytes, SaltBytes, 100);
				byte[] bytesKey = key.GetBytes(aes.KeySize / 8);
				byte[] bytesIV = key.GetBytes(aes.BlockSize / 8);

				var Decrypt = aes.CreateDecryptor(bytesKey, bytesIV);
				using (var mSDecrypt = new MemoryStream(encryptedBytes))
				{
					using (var cSdecrypt = new CryptoStream(mSDecrypt, Decrypt, CryptoStreamMode.Read))
					{
						// Padded ciphertext is at least as long as the plaintext, so a buffer of
						// the ciphertext's length can hold the decrypted bytes.
						byte[] buff = new byte[encryptedBytes.Length];
						int byteCount = cSdecrypt.Read(buff, 0, buff.Length);
						return Encoding.Unicode.GetString(buff, 0, byteCount);
					}
				}
			}
			catch (Exception)
			{
				Debug.LogError("AESDecrypt" + inputText);
				// Returning the input lets text that was never encrypted, or isn't valid Base64,
				// pass through unchanged.
				return inputText;
			}
		}
	}
}
