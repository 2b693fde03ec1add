// Stand-in for MoreMountains Tools' MMSaveLoadManager and its storage methods: saves an object to a file
// under Application.persistentDataPath/MMData/<folder>/ and loads it back (null when the file is missing or
// unreadable). Json writes JSON text, Binary a BinaryWriter string of the JSON; the encrypted variants wrap
// them in AES with a key derived (PBKDF2) from Key and a per-file salt.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace MoreMountains.Tools
{
    public enum MMSaveLoadManagerMethods { Json, JsonEncrypted, Binary, BinaryEncrypted }

    public interface IMMSaveLoadManagerMethod
    {
        void Save(object objectToSave, Stream saveFile);
        object Load(Type objectType, Stream saveFile);
    }

    public static class MMSaveLoadManager
    {
        public static IMMSaveLoadManagerMethod saveLoadMethod = new MMSaveLoadManagerMethodBinary();
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        private static string FolderPath(string folderName) => Path.Combine(Application.persistentDataPath, "MMData", folderName);

        public static void Save(object saveObject, string fileName, string foldername = "MMSaveLoadManager/")
        {
            string folder = FolderPath(foldername);
            Directory.CreateDirectory(folder);
            using FileStream file = File.Create(Path.Combine(folder, fileName));
            saveLoadMethod.Save(saveObject, file);
        }

        public static object Load(Type objectType, string fileName, string foldername = "MMSaveLoadManager/")
        {
            string path = Path.Combine(FolderPath(foldername), fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using FileStream file = File.OpenRead(path);
                return saveLoadMethod.Load(objectType, file);
            }
            catch (Exception e)
            {
                Debug.LogWarning("MMSaveLoadManager: cannot load " + path + ": " + e.Message);
                return null;
            }
        }

        public static void DeleteSave(string fileName, string folderName = "MMSaveLoadManager/")
        {
            string path = Path.Combine(FolderPath(folderName), fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void DeleteSaveFolder(string folderName)
        {
            string folder = FolderPath(folderName);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }

    public class MMSaveLoadManagerMethodJson : IMMSaveLoadManagerMethod
    {
        /// <summary>
        /// Serializes with System.Text.Json and public fields included, while the asset's JSON
        /// method uses Unity's JsonUtility.
        /// </summary>
        public void Save(object objectToSave, Stream saveFile)
        {
            JsonSerializer.Serialize(saveFile, objectToSave, objectToSave.GetType(), MMSaveLoadManager.JsonOptions);
        }

        public object Load(Type objectType, Stream saveFile)
        {
            return JsonSerializer.Deserialize(saveFile, objectType, MMSaveLoadManager.JsonOptions);
        }
    }

    /// <summary>
    /// Writes the object as one length-prefixed JSON string through BinaryWriter, while the asset's
    /// binary method uses BinaryFormatter, so files written by the two cannot be read by each
    /// other.
    /// </summary>
    public class MMSaveLoadManagerMethodBinary : IMMSaveLoadManagerMethod
    {
        public void Save(object objectToSave, Stream saveFile)
        {
            using BinaryWriter writer = new BinaryWriter(saveFile, Encoding.UTF8, true);
            writer.Write(JsonSerializer.Serialize(objectToSave, objectToSave.GetType(), MMSaveLoadManager.JsonOptions));
        }

        public object Load(Type objectType, Stream saveFile)
        {
            using BinaryReader reader = new BinaryReader(saveFile, Encoding.UTF8, true);
            return JsonSerializer.Deserialize(reader.ReadString(), objectType, MMSaveLoadManager.JsonOptions);
        }
    }

    public abstract class MMSaveLoadManagerEncrypter
    {
        public string Key = "";

        protected abstract IMMSaveLoadManagerMethod Inner { get; }

        public void Save(object objectToSave, Stream saveFile)
        {
            MemoryStream plain = new MemoryStream();
            Inner.Save(objectToSave, plain);
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            using Aes aes = Aes.Create();
            aes.Key = DeriveKey(salt);
            saveFile.Write(salt);
            saveFile.Write(aes.IV);
            saveFile.Write(aes.EncryptCbc(plain.ToArray(), aes.IV));
        }

        public object Load(Type objectType, Stream saveFile)
        {
            MemoryStream all = new MemoryStream();
            saveFile.CopyTo(all);
            byte[] data = all.ToArray();
            using Aes aes = Aes.Create();
            aes.Key = DeriveKey(data[..16]);
            byte[] plain = aes.DecryptCbc(data.AsSpan(32), data.AsSpan(16, 16));
            return Inner.Load(objectType, new MemoryStream(plain));
        }

        private byte[] DeriveKey(byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(Key, salt, 10000, HashAlgorithmName.SHA256, 32);
    }

    public class MMSaveLoadManagerMethodJsonEncrypted : MMSaveLoadManagerEncrypter, IMMSaveLoadManagerMethod
    {
        protected override IMMSaveLoadManagerMethod Inner => new MMSaveLoadManagerMethodJson();
    }

    public class MMSaveLoadManagerMethodBinaryEncrypted : MMSaveLoadManagerEncrypter, IMMSaveLoadManagerMethod
    {
        protected override IMMSaveLoadManagerMethod Inner => new MMSaveLoadManagerMethodBinary();
    }
}
