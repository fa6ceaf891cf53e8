// Stands in for UnityEngine.Resources, TextAsset, Sprite, ScriptableObject and WWW.
// Resources.Load reads a TextAsset from the resources folder (FARM_RESOURCES, default
// <repo>/src/Assets/Resources); a GameObject or Sprite is a blank placeholder. WWW reads file://
// URLs at once and fetches http(s):// URLs in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }

    public class Sprite : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();

        public static T Load<T>(string path) where T : Object
        {
            var type = typeof(T);
            if (cache.TryGetValue((type, path), out var hit) && hit) return (T)hit;
            var name = Path.GetFileName(path);
            Object asset = null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var full = Path.Combine(Settings.Folder("FARM_RESOURCES", "src", "Assets", "Resources"), path);
                var dir = Path.GetDirectoryName(full);
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
                if (file != null) asset = new TextAsset(File.ReadAllText(file)) { name = name };
            }
            // Any path gives a blank GameObject or Sprite in this stub, unlike Unity, which
            // returns null when no such asset exists under a Resources folder.
            if (asset == null && type == typeof(GameObject)) asset = GameObject.CreateAsset(name);
            else if (asset == null && type == typeof(Sprite)) asset = new Sprite { name = name };
            if (asset != null) cache[(type, path)] = asset;
            return (T)asset;
        }

        internal static void Unload() => cache.Clear();
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task<(byte[], string)> fetch;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { failure = "Invalid URL: " + url; return; }
            if (uri.IsFile)
            {
                try { data = File.ReadAllBytes(uri.LocalPath); }
                catch (Exception e) { failure = "Couldn't open file " + uri.LocalPath + ": " + e.Message; }
            }
            else if (uri.Scheme == "http" || uri.Scheme == "https") fetch = Get(uri);
            else failure = "Unsupported protocol: " + uri.Scheme;
        }

        static async Task<(byte[], string)> Get(Uri uri)
        {
            try
            {
                using var response = await http.GetAsync(uri).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e) { return (null, e.Message); }
        }

        public override bool keepWaiting => fetch != null && !fetch.IsCompleted;
        public string error { get { Finish(); return failure; } }
        public string text { get { Finish(); return data == null ? "" : Decode(data); } }

        void Finish()
        {
            if (fetch == null || !fetch.IsCompleted || data != null || failure != null) return;
            (data, failure) = fetch.Result;
        }

        static string Decode(byte[] b) =>
            b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
    }
}
