using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Commands
{
    /// <summary>
    /// The arguments of a command's batch execution: string values by key, and the Git nodes the
    /// command works on (a selection cannot be written as text, so it travels beside the map).
    /// </summary>
    public class ArgumentsDictionary : Dictionary<string, string>
    {
        public ArgumentsDictionary()
        {
        }

        public ArgumentsDictionary(IDictionary<string, string> arguments)
            : base(arguments)
        {
        }

        /// <summary>Empty unless a selection was handed over.</summary>
        public IEnumerable<IGitNode> GitNodes { get; set; } = Enumerable.Empty<IGitNode>();

        /// <summary>The value of the key converted to T; false when the key is missing.</summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            if (!base.TryGetValue(key, out string text))
            {
                return false;
            }
            value = (T)Convert.ChangeType(text, typeof(T));
            return true;
        }
    }
}
