/*
 * Stores XML-serialized objects under a Data folder in Unity's persistent data path, one file per
 * type and index. Save always writes a TripleDES-encrypted file. Load reads the encrypted file if
 * present and otherwise falls back to a plain XML file of the same type and index. Exists and
 * Erase check and delete both variants. File names are built from the type's full name plus the
 * index. Each public call recomputes the shared static path fields before using them, so the
 * fields hold only the last call's paths.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;
using Debug = UnityEngine.Debug; 

public class PersistXMLSerializer
{
	private static string _filePath = string.Empty;
    private static string _fileName = string.Empty;
    private static string _fileNameCrypt = string.Empty;
    private static string _localFolder = "Data";

    /// <summary>
    /// Определяет существование файла указанного типа в папке приложения
    /// </summary>
    /// <typeparam name="T">Тип файла</typeparam>
    /// <param name="index">Порядковый номер файла(профиля)</param>
    /// <returns>Возвращает true если файл указанного типа существует, иначе - false</returns>
    public static bool Exists<T>(int index)
    {
        // Creates the Data folder as a side effect, so even an existence check leaves the
        // directory in place.
        _filePath = GenerateFilePath();

        if (!Directory.Exists(_filePath))
        {
            Directory.CreateDirectory(_filePath);
        }

        // For a type whose full name is Profile and index 2, these are Data/Profile2.xml and
        // Data/Profile2crypt.xml.
        _fileName = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, false);
        _fileNameCrypt = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, true);

        // Either the encrypted or the plain file counts as existing.
        if (File.Exists(_fileNameCrypt))
        {
            return true;
        }
        if (File.Exists(_fileName))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Удаляет файл указанного типа в папке приложения
    /// </summary>
    /// <typeparam name="T">Тип файла</typeparam>
    /// <param name="index">Порядковый номер файла(профиля)</param>
    public static void Erase<T>(int index)
    {
        _filePath = GenerateFilePath();

        if (!Directory.Exists(_filePath))
        {
            Directory.CreateDirectory(_filePath);
        }

        _fileName = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, false);
        _fileNameCrypt = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, true);
        // Both forms are removed, so a later Load cannot fall back to a leftover plain file.
        if (File.Exists(_fileName))
        {
            File.Delete(_fileName);
        }
        if (File.Exists(_fileNameCrypt))
        {
            File.Delete(_fileNameCrypt);
        }
    }

    private static Stream GetEncryptedXmlStream(string filename)
    {
        // FileMode.Create truncates any existing file. Closing the returned CryptoStream writes
        // the final padded block and closes the file, so callers must dispose it.
        FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        TripleDES des = CreateDES();
        ICryptoTransform ct = des.CreateEncryptor();
        CryptoStream cs = new CryptoStream(fileStream, ct, CryptoStreamMode.Write);
        return cs;
    }

    private static Stream GetDecryptedXmlStream(string filename)
    {
        // Decrypts with the same CreateDES settings that Save encrypts with, which is what lets
        // the two round-trip.
        FileStream fileStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        TripleDES des = CreateDES();
        ICryptoTransform ct = des.CreateDecryptor();
        CryptoStream cs = new CryptoStream(fileStream, ct, CryptoStreamMode.Read);
        return cs;
    }

    public static TripleDES CreateDES()
    {
        // Create the workhorse.
        const string key = "PLACEHOLDER_ENCRYPTION_KEY";
        // MD5 yields 16 bytes, a valid TripleDES key length. The same input always hashes to the
        // same key, so the encryptor and decryptor match.
        MD5 md5 = new MD5CryptoServiceProvider();
        TripleDES des = new TripleDESCryptoServiceProvider();

        // Make sure the key is a valid size.
        // Compute a 'secure' Hash of our key String to generate a Bit Key.
        des.Key = md5.ComputeHash(Encoding.Unicode.GetBytes(key));

       // Use a null initialization vector.
        des.IV = new byte[des.BlockSize / 8];

        return des;
    }

    /// <summary>
    /// Сохраняет объект указанного типа в папке приложения
    /// </summary>
    /// <typeparam name="T">Тип объекта</typeparam>
    /// <param name="obj">Сохраняемые данные</param>
    /// <param name="index">Порядковый номер файла(профиля)</param>
    public static void Save<T>(T obj, int index)
    {
        _filePath = GenerateFilePath();

        if (!Directory.Exists(_filePath))
        {
            Directory.CreateDirectory(_filePath);
        }
        
        // Save writes only the encrypted name, so after the first save Load reads the encrypted
        // file.
        _fileNameCrypt = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, true);

        XmlSerializer szer;
        try
        {
            // Constructing the serializer can throw for types XmlSerializer cannot handle; the
            // exception is rethrown unchanged.
            szer = new XmlSerializer(typeof(T));
        }
        catch (Exception e)
        {
            System.Exception ee = e.InnerException;
            string s = ee != null ? ee.ToString() : e.ToString();
            throw;
        }

        // Disposing the crypto stream at the end of the using block completes the encryption
        // before the file can be read again.
        using (Stream writer = GetEncryptedXmlStream(_fileNameCrypt))
        {
            szer.Serialize(writer, obj);
            writer.Flush();
            writer.Close();
        }
    }

    /// <summary>
    /// Загружает объект указанного типа из папки приложения
    /// Если файл не существует, то возвращается null
    /// </summary>
    /// <typeparam name="T">Тип загружаемого объекта</typeparam>
    /// <param name="index">Порядковый номер файла(профиля)</param>
    /// <returns>Возвращает загруженный объект</returns>
    public static T Load<T>(int index) where T : class, new()
    {
        _filePath = GenerateFilePath();
        _fileName = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, false);
        _fileNameCrypt = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, true);

        T ret;

        // When both files exist, the encrypted one wins.
        if (File.Exists(_fileNameCrypt))
        {
            _fileName = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, true);
            ret = LoadXMLCrypt<T>(@_fileName);
		}
		else if (File.Exists(_fileName))
		{
			_fileName = _filePath + "/" + GenerateFileName(typeof(T).ToString(), index, false);
			ret = LoadXML<T>(@_fileName);
		}
		else
		{
			ret = null;
		}

        // ret is null here when neither file exists, or when deserialization produced null. In
        // that case the file at the last chosen _fileName is deleted if present.
        if(ret == null)
        {
	        if(File.Exists(_fileName))
				File.Delete(_fileName);
        }

        return ret;
    }

    private static T LoadXML<T>(string fileName) where T : class, new()
    {
        XmlSerializer deszer = new XmlSerializer(typeof(T));

        using (StreamReader reader = new StreamReader(fileName, false))
        {
            // Logs which branch was taken, plain or encrypted.
            Debug.Log("SIMPLEXML");
            T ret = (T) deszer.Deserialize(reader);
            reader.Close();
            return ret;
        }
    }

    private static T LoadXMLCrypt<T>(string fileName) where T : class, new()
    {
        XmlSerializer deszer = new XmlSerializer(typeof(T));

        using (Stream reader = GetDecryptedXmlStream(fileName))
        {
            Debug.Log("CRYPTXML");
            T ret = (T)deszer.Deserialize(reader);
            reader.Close();

            return ret;
        }
    }

    private static string GenerateFilePath()
    {
        return Application.persistentDataPath + "/" + _localFolder;
    }

    /// <summary>
    /// crypt defaults to true, matching the form Save writes.
    /// </summary>
    private static string GenerateFileName(string typeObject, int index, bool crypt = true)
    {
        if (crypt)
        { 
            return typeObject + index.ToString() + "crypt" + ".xml";
        }
        return typeObject + index.ToString() + ".xml";
    }

    private static string GenerateFileName(string typeObject)
    {
        return typeObject + ".xml";
    }
}
