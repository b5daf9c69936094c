using System;
using System.Collections.Generic;
using System.Reflection;

namespace PrivaLix.Asset
{
    public class AssetPackage
    {
        private string _name;
        private Dictionary<string, Object> _assetMap;

        public AssetPackage()
        {
            _name = "NO_NAME";
            // The 32 is only an initial capacity hint; the map grows as needed.
            _assetMap = new Dictionary<string, object>(32);
        }

        public AssetPackage(string name)
        {
            _name = name;
            _assetMap = new Dictionary<string, object>(32);
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int AssetCount
        {
            get { return _assetMap.Count; }
        }

        public Dictionary<string, object> AssetMap
        {
            get { return _assetMap; }
            set { _assetMap = value; }
        }

        /// <summary>
        /// Add and asset.
        /// </summary>
        /// <param name="assetKey"></param>
        /// <param name="assetData"></param>
        public void AddAsset(string assetKey, object assetData)
        {
            // If it's already there, remove it, even when it holds null
            if (_assetMap.ContainsKey(assetKey))
            {
                _assetMap.Remove(assetKey);
            }

            _assetMap.Add(assetKey, assetData);
        }

        /// <summary>
        /// Gets an asset.
        /// </summary>
        /// <param name="assetKey"></param>
        /// <returns>Null if the return type could not be determined.</returns>
        public object GetAsset(string assetKey)
        {
            object obj;
            // TryGetValue leaves obj null for a missing key. A null key throws
            // ArgumentNullException.
            _assetMap.TryGetValue(assetKey, out obj);

            return obj;
        }

        /// <summary>
        /// Gets a copy of an asset.
        /// </summary>
        /// <param name="assetKey"></param>
        /// <returns>Null if the return type could not be determined.</returns>
        public object GetAssetCopy(string assetKey)
        {
            object obj;
            _assetMap.TryGetValue(assetKey, out obj);

            // DeepCopy throws ArgumentNullException when the key is missing or holds null.
            obj = DeepCopy<object>(obj);

            return obj;
        }

        /// <summary>
        /// Gets the type of an asset, if possible.
        /// </summary>
        /// <param name="assetKey"></param>
        /// <returns>Null if the return type could not be determined.</returns>
        public Type GetAssetType(string assetKey)
        {
            Object assetData = GetAsset(assetKey);
            if (assetData == null)
            {
                return null;
            }
            else
            {
                return assetData.GetType();
            }
        }

        /// <summary>
        /// Gets an asset.
        /// </summary>
        /// <param name="assetKey"></param>
        /// <returns>Null if the asset or type could not be found.</returns>
        public T GetAsset<T>(string assetKey)
        {
            // If it's the same type or a subclass, cast it
            if ((GetAssetType(assetKey) == typeof(T)) ||
                ((GetAssetType(assetKey) != null) && GetAssetType(assetKey).IsSubclassOf(typeof(T))))
            {
                // Only the exact type or a class derived from T passes. IsSubclassOf ignores
                // interfaces, so asking for an interface the asset implements returns default.
                return (T)GetAsset(assetKey);
            }
            else
            {
                // This is null for reference types and zero or empty for value types.
                return default(T);
            }
        }

        /// <summary>
        /// Gets a copy of an asset.
        /// </summary>
        /// <param name="assetKey"></param>
        /// <returns>Null if the asset or type could not be found.</returns>
        public T GetAssetCopy<T>(string assetKey)
        {
            // If it's the same type or a subclass, cast it
            if ((GetAssetType(assetKey) == typeof(T)) ||
                ((GetAssetType(assetKey) != null) && GetAssetType(assetKey).IsSubclassOf(typeof(T))))
            {
                // The copy is made only after the type check, so a mismatched T never triggers a
                // reflection copy.
                return (T)GetAssetCopy(assetKey);
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Returns deep copy of an object.
        /// </summary>
        /// <param name="obj">Object to deep copy</param>
        /// <returns>Deep copy of object</returns>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="System.ArgumentException" />
        private static T DeepCopy<T>(T obj)
        {
            // Process itself accepts null; the null check here is what makes a missing asset
            // throw.
            if (obj == null) throw new ArgumentNullException("Object cannot be null");
            return (T)Process(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        /// <summary>
        /// Copies individual object.
        /// </summary>
        /// <param name="obj">Object to copy</param>
        /// <param name="copies">Copies made so far, by source object, so a shared or cyclic reference is copied once</param>
        /// <returns>Copied object</returns>
        /// <exception cref="System.ArgumentException" />
        private static object Process(object obj, Dictionary<object, object> copies)
        {
            if (obj == null) return null;

            Type type = obj.GetType();

            // Primitive types and string are not copied
            if (type.IsPrimitive || type == typeof(string))
            {
                // Strings are immutable, so returning the same instance behaves like a copy.
                return obj;
            }

            object existingCopy;
            if (copies.TryGetValue(obj, out existingCopy))
                return existingCopy;

            // If it's an array, clone it and all elements in it
            if (type.IsArray)
            {
                // A shallow clone keeps the element type and every dimension; each element is then
                // copied, the last dimension counting fastest.
                Array sourceArray = obj as Array;
                Array destArray = (Array)sourceArray.Clone();
                copies.Add(obj, destArray);
                int[] indices = new int[sourceArray.Rank];

                for (int i = 0; i < sourceArray.Length; i++)
                {
                    for (int d = indices.Length - 1, rest = i; d >= 0; rest /= sourceArray.GetLength(d), d--)
                        indices[d] = rest % sourceArray.GetLength(d);
                    destArray.SetValue(Process(sourceArray.GetValue(indices), copies), indices);
                }

                return Convert.ChangeType(destArray, obj.GetType(), null);
            }

            // If it's a class or valuetype, run through all of its fields
            if (type.IsClass || type.IsValueType)
            {
                // The object needs a parameterless constructor, otherwise Activator throws
                // MissingMethodException. Value types always have one.
                object copy = Activator.CreateInstance(obj.GetType());
                copies.Add(obj, copy);
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    var fieldValue = field.GetValue(obj);
                    // Null fields are skipped, so they keep whatever the constructor assigned.
                    if (fieldValue != null)
                        field.SetValue(copy, Process(fieldValue, copies));
                }

                return copy;
            }

            throw new ArgumentException("Unknown type");
        }
    }
}
