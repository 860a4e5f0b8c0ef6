namespace LansaNo.Core
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using LitJson;
    using UnityEngine;

    /// <summary>
    /// Base of the save data classes; LitJson writes their public fields and properties.
    /// </summary>
    [Serializable]
    public class SaveDataBase
    {
    }

    /// <summary>
    /// Loads the save data in Awake and keeps it across scenes. Save() writes it as LitJson JSON,
    /// AES-encrypted with the subclass's key and IV, to a file under persistentDataPath.
    /// </summary>
    public abstract class SaveSystem : Singleton<SaveSystem>
    {
        const string FileName = "save.dat";

        protected abstract SaveDataBase _AppData { get; }
        protected abstract string AesIV { get; }
        protected abstract string AesKey { get; }

        protected abstract void LoadJson(string json);
        protected abstract void CompletedLoad();
        protected abstract void CompletedSave();

        string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        protected virtual void Awake()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            Load();
        }

        /// <summary>
        /// Reads the save file when there is one; CompletedLoad runs either way, so a first run is
        /// completed too. An unreadable file (another key, cut short) leaves the fresh data, as on
        /// a first run.
        /// </summary>
        public void Load()
        {
            if (File.Exists(FilePath))
            {
                try
                {
                    LoadJson(Decrypt(File.ReadAllBytes(FilePath)));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Unreadable save file, starting afresh: " + e.Message);
                }
            }
            CompletedLoad();
        }

        public void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(FilePath, Encrypt(JsonMapper.ToJson(_AppData)));
            CompletedSave();
        }

        public void DeleteData()
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            return aes;
        }

        byte[] Encrypt(string json)
        {
            using (var aes = CreateAes())
            {
                return aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV);
            }
        }

        string Decrypt(byte[] data)
        {
            using (var aes = CreateAes())
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(data, aes.IV));
            }
        }
    }
}
