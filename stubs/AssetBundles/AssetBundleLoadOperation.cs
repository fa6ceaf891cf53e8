// Stands in for the AssetBundleManager plug-in's load operations (namespace AssetBundles): each is
// an IEnumerator to run as a coroutine; the result is there once it has finished.
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        IEnumerator body;

        protected void Run(IEnumerator work) { body = work; }

        public object Current { get { return body.Current; } }

        public bool MoveNext() { return body.MoveNext(); }

        public void Reset() { }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        internal AssetBundleLoadManifestOperation()
        {
            Run(AssetBundleManager.ReadText("", AssetBundleManager.ManifestFileName, text =>
                AssetBundleManager.SetManifest(text != null ? new TextAsset(text) { name = AssetBundleManager.ManifestFileName } : null)));
        }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        UnityEngine.Object asset;

        internal AssetBundleLoadAssetOperation(string assetBundleName, string assetName)
        {
            Run(AssetBundleManager.ReadText(assetBundleName + "/", assetName, text =>
            {
                if (text == null)
                {
                    Debug.LogErrorFormat("There is no asset with name \"{0}\" in {1}", assetName, assetBundleName);
                    return;
                }
                asset = new TextAsset(text) { name = assetName };
            }));
        }

        /// <summary>
        /// Every asset here is a TextAsset of the file's text, so any other type gives null, unlike
        /// the plug-in, which loads the real asset.
        /// </summary>
        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return asset as T;
        }
    }
}
