using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using PrivaLix.Sprite;

namespace PrivaLix.Animation
{
    /// <summary>
    /// A keyframe sequence of texture regions whose keyframes are named in string data and resolved
    /// against a texture library. The library is kept so later keyframe data resolves against the
    /// same one.
    /// </summary>
    public class TextureSequence : KeyframeSequence<TextureRegion>
    {
        // source texture library
        private TextureLibrary _textureLibrary;

        /// <summary>
        /// Sets up a texture sequence with a set of texture names that are able to be searched in a given library. This process
        /// looks up all the texture regions in the given library and then creates a keyframe collection with association keyframe
        /// times for models to search against
        /// </summary>
        /// <param name="textureLibrary">Library to use in searching for textures</param>
        /// <param name="keyframeData">Names of textures patched into keyframes</param>
        public TextureSequence(TextureLibrary textureLibrary, KeyframeDataString keyframeData)
            : base(LookupTextures(textureLibrary, keyframeData))
        {
            // LookupTextures is static so it can run in the base constructor call, before this
            // field is set.
            _textureLibrary = textureLibrary;
        }

        /// <summary>
        /// Gets whether or not this texture sequence is valid
        /// </summary>
        public bool IsValid
        {
            // Only the library is checked. A sequence built without one still holds keyframes,
            // with regions made from the names alone.
            get { return (_textureLibrary != null) ; }
        }

        /// <summary>
        /// Sets up new keyframes supplied by a keyframe string data object against this sequence's texture library
        /// </summary>
        /// <param name="keyframeData">Object containing keyframe data</param>
        public void SetKeyframeData(KeyframeDataString keyframeData)
        {
            // With a null library, names become regions made from the names alone, as during
            // construction.
            SetKeyframeData(LookupTextures(_textureLibrary, keyframeData));
        }

        /// <summary>
        /// Create keyframes from a supplied KeyframeString object, using the texture library looking up assets by name
        /// </summary>
        /// <param name="textureLibrary">Source texture library to search in</param>
        /// <param name="keyframeData">Source keyframe data to extract the texture name from</param>
        public static KeyframeDataTextureRegion LookupTextures(TextureLibrary textureLibrary, KeyframeDataString keyframeData)
        {
            if (keyframeData != null)
            {
                List<Keyframe<TextureRegion>> keyframes = new List<Keyframe<TextureRegion>>(keyframeData.Count);

                // One keyframe per input entry, in the same order and with the same times.
                for (int i = 0; i < keyframeData.Count; i++)
                {
                    keyframes.Add(new Keyframe<TextureRegion>(
                        keyframeData.GetKeyframe(i).Seconds,
                        textureLibrary != null
                            ? textureLibrary.GetTextureRegion(keyframeData.GetKeyframe(i).Value)
                            : new TextureRegion(keyframeData.GetKeyframe(i).Value, keyframeData.GetKeyframe(i).Value, null, null)));
                }

                KeyframeDataTextureRegion data = new KeyframeDataTextureRegion(keyframes);
                // The loop type carries over from the string data.
                data.LoopType = keyframeData.LoopType;

                return data;
            }

            // Null keyframe data yields null, which is passed on to the base class.
            return null;
        }
        
    }
}
