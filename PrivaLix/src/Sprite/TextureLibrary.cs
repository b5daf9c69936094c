using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Asset;

namespace PrivaLix.Sprite
{
    /// <summary>
    /// Maps region names to TextureRegion values. A region whose texture is still loading holds the
    /// default texture until OnTextureLoaded swaps the real one in.
    /// </summary>
    public class TextureLibrary
    {
        /// <summary>
        /// String prepended to frames packed at runtime, so they'll have unique IDs
        /// </summary>
        private const String GENERATED_TEXTURE_NAME_BASE = "GeneratedTexture_";
        private const String DEFAULT_TEXTURE_PATH = "Textures/DefaultTexture";

        private GraphicsDevice _graphics;
        private ContentLoader _contentLoader;

        /// <summary>
        /// Texture to use when real one not loaded
        /// </summary>
        private TextureRegion _defaultTexture;

        /// <summary>
        /// Data pointing to (or containing) each sprite's texture
        /// </summary>
        private Dictionary<String, TextureRegion> _textureRegionList;

        /// <summary>
        /// Holds textures created by packing sprites. In progress when they're dictionary entry's value is null
        /// </summary>
        private Dictionary<String, Texture2D> _generatedTextureList;

        /// <summary>
        /// List of textures that were already accessed, to not load them twice
        /// </summary>
        private Dictionary<String, Texture2D> _cachedTextureList;

        /// <summary>
        /// For use without a content manager
        /// </summary>
        /// <param name="graphics">The graphics device to be assigned to </param>
        public TextureLibrary(GraphicsDevice graphics, ContentLoader contentLoader)
        {
            _graphics = graphics;
            _contentLoader = contentLoader;
            _textureRegionList = new Dictionary<string, TextureRegion>(32);
            _generatedTextureList = new Dictionary<string, Texture2D>(8);
            _cachedTextureList = new Dictionary<string, Texture2D>(8);

            // Without a ContentManager the default region has a null texture, and LoadTexture then
            // caches null for every path.
            _defaultTexture = new TextureRegion("DefaultTexture", DEFAULT_TEXTURE_PATH, null, _contentLoader.ContentManager != null ? _contentLoader.ContentManager.Load<Texture2D>(DEFAULT_TEXTURE_PATH) : null);
        }

        public GraphicsDevice Graphics
        {
            get { return _graphics; }
        }

        public int TextureRegionCount
        {
            get { return _textureRegionList.Count; }
        }

        public int CachedTextureCount
        {
            get { return _cachedTextureList.Count; }
        }

        public void AddTextureRegion(String regionName, String texturePath)
        {
            AddTextureRegion(regionName, texturePath, null);
        }

        public void AddTextureRegion(String regionName, String texturePath, Rectangle? sourceRect)
        {
            Texture2D textureData = LoadTexture(texturePath);

            // Remove before Add, so re-adding an existing name replaces it instead of throwing on
            // a duplicate key.
            _textureRegionList.Remove(regionName);
            _textureRegionList.Add(regionName, new TextureRegion(regionName, texturePath, sourceRect, textureData));
        }

        public void AddTextureRegion(String regionName, Texture2D textureData)
        {
            _textureRegionList.Remove(regionName);
            // The region name is also used as its path, so OnTextureLoaded only touches this
            // region if an asset loads under a path equal to the name.
            _textureRegionList.Add(regionName, new TextureRegion(regionName, regionName, null, textureData));
        }

        public void RemoveTextureRegion(String regionName)
        {
            _textureRegionList.Remove(regionName);
        }

        public void AddTextureRegionList(List<TextureRegion> textureRegionList)
        {
            foreach (TextureRegion regionData in textureRegionList)
            {
                // Only name, path and source rect are used; any Texture already in the incoming
                // regions is ignored and fetched again through LoadTexture.
                AddTextureRegion(regionData.Name, regionData.Path, regionData.SourceRect);
            }
        }

        public TextureRegion GetTextureRegion(String textureName)
        {
            TextureRegion textureRegion;

            if (!_textureRegionList.TryGetValue(textureName, out textureRegion))
            {
                // Unknown names return the default region rather than null, so callers compare
                // against it, as PackTextures does.
                return _defaultTexture;
            }

            return textureRegion;
        }

        public void GetTextureRegionNames(ref List<String> textureRegionNames)
        {
            textureRegionNames.Clear();

            foreach (KeyValuePair<String, TextureRegion> textureData in _textureRegionList)
            {
                textureRegionNames.Add(textureData.Key);
            }
        }

        /// <summary>
        /// Check if a texture with the provided name exists or not
        /// </summary>
        /// <param name="textureName">The texture to check the existence of</param>
        /// <returns>True if the texture exists, false otherwise</returns>
        public bool TextureRegionExists(String textureName)
        {
            TextureRegion textureRegion;
            return _textureRegionList.TryGetValue(textureName, out textureRegion);
        }

        public void ClearTextureLoadingCache()
        {
            _cachedTextureList.Clear();
        }

        public bool PackTextures(List<String> textureRegionsToPack)
        {
            bool isPackingValid = true;
            // Suffix is the number of textures generated so far, e.g. the third successful pack is
            // named "GeneratedTexture_2". A rejected pack adds nothing, so the next call reuses
            // the name.
            String generatedTextureName = GENERATED_TEXTURE_NAME_BASE + _generatedTextureList.Count;

            //Not enough textures to pack
            if (textureRegionsToPack.Count < 2)
            {
                isPackingValid = false;
            }
            else
            {
                //Not useful to pack a texture which is already a sub-region of a larger texture
                foreach (String regionName in textureRegionsToPack)
                {
                    TextureRegion textureData = GetTextureRegion(regionName);

                    // An unknown name (returned as the default region) or a region already cut
                    // from a larger texture rejects the whole batch, and nothing is changed.
                    if ((textureData == _defaultTexture) || (textureData.SourceRect != null))
                    {
                        isPackingValid = false;
                        break;
                    }
                }
            }

            if (isPackingValid)
            {
                List<Rectangle> sourceRects = new List<Rectangle>(textureRegionsToPack.Count);
                Texture2D packedTexture = null;
                List<int> textureDataIndices = new List<int>(textureRegionsToPack.Count);
                List<Texture2D> uniqueTextures = new List<Texture2D>(textureRegionsToPack.Count);

                //Determine each unique texture to repack and the TextureData that maps to each one, for packing and re-mapping phases
                foreach (string textureRegionName in textureRegionsToPack)
                {
                    TextureRegion textureData = GetTextureRegion(textureRegionName);
                    bool isUnique = true;

                    // Regions sharing a texture map to one entry in uniqueTextures;
                    // textureDataIndices[i] holds that entry's index for textureRegionsToPack[i].
                    // E.g. regions A, B, A give indices 0, 1, 0 and two unique textures.
                    for (int i = 0; i < uniqueTextures.Count; i++)
                    {
                        if (uniqueTextures[i] == textureData.Texture)
                        {
                            textureDataIndices.Add(i);
                            isUnique = false;
                            break;
                        }
                    }

                    if (isUnique)
                    {
                        textureDataIndices.Add(uniqueTextures.Count);
                        uniqueTextures.Add(textureData.Texture);
                    }                    
                }

                if ((_contentLoader.ContentManager != null) && (_graphics != null))
                {
                    //Pack all available source textures, assuming doing so is in the project's best interest
                    packedTexture = TexturePacker.PackSprites(_graphics, uniqueTextures, sourceRects);
                }
                else
                {
                    // No texture is built here and packedTexture stays null. A fixed seed gives
                    // each unique texture a repeatable source rect with sides from 16 to 255.
                    Random rand = new Random(1024);

                    for (int i = 0; i < uniqueTextures.Count; i++)
                    {
                        sourceRects.Add(new Rectangle(0, 0, rand.Next(16, 256), rand.Next(16, 256)));
                    }
                }

                // The generated name also becomes the Path of every repacked region below.
                _generatedTextureList.Add(generatedTextureName, packedTexture);


                //Update existing TextureData with generated texture and references

                for (int i = 0; i < textureRegionsToPack.Count; i++)
                {
                    // Each packed region now points at the packed texture and its own rect. Its
                    // path is the generated name, so a later load of the original path no longer
                    // updates it.
                    _textureRegionList.Remove(textureRegionsToPack[i]);
                    _textureRegionList.Add(textureRegionsToPack[i], new TextureRegion(textureRegionsToPack[i], generatedTextureName, sourceRects[textureDataIndices[i]], packedTexture));
                }
            }

            return isPackingValid;
        }

        public bool IsLoadingTextures()
        {
            foreach (KeyValuePair<String, TextureRegion> textureData in _textureRegionList)
            {
                // A region counts as loading while it holds the default texture object without
                // being the default region itself. Without a content manager nothing loads.
                if ((textureData.Value != _defaultTexture) && (_defaultTexture.Texture != null) && (textureData.Value.Texture == _defaultTexture.Texture))
                {
                    return true;
                }
            }

            return false;
        }

        private Texture2D LoadTexture(String texturePath)
        {
            Texture2D cachedTexture = null; 

            // Each path is requested once; later calls return the cached entry, which is the
            // default texture until OnTextureLoaded replaces it.
            if (!_cachedTextureList.TryGetValue(texturePath, out cachedTexture))
            {
                if (_contentLoader.ContentManager != null)
                {
                    // OnTextureLoaded delivers the real texture; until then the default texture is
                    // cached and returned.
                    _contentLoader.Load<Texture2D>(texturePath, OnTextureLoaded);
                    cachedTexture = _defaultTexture.Texture;
                }

                // Null is cached when there is no content manager, so that path is never requested
                // again.
                _cachedTextureList.Add(texturePath, cachedTexture);
            }

            return cachedTexture;
        }

        private void OnTextureLoaded(String assetPath, Texture2D loadedTexture)
        {
            //Update cached texture if necessary
            if (_cachedTextureList.ContainsKey(assetPath))
            {
                _cachedTextureList.Remove(assetPath);
                _cachedTextureList.Add(assetPath, loadedTexture);
            }

            //Update texture regions that already exist
            List<String> regionNames = new List<string>(16);

            foreach (KeyValuePair<String, TextureRegion> textureData in _textureRegionList)
            {
                if (textureData.Value.Path == assetPath)
                {
                    regionNames.Add(textureData.Key);
                }
            }

            for (int i = 0; i < regionNames.Count; i++)
            {
                TextureRegion oldTextureData;

                if (_textureRegionList.TryGetValue(regionNames[i], out oldTextureData))
                {
                    _textureRegionList.Remove(regionNames[i]);
                    // The source rect is kept; only the texture is swapped.
                    _textureRegionList.Add(regionNames[i], new TextureRegion(regionNames[i], assetPath, oldTextureData.SourceRect, loadedTexture));
                }
            }
        }
    }
}
