/*
 * Reads and writes key=value settings grouped under [section] headers in one text file. Every call
 * rereads the file, and every write saves it whole, both under one process-wide lock. The readIni
 * overloads go through readSection, and writeIni edits the line list in place. Both rely on KeyOf
 * to recognise a setting line. SortFiles is independent of the file and only lists template names
 * in a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace touch
{
    /// <summary>
    /// Settings kept in an INI file (UTF-8). Every call reads or rewrites the file, so the
    /// instances that share one file always see each other's writes.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Static, so one lock guards every instance, even those pointing at different files.
        /// </summary>
        private static readonly object fileLock = new object();
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        public string readIni(string key)
        {
            return readIni("TOUCH", key, "");
        }

        public string readIni(string key, string def)
        {
            return readIni("TOUCH", key, def);
        }

        /// <summary>
        /// A missing file, section or key all yield def, and the whole section is parsed even to
        /// fetch one key.
        /// </summary>
        public string readIni(string section, string key, string def)
        {
            string value;
            return readSection(section).TryGetValue(key, out value) ? value : def;
        }

        public void writeIni(string key, string value)
        {
            writeIni("TOUCH", key, value);
        }

        public void writeIni(string section, string key, string value)
        {
            lock (fileLock)
            {
                List<string> lines = File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8).ToList() : new List<string>();
                // Only the first matching header is edited; a later repeat of the same section is
                // never touched here.
                int start = lines.FindIndex(l => l.Trim() == "[" + section + "]");
                if (start < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else
                {
                    // The section ends at the next line starting with '[' or at the end of the
                    // list. For example, a header at index 2 and the next header at 6 give a
                    // search from index 3 with count 6-2-1=3.
                    int end = start + 1;
                    while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                        end++;
                    int at = lines.FindIndex(start + 1, end - start - 1, l => KeyOf(l) == key);
                    if (at >= 0)
                        lines[at] = key + "=" + value;
                    else
                        lines.Insert(end, key + "=" + value);
                }
                // Written as UTF-8 without a byte order mark.
                File.WriteAllLines(path, lines, new UTF8Encoding(false));
            }
        }

        /// <summary>The keys and values of one section, in file order.</summary>
        public Dictionary<string, string> readSection(string section)
        {
            var values = new Dictionary<string, string>();
            lock (fileLock)
            {
                if (!File.Exists(path))
                    return values;
                bool inSection = false;
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    // Trimming means a line such as " a = 1 " gives key a and value 1.
                    string text = line.Trim();
                    // Any header resets the flag, so a second block with the same name is read
                    // again, with keys seen earlier winning.
                    if (text.StartsWith("["))
                        inSection = text == "[" + section + "]";
                    else if (inSection && KeyOf(text) != null && !values.ContainsKey(KeyOf(text)))
                        values[KeyOf(text)] = text.Substring(text.IndexOf('=') + 1).Trim();
                }
            }
            return values;
        }

        /// <summary>The names, without extension, of the print templates in folder, sorted.</summary>
        public string[] SortFiles(string folder)
        {
            // A missing folder gives an empty array instead of an exception.
            if (!Directory.Exists(folder))
                return new string[0];
            string[] names = Directory.GetFiles(folder, "*.grf").Select(f => Path.GetFileNameWithoutExtension(f.Replace('\\', '/'))).ToArray();
            // Ordinal order compares character codes, so "B" sorts before "a".
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        /// <summary>
        /// Returns the trimmed text before the first '=', or null for a line that starts with ';'
        /// or '#', has no '=', or begins with '='. For example, "x = 5" gives x, while "=5" and ";
        /// x=5" give null.
        /// </summary>
        private static string KeyOf(string line)
        {
            string text = line.Trim();
            int eq = text.IndexOf('=');
            return eq <= 0 || text.StartsWith(";") || text.StartsWith("#") ? null : text.Substring(0, eq).Trim();
        }
    }
}
