using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gravity.Farm
{
    /// <summary>
    /// Writes and reads save documents as JSON encrypted through the EncryptionService.
    /// </summary>
    public static class SaveHelper
    {
        public static void Save(object obj, string path, EncryptionService encryptionService, StringEnumConverter enumConverter)
        {
            var json = JsonConvert.SerializeObject(obj, enumConverter);
            File.WriteAllBytes(path, encryptionService.EncodeString(json));
        }

        /// <summary>
        /// An unreadable file (cut short, other key) gives default(T), so callers fall back to the
        /// backup or a new save.
        /// </summary>
        public static T Load<T>(string path, EncryptionService encryptionService)
        {
            try
            {
                var json = encryptionService.DecodeString(File.ReadAllBytes(path));
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning(string.Format("Can not read {0}: {1}", path, ex.Message));
                return default(T);
            }
        }
    }
}
