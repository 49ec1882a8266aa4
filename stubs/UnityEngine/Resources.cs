// Stands in for Unity's Resources: every folder named Resources below Application.dataPath, paths
// without extension, looked up ignoring case. `.prefab` files are descriptions (Description.cs) loaded
// as templates, `.bytes`/`.xml`/`.txt`/`.json` are TextAssets; other files, and art that is missing,
// give a blank placeholder of the asked type (Sprite, Texture2D, Shader...). Loaded assets are kept
// until UnloadAsset. Leaves out asynchronous loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Unity also imports .csv, .html, .htm, .yaml and .fnt files as TextAssets; here those
        /// extensions are not listed, so such files take the art branch in LoadFile.
        /// </summary>
        private static readonly string[] TextExtensions = { ".bytes", ".xml", ".txt", ".json" };
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private static Dictionary<string, List<string>> _files;

        internal static void Reset()
        {
            _loaded.Clear();
            _files = null;
        }

        // Resources path in lower case ("prefabs/popups/mainmenu") -> files with that path.
        private static Dictionary<string, List<string>> Files
        {
            get
            {
                if (_files == null)
                {
                    _files = new Dictionary<string, List<string>>();
                    var roots = Directory.Exists(Application.dataPath)
                        ? Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories) : new string[0];
                    foreach (string root in roots)
                    {
                        foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")))
                        {
                            string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                            string key = Path.ChangeExtension(relative, null).ToLowerInvariant();
                            if (!_files.TryGetValue(key, out List<string> list))
                            {
                                _files[key] = list = new List<string>();
                            }
                            list.Add(file);
                        }
                    }
                }
                return _files;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
            Files.TryGetValue(key, out List<string> files);
            foreach (string file in files ?? new List<string>())
            {
                Object asset = LoadFile(file, systemTypeInstance);
                if (asset != null)
                {
                    return asset;
                }
            }
            // Unity returns null for a path with no asset. Here only a path with no file at all
            // gets a placeholder; a path whose files all fail to load as the asked type still
            // gives null.
            return files == null ? Placeholder(key, systemTypeInstance) : null;
        }

        // Every asset of the type in the folder (and its subfolders), or the file, at the path.
        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
            return Files.Where(pair => pair.Key == key || key.Length == 0 || pair.Key.StartsWith(key + "/"))
                .SelectMany(pair => pair.Value).Select(file => LoadFile(file, systemTypeInstance)).Where(asset => asset != null).ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in _loaded.Where(pair => ReferenceEquals(pair.Value, assetToUnload)).Select(pair => pair.Key).ToList())
            {
                _loaded.Remove(key);
            }
        }

        private static bool IsArt(Type type)
        {
            return type != typeof(Object) && type != typeof(GameObject) && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type);
        }

        private static Object LoadFile(string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            if (extension == ".prefab")
            {
                var prefab = (GameObject)Cached(file, () => Description.LoadPrefab(file, name));
                return type.IsAssignableFrom(typeof(GameObject)) ? prefab
                    : typeof(Component).IsAssignableFrom(type) || type.IsInterface ? prefab.GetComponent(type) : null;
            }
            if (TextExtensions.Contains(extension))
            {
                return type.IsAssignableFrom(typeof(TextAsset)) ? Cached(file, () => new TextAsset(File.ReadAllBytes(file)) { name = name }) : null;
            }
            // An art file: an untyped load gives a Texture2D, as for an image in Unity.
            return Placeholder(Path.ChangeExtension(file, null), type == typeof(Object) ? typeof(Texture2D) : type);
        }

        private static Object Placeholder(string path, Type type)
        {
            if (!IsArt(type))
            {
                return null;
            }
            return Cached(path + "|" + type.FullName, () =>
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
                return asset;
            });
        }

        private static Object Cached(string key, Func<Object> load)
        {
            if (!_loaded.TryGetValue(key, out Object asset) || !asset)
            {
                _loaded[key] = asset = load();
            }
            return asset;
        }
    }
}
