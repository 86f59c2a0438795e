// Stand-in for Easy Save 3 (ES3, ES3Settings): keys and values kept in the settings' file under the
// persistent data path, the whole file encrypted with AES from the settings' password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

public class ES3Settings
{
	public ES3.EncryptionType encryptionType;
	public string encryptionPassword;
	public ES3.Location location = ES3.Location.File;
	public ES3.Directory directory = ES3.Directory.PersistentDataPath;
	public string path = "SaveFile.es3";

	public ES3Settings(ES3.EncryptionType encryptionType, string encryptionPassword)
	{
		this.encryptionType = encryptionType;
		this.encryptionPassword = encryptionPassword;
	}

	internal string FullPath
	{
		get { return Path.GetFullPath(Path.Combine(directory == ES3.Directory.PersistentDataPath ? Application.persistentDataPath : Application.dataPath, path)); }
	}
}

public static class ES3
{
	public enum EncryptionType { AES }
	public enum Location { File }
	public enum Directory { PersistentDataPath }

	static readonly byte[] Salt = Encoding.UTF8.GetBytes("ES3.Stand-in.Salt");

	public static void Save<T>(string key, T value, ES3Settings settings)
	{
		Dictionary<string, string> data = Read(settings);
		StringBuilder xml = new StringBuilder();
		using (XmlWriter w = XmlWriter.Create(xml)) new DataContractSerializer(typeof(T)).WriteObject(w, value);
		data[key] = xml.ToString();
		Write(settings, data);
	}

	public static T Load<T>(string key, ES3Settings settings)
	{
		string xml;
		if (!Read(settings).TryGetValue(key, out xml)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + settings.path + "\".");
		using (XmlReader r = XmlReader.Create(new StringReader(xml))) return (T)new DataContractSerializer(typeof(T)).ReadObject(r);
	}

	public static bool KeyExists(string key, ES3Settings settings) { return Read(settings).ContainsKey(key); }

	static Dictionary<string, string> Read(ES3Settings settings)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		if (!File.Exists(settings.FullPath)) return data;
		byte[] bytes = File.ReadAllBytes(settings.FullPath);
		if (settings.encryptionType == EncryptionType.AES) bytes = Crypt(bytes, settings.encryptionPassword, false);
		using (BinaryReader r = new BinaryReader(new MemoryStream(bytes)))
		{
			int n = r.ReadInt32();
			for (int i = 0; i < n; i++) data[r.ReadString()] = r.ReadString();
		}
		return data;
	}

	static void Write(ES3Settings settings, Dictionary<string, string> data)
	{
		MemoryStream m = new MemoryStream();
		using (BinaryWriter w = new BinaryWriter(m))
		{
			w.Write(data.Count);
			foreach (KeyValuePair<string, string> p in data) { w.Write(p.Key); w.Write(p.Value); }
		}
		byte[] bytes = m.ToArray();
		if (settings.encryptionType == EncryptionType.AES) bytes = Crypt(bytes, settings.encryptionPassword, true);
		System.IO.Directory.CreateDirectory(Path.GetDirectoryName(settings.FullPath));
		File.WriteAllBytes(settings.FullPath, bytes);
	}

	// AES-CBC with a key from the password (PBKDF2); the IV leads the file.
	static byte[] Crypt(byte[] input, string password, bool encrypt)
	{
		using (Aes aes = Aes.Create())
		using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, Salt, 1000))
		{
			aes.Key = kdf.GetBytes(16);
			if (encrypt)
			{
				aes.GenerateIV();
				using (ICryptoTransform t = aes.CreateEncryptor())
				{
					byte[] body = t.TransformFinalBlock(input, 0, input.Length);
					byte[] result = new byte[16 + body.Length];
					Buffer.BlockCopy(aes.IV, 0, result, 0, 16);
					Buffer.BlockCopy(body, 0, result, 16, body.Length);
					return result;
				}
			}
			byte[] iv = new byte[16];
			Buffer.BlockCopy(input, 0, iv, 0, 16);
			aes.IV = iv;
			using (ICryptoTransform t = aes.CreateDecryptor()) return t.TransformFinalBlock(input, 16, input.Length - 16);
		}
	}
}
