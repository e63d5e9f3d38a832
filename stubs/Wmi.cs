// Stand-in for Windows Management Instrumentation (System.Management), which these machines lack.
// The csproj compiles it in place of System.Management where the OS is not Windows. It answers
// queries from the text file named by WMI_DATA: one instance a line,
// "namespace\Class | Property=value | Property=value", lines starting with # skipped.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management {
    class ManagementObject {
        public Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // A property that the instance does not have throws, as WMI's "Not found" does.
        public object this[string name] { get { return Properties[name]; } }
    }

    class ManagementObjectSearcher : IDisposable {
        string scope, query;

        public ManagementObjectSearcher(string query) : this("root\\cimv2", query) { }
        public ManagementObjectSearcher(string scope, string query) { this.scope = scope; this.query = query; }

        public List<ManagementObject> Get() {
            Match q = Regex.Match(query, @"FROM\s+(\w+)(?:\s+WHERE\s+(.*))?", RegexOptions.IgnoreCase);
            string[] conditions = q.Groups[2].Success ? Regex.Split(q.Groups[2].Value, @"\s+OR\s+", RegexOptions.IgnoreCase) : new string[0];
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("WMI_DATA"))) {
                string[] parts = line.Split('|');
                if (line.StartsWith("#") || !string.Equals(parts[0].Trim(), scope + "\\" + q.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) continue;
                ManagementObject obj = new ManagementObject();
                foreach (string part in parts.Skip(1)) {
                    int eq = part.IndexOf('=');
                    obj.Properties[part.Substring(0, eq).Trim()] = Parse(part.Substring(eq + 1).Trim());
                }
                if (conditions.Length == 0 || conditions.Any(c => Matches(obj, c))) found.Add(obj);
            }
            return found;
        }

        // One condition of a WHERE: Property='text' or Property LIKE 'pattern', % matching any run.
        static bool Matches(ManagementObject obj, string condition) {
            Match c = Regex.Match(condition.Trim(), @"^(\w+)\s*(=|LIKE)\s*'(.*)'$", RegexOptions.IgnoreCase);
            object value;
            if (!obj.Properties.TryGetValue(c.Groups[1].Value, out value) || value == null) return false;
            string pattern = Regex.Escape(c.Groups[3].Value);
            if (c.Groups[2].Value != "=") pattern = pattern.Replace("%", ".*");
            return Regex.IsMatch(value.ToString(), "^" + pattern + "$", RegexOptions.IgnoreCase);
        }

        // Values come back typed as WMI hands them: UInt32 or UInt64 numbers, bool, null or string.
        static object Parse(string v) {
            uint u; ulong l; bool b;
            if (v == "") return null;
            if (uint.TryParse(v, out u)) return u;
            if (ulong.TryParse(v, out l)) return l;
            if (bool.TryParse(v, out b)) return b;
            return v;
        }

        public void Dispose() { }
    }
}
