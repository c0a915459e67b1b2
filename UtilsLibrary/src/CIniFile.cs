/*
 * Loads an INI file into an ordered in-memory list of sections, each an ordered list of key/value
 * pairs, then serves typed reads from that list and takes typed writes into it. OpenConfigFile
 * resets all state before loading. The GetPrfl methods read through GetValue and fall back to the
 * caller's default. The WritePrfl methods all go through WritePrflString, which marks the object
 * changed. Nothing reaches the disk until Dispose calls Flush, which rewrites the whole file from
 * the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UtilsLibrary
{
    // <summary>An INI file (sections of key=value lines), opened for reading ('r'), writing from
    // empty ('w') or updating ('a'). Section and key names match regardless of case, as with the
    // Windows profile functions. Changes reach the disk when the object is disposed.</summary>
    public class CIniFile : IDisposable
    {
        private string sFileName;
        private sbyte cMode;
        /// <summary>
        /// Set by WritePrflString and cleared by OpenConfigFile and Flush; Flush writes only while
        /// it is true.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] private bool bChanged;
        private List<KeyValuePair<string, List<KeyValuePair<string, string>>>> Sections =
            new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        public CIniFile()
        {
        }

        // <summary>Open an INI file. 'r': the file must exist. 'w': the file is created empty
        // (an existing one is truncated). 'a': the existing sections are kept, a missing file is created.
        // Return true on success.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OpenConfigFile(string fileName, sbyte mode)
        {
            sFileName = fileName;
            cMode = mode;
            // Cleared so that reopening the same object on another file does not mix the two
            // files' sections.
            Sections.Clear();
            bChanged = false;
            try
            {
                if (mode == (sbyte)'w')
                {
                    // 'w' truncates the file at once and loads nothing, even if the file had
                    // content.
                    File.WriteAllText(fileName, "");
                    return true;
                }
                if (!File.Exists(fileName))
                {
                    // Only 'a' creates a missing file; 'r' or any other mode fails here.
                    if (mode != (sbyte)'a')
                        return false;
                    File.WriteAllText(fileName, "");
                    return true;
                }
                // Stays null until the first section header, so key lines before any header are
                // skipped.
                List<KeyValuePair<string, string>> current = null;
                foreach (string rawLine in File.ReadAllLines(fileName))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0 || line[0] == ';')
                        continue;
                    if (line[0] == '[' && line.IndexOf(']') > 0)
                    {
                        // The name is trimmed, and any text after ']' is ignored: "[ Probe ] ;x"
                        // gives "Probe". A repeated header merges into the first section of that
                        // name.
                        current = GetSection(line.Substring(1, line.IndexOf(']') - 1).Trim(), true);
                        continue;
                    }
                    // The line is split at the first '=', so "a=b=c" gives key "a" and value
                    // "b=c". A line with no '=' or an empty key ("=x") is skipped.
                    int eq = line.IndexOf('=');
                    if (current == null || eq <= 0)
                        continue;
                    string value = line.Substring(eq + 1).Trim();
                    // One pair of surrounding quotes is stripped: "\"x\"" gives x. A single quote
                    // character is kept as it is.
                    if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                        value = value.Substring(1, value.Length - 2);
                    // A repeated key replaces the earlier value but keeps the earlier position.
                    SetValue(current, line.Substring(0, eq).Trim(), value);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// With create false this is a pure lookup returning null; with create true a missing
        /// section is appended at the end.
        /// </summary>
        private List<KeyValuePair<string, string>> GetSection(string section, bool create)
        {
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in Sections)
            {
                if (string.Compare(s.Key, section, StringComparison.OrdinalIgnoreCase) == 0)
                    return s.Value;
            }
            if (!create)
                return null;
            List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();
            Sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(section, keys));
            return keys;
        }

        private static void SetValue(List<KeyValuePair<string, string>> keys, string key, string value)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                if (string.Compare(keys[i].Key, key, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // On a replace the stored key keeps its first spelling.
                    keys[i] = new KeyValuePair<string, string>(keys[i].Key, value);
                    return;
                }
            }
            keys.Add(new KeyValuePair<string, string>(key, value));
        }

        private string GetValue(string section, string key)
        {
            List<KeyValuePair<string, string>> keys = GetSection(section, false);
            if (keys == null)
                return null;
            foreach (KeyValuePair<string, string> k in keys)
            {
                if (string.Compare(k.Key, key, StringComparison.OrdinalIgnoreCase) == 0)
                    return k.Value;
            }
            return null;
        }

        // <summary>The section names in file order.</summary>
        public ArrayList GetSectionNames()
        {
            ArrayList names = new ArrayList();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in Sections)
                names.Add(s.Key);
            return names;
        }

        // <summary>The key names of a section in file order (empty if there is no such section).</summary>
        public ArrayList GetKeyNames(string section)
        {
            ArrayList names = new ArrayList();
            List<KeyValuePair<string, string>> keys = GetSection(section, false);
            if (keys != null)
            {
                foreach (KeyValuePair<string, string> k in keys)
                    names.Add(k.Key);
            }
            return names;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SectionExists(string section)
        {
            return GetSection(section, false) != null;
        }

        public string GetPrflString(string section, string key, string defaultValue)
        {
            string value = GetValue(section, key);
            return value ?? defaultValue;
        }

        public int GetPrflInt(string section, string key, int defaultValue)
        {
            int result;
            string value = GetValue(section, key);
            // Invariant culture, so the result does not depend on the system locale; text that is
            // not an integer gives the default.
            if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        public double GetPrflFloat(string section, string key, double defaultValue)
        {
            double result;
            string value = GetValue(section, key);
            // "1.5" parses under any system locale, while "1,5" fails and gives the default.
            if (value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetPrflBool(string section, string key, [MarshalAs(UnmanagedType.U1)] bool defaultValue)
        {
            int number;
            bool result;
            string value = GetValue(section, key);
            if (value == null)
                return defaultValue;
            // Numbers are tried first, so "2" gives true and "0" gives false. Then "true" or
            // "False" are tried, and anything else such as "yes" gives the default.
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return number != 0;
            if (bool.TryParse(value, out result))
                return result;
            return defaultValue;
        }

        public void WritePrflString(string section, string key, string value)
        {
            // Creates the section if it is missing. A null value is stored as an empty string.
            SetValue(GetSection(section, true), key, value ?? "");
            bChanged = true;
        }

        public void WritePrflInt(string section, string key, int value)
        {
            WritePrflString(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WritePrflFloat(string section, string key, double value)
        {
            // The value is narrowed to float before formatting, so only float precision survives:
            // 0.123456789 is written as 0.1234568.
            WritePrflString(section, key, ((float)value).ToString("R", CultureInfo.InvariantCulture));
        }

        public void WritePrflBool(string section, string key, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            // Written as 1 or 0, which GetPrflBool reads back through its integer branch.
            WritePrflString(section, key, value ? "1" : "0");
        }

        private void Flush()
        {
            // Nothing is written in 'r' mode, without changes, or before a successful
            // OpenConfigFile has set the name.
            if (!bChanged || cMode == (sbyte)'r' || sFileName == null)
                return;
            // Overwrites the whole file. Comment lines, blank lines and stripped quotes from the
            // original are not written back. Each section is followed by an empty line, with \r\n
            // line ends.
            using (StreamWriter writer = new StreamWriter(sFileName, false))
            {
                foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in Sections)
                {
                    writer.Write("[" + s.Key + "]\r\n");
                    foreach (KeyValuePair<string, string> k in s.Value)
                        writer.Write(k.Key + "=" + k.Value + "\r\n");
                    writer.Write("\r\n");
                }
            }
            bChanged = false;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Flush runs only on the disposing path, so values written without disposing the
                // object are never saved.
                Flush();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
