// Stand-in for UnityEngine's Resources and TextAsset: text files under Resources/ beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        // Load(path): a TextAsset of the file Resources/<path>.<any extension> beside the program, else null.
        // The same path answers the same object.
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (!s_Loaded.TryGetValue(path, out Object asset) || asset == null)
            {
                asset = LoadFile(path);
                if (asset != null) s_Loaded[path] = asset;
            }
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        static Object LoadFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, stem + ".*"))
            {
                if (file.EndsWith(".meta") || Path.GetFileNameWithoutExtension(file) != stem) continue;
                // Any matching file loads as a TextAsset of its raw bytes, whatever its extension.
                // Unity would load an image or a model as its own asset type instead.
                return new TextAsset(File.ReadAllBytes(file)) { name = stem };
            }
            return null;
        }

        internal static void Reset() => s_Loaded.Clear();
    }
}
