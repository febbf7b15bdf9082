// Stand-in for Unity's Resources: assets are not files here, so the host registers each one by its path
// (as under a Resources folder, without extension) and Load hands back that very object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();

        /// <summary>Host hook: makes an asset loadable at the given path ("SceneData", "Sounds/Door" ...); it
        /// replaces an asset of the same type registered there before.</summary>
        public static void Register(string path, Object asset)
        {
            string p = Normalize(path);
            assets.RemoveAll(a => a.path == p && a.asset?.GetType() == asset.GetType());
            assets.Add((p, asset));
        }

        /// <summary>Host hook: forgets every registered asset.</summary>
        public static void Clear() => assets.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string p = Normalize(path);
            return assets.Where(a => a.path == p && a.asset != null && systemTypeInstance.IsInstanceOfType(a.asset))
                         .Select(a => a.asset).FirstOrDefault();
        }

        /// <summary>Every asset of type T in the folder and the folders below it.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string p = Normalize(path);
            return assets.Where(a => (p.Length == 0 || a.path == p || a.path.StartsWith(p + "/")) && a.asset is T && a.asset != null)
                         .Select(a => (T)a.asset).ToArray();
        }

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');
    }
}
