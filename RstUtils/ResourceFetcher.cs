using System;
using System.Collections.Generic;
using System.IO;
using RstInterfaces.Informations;
using RstInterfaces.Utils;

namespace RstUtils
{
    /// <summary>
    /// Serves the program's texts from the Strings.txt resource shipped in this assembly: one
    /// "name=text" a line, where an enum value's name is "EnumType.Value". The icons of the
    /// program's resources are texts of the same file.
    /// </summary>
    public class ResourceFetcher : IResourceFetcher
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public ResourceFetcher()
        {
            using (var stream = typeof(ResourceFetcher).Assembly.GetManifestResourceStream("RstUtils.Strings.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var separator = line.IndexOf('=');
                    if (separator > 0 && !line.StartsWith("#"))
                    {
                        _strings[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", Environment.NewLine);
                    }
                }
            }
        }

        /// <exception cref="KeyNotFoundException">The key has no text.</exception>
        public string Fetch(ResourceKeys key) => Get(key.ToString());

        /// <exception cref="KeyNotFoundException">The value has no text.</exception>
        public string GetEnumString(Enum value) => Get(EnumName(value));

        /// <summary>
        /// Whether the value has a text; when it has none, the value's own name stands in.
        /// </summary>
        public (bool found, string text) TryGetEnumString(Enum value)
            => _strings.TryGetValue(EnumName(value), out var text) ? (true, text) : (false, value.ToString());

        public (object resource, bool found) GetAppResourceObject(string name)
            => _strings.TryGetValue(name, out var resource) ? (resource, true) : (null, false);

        private static string EnumName(Enum value) => value.GetType().Name + "." + value;

        private string Get(string name)
        {
            if (_strings.TryGetValue(name, out var text))
            {
                return text;
            }
            throw new KeyNotFoundException("No text for " + name);
        }
    }

    /// <summary>
    /// The order of the notes in the information view: the lower number comes first, a note
    /// type that is not listed last.
    /// </summary>
    public class NotesPriorities : INotesPriorities
    {
        private static readonly Dictionary<string, uint> _priorities = new Dictionary<string, uint>
        {
            { "PinningFeatureRemovedNote", 1 },
            { "VMDRemappingNoteViewModel", 2 }
        };

        public uint GetPriority<T>() => _priorities.TryGetValue(typeof(T).Name, out var priority) ? priority : uint.MaxValue;
    }
}
