// Stand-in for the Unity engine (not the real thing): LayerMask, with layer names from ProjectSettings/TagManager.txt.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        static string[] s_Names;

        // Lines "<index> <name>"; the name may hold spaces ("Ignore Raycast").
        static string[] Names
        {
            get
            {
                if (s_Names != null) return s_Names;
                // Layer names are read once from TagManager.txt and cached; a bad line throws
                // FormatException, whereas Unity takes layer names from its own project settings.
                var names = new string[32];
                foreach (string line in BasicsSettings.ReadEntries("TagManager.txt"))
                {
                    int cut = line.IndexOfAny(new[] { ' ', '\t' });
                    if (cut < 0 || !int.TryParse(line.Substring(0, cut), out int index) || index < 0 || index > 31)
                        throw new FormatException("TagManager.txt: bad layer line: " + line);
                    names[index] = line.Substring(cut).Trim();
                }
                return s_Names = names;
            }
        }

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";
    }
}
