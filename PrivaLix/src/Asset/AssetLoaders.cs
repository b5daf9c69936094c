/*
 * Describes one deferred content load: a job stores an asset path, loads it through a
 * ContentManager as type T, and later hands the result to a callback together with its path.
 */
using Microsoft.Xna.Framework.Content;
using System;

namespace PrivaLix.Asset
{
    /// <summary>
    /// Abstract content loader
    /// </summary>
    abstract class ContentLoaderJobBase
    {
        public string AssetPath;
        public object LoadedObject;
        public bool LoadFailed;

        public ContentLoaderJobBase(string assetPath)
        {
            AssetPath = assetPath;
            LoadedObject = null;
        }

        public abstract void LoadAssetFromContentManager(ContentManager contentManager);
        public abstract void OnLoadComplete(object loadedObject);
    }

    class ContentLoaderJob<T> : ContentLoaderJobBase
    {
        public Action<string, T> LoadComplete;

        public ContentLoaderJob(string assetPath, Action<string, T> loadComplete)
            : base(assetPath)
        {
            LoadComplete = loadComplete;
        }

        public override void LoadAssetFromContentManager(ContentManager contentManager)
        {
            LoadedObject = contentManager.Load<T>(AssetPath);
        }

        /// <summary>
        /// Uses the object passed in, not LoadedObject; the cast throws if it is not a T, and a
        /// null callback skips the notification.
        /// </summary>
        public override void OnLoadComplete(object loadedObject)
        {
            if (LoadComplete != null)
            {
                LoadComplete(AssetPath, (T)loadedObject);
            }
        }
    }
}
