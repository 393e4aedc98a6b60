// Stand-in for the Unity engine (not the real thing): reader of the plain-text project settings (ProjectSettings/*.txt).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    internal static class BasicsSettings
    {
        // The entries of a settings file: trimmed lines, without blank lines and '#' comments.
        internal static List<string> ReadEntries(string file)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", file);
            if (!File.Exists(path))
                throw new FileNotFoundException("Project settings file missing (it ships next to the program): " + path, path);
            var list = new List<string>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length > 0 && line[0] != '#') list.Add(line);
            }
            return list;
        }
    }
}
