/*
 * Value type naming a texture region: a name, an asset path, an optional source rectangle (null
 * means the whole texture) and the loaded texture, which content serialization skips. Equality
 * compares all four fields, with the texture compared by reference.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrivaLix.Sprite
{
    public struct TextureRegion
    {
        public string Name;
        public string Path;
        public Rectangle? SourceRect;

        [ContentSerializerIgnore]
        public Texture2D Texture;

        public TextureRegion(string name, string path, Rectangle? sourceRect, Texture2D texture)
        {
            Name = name;
            Path = path;
            SourceRect = sourceRect;
            Texture = texture;
        }

        public override bool Equals(object obj)
        {
            return (obj is TextureRegion) && Equals((TextureRegion)obj);
        }

        public bool Equals(TextureRegion p)
        {
            if ((Name == p.Name) && (Path == p.Path) && (SourceRect == p.SourceRect) && (Texture == p.Texture))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Sums the field hashes, and each null field contributes a fixed constant instead, so
            // equal regions hash equally. The sum may overflow and wrap.
            int hashCode = (Name == null ? 1 : Name.GetHashCode()) + (Path == null ? 16 : Path.GetHashCode()) + (!SourceRect.HasValue ? 256 : SourceRect.GetHashCode()) + (Texture == null ? 4096 : Texture.GetHashCode());
            return hashCode;
        }

        public static bool operator ==(TextureRegion lhs, TextureRegion rhs)
        {
            return (lhs.Equals(rhs));
        }

        public static bool operator !=(TextureRegion lhs, TextureRegion rhs)
        {
            return !(lhs.Equals(rhs));
        }
    }
}
