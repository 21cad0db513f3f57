// Stand-in for the framework's JarInflater: reads the files of a packed resource archive.
// new JarInflater(bytes) opens the bytes as a zip (jar) archive. new JarInflater(name) opens the
// game's resource folder res/<name>/ next to the program (or, if there is no such folder, the
// archive res/<name>.jar; with neither it is empty). A file that is not there gives null; Exist
// tells beforehand.
using System;
using System.IO.Compression;

namespace kairo.unity.util
{
    public class JarInflater
    {
        private ZipArchive zip_;
        private readonly string folder_;

        public JarInflater(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            zip_ = new ZipArchive(new System.IO.MemoryStream(data, false), ZipArchiveMode.Read);
        }

        public JarInflater(string name)
        {
            string res = System.IO.Path.Combine(AppContext.BaseDirectory, "res");
            string dir = System.IO.Path.Combine(res, name);
            string jar = System.IO.Path.Combine(res, name + ".jar");
            if (System.IO.File.Exists(jar) && !System.IO.Directory.Exists(dir)) zip_ = ZipFile.OpenRead(jar);
            else folder_ = dir;
        }

        public bool Exist(string file)
        {
            if (folder_ != null) return System.IO.File.Exists(System.IO.Path.Combine(folder_, file));
            return zip_ != null && zip_.GetEntry(file) != null;
        }

        public byte[] GetData(string file)
        {
            if (folder_ != null)
            {
                string path = System.IO.Path.Combine(folder_, file);
                return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
            }
            ZipArchiveEntry e = zip_ == null ? null : zip_.GetEntry(file);
            if (e == null) return null;
            using (System.IO.Stream s = e.Open())
            using (System.IO.MemoryStream m = new System.IO.MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        public void Close()
        {
            if (zip_ != null) zip_.Dispose();
            zip_ = null;
        }
    }
}
