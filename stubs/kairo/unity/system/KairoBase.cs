// Stand-in for the framework's connection to the game server: the server is a folder,
// ServerFolder (by default the environment variable KAIRO_SERVER_DIR, or else "server" under the
// working directory). Every save folder that points at the same server folder is one player of
// the same server. A record is a text file "<table>/<name>.txt" of "key<TAB>value" lines (values
// escaped as in a URL). Where the folder cannot be used, a connection fails as with no network
// (an IOException; Http reports the network error).
using System;
using System.Collections.Generic;

namespace kairo.unity.system
{
    public static class KairoBase
    {
        public static string ServerFolder = DefaultFolder();

        private static string DefaultFolder()
        {
            string dir = Environment.GetEnvironmentVariable("KAIRO_SERVER_DIR");
            if (string.IsNullOrEmpty(dir)) dir = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "server");
            return dir;
        }

        // Requests are answered when they are made, so none waits to be sent; this connects.
        public static void ExecuteAsyncConnects()
        {
            Connect(null);
        }

        // Connects to the server (address is the framework's default when null).
        public static void Connect(string address)
        {
            Run(() => System.IO.Directory.CreateDirectory(ServerFolder));
        }

        // Runs a step of a request; a folder that cannot be used ends it as with no network.
        internal static T Run<T>(Func<T> step)
        {
            try
            {
                return step();
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                throw new System.IO.IOException("no network", e);
            }
        }

        // The names of the records of table.
        internal static string[] List(string table)
        {
            return Run(() =>
            {
                string dir = System.IO.Path.Combine(ServerFolder, table);
                if (!System.IO.Directory.Exists(dir)) return new string[0];
                string[] files = System.IO.Directory.GetFiles(dir, "*.txt");
                for (int i = 0; i < files.Length; i++) files[i] = System.IO.Path.GetFileNameWithoutExtension(files[i]);
                Array.Sort(files, StringComparer.Ordinal);
                return files;
            });
        }

        // The values of a record; empty when it was never written.
        internal static Dictionary<string, string> Read(string table, string name)
        {
            return Run(() =>
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                string path = System.IO.Path.Combine(ServerFolder, table, name + ".txt");
                if (!System.IO.File.Exists(path)) return values;
                foreach (string line in System.IO.File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[line.Substring(0, tab)] = Uri.UnescapeDataString(line.Substring(tab + 1));
                }
                return values;
            });
        }

        // Replaces a record with values (written whole, then moved into place).
        internal static void Write(string table, string name, Dictionary<string, string> values)
        {
            Run(() =>
            {
                string dir = System.IO.Path.Combine(ServerFolder, table);
                System.IO.Directory.CreateDirectory(dir);
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> v in values) lines.Add(v.Key + "\t" + Uri.EscapeDataString(v.Value));
                string path = System.IO.Path.Combine(dir, name + ".txt");
                System.IO.File.WriteAllLines(path + ".tmp", lines);
                System.IO.File.Move(path + ".tmp", path, true);
                return true;
            });
        }
    }
}
