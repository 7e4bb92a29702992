/*
 * Stores settings as tab-separated key and value lines in config.txt in the data folder. Each Get
 * reads and parses the whole file, and each Set reads it, changes one entry and rewrites it, so
 * nothing is cached between calls. Per-site entries use a key prefix followed by the site URL; the
 * editor id has one fixed key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ozeki;

namespace WebofficeNet
{
    /// <summary>
    /// The editor's settings: one "key\tvalue" line each in config.txt under the data folder.
    /// </summary>
    public class OzConfig
    {
        /// <summary>
        /// The trailing space separates the prefix from the URL within the key.
        /// </summary>
        private const string LoginHashKey = "loginhash ";
        private const string EncodingKey = "encoding ";
        private const string EditorIdKey = "editorid";

        private string FilePath
        {
            get { return Path.Combine(OzFileManager.DataDir, "config.txt"); }
        }

        private Dictionary<string, string> Read()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (string line in OzFileManager.ReadFile(FilePath, null).Split('\n'))
                {
                    int tab = line.IndexOf('\t');
                    // tab > 0 skips lines with no tab or starting with one, so no empty key is
                    // stored; a later duplicate key overwrites an earlier one.
                    if (tab > 0)
                        values[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r');
                }
            }
            return values;
        }

        private void Write(Dictionary<string, string> values)
        {
            OzFileManager.CreateDirIfNe(OzFileManager.DataDir);
            // Entries are joined with \n to match the split in Read; a tab inside a value
            // survives, since Read splits at the first tab, but a newline would break the entry in
            // two.
            OzFileManager.WriteFile(FilePath, string.Join("\n", values.Select(v => v.Key + "\t" + v.Value)));
        }

        private string Get(string key)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : null;
        }

        private void Set(string key, string value)
        {
            Dictionary<string, string> values = Read();
            // A null value removes the key, which is how the Del and Reset methods delete entries.
            if (value == null)
                values.Remove(key);
            else
                values[key] = value;
            Write(values);
        }

        public void SetEncoding(string url, Encoding encoding)
        {
            Set(EncodingKey + url, encoding.WebName);
        }

        public Encoding GetEncoding(string url)
        {
            string name = Get(EncodingKey + url);
            // Encoding.GetEncoding throws for a name it does not know, such as one edited into the
            // file by hand.
            return name == null ? null : Encoding.GetEncoding(name);
        }

        public void SetLoginhash(string url, string hash)
        {
            Set(LoginHashKey + url, hash);
        }

        public string ReadLoginhash(string url)
        {
            return Get(LoginHashKey + url);
        }

        public void DelLoginhash(string url)
        {
            Set(LoginHashKey + url, null);
        }

        public void DelAllLoginhash()
        {
            Dictionary<string, string> values = Read();
            // ToList copies the matching keys first, because removing from the dictionary while
            // enumerating its Keys would throw.
            foreach (string key in values.Keys.Where(k => k.StartsWith(LoginHashKey)).ToList())
                values.Remove(key);
            Write(values);
        }

        /// <summary>
        /// The editor's id, made once and then kept.
        /// </summary>
        public string ReadEditorId()
        {
            string id = Get(EditorIdKey);
            if (id == null)
            {
                // The "N" format gives the Guid as 32 hex digits without hyphens.
                id = Guid.NewGuid().ToString("N");
                Set(EditorIdKey, id);
            }
            return id;
        }

        public void ResetEditorId()
        {
            Set(EditorIdKey, null);
        }
    }
}
