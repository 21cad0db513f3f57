// Stand-in for the framework's RecordStore: numbered record stores whose records are kept as
// files "<store>_<record>.rec" in a save folder. The folder is SaveFolder: by default the
// environment variable KAIRO_SAVE_DIR, or else "save" under the working directory.
using System;

namespace kairo.unity.io
{
    public class RecordStore
    {
        public static string SaveFolder = DefaultFolder();

        private static string DefaultFolder()
        {
            string dir = Environment.GetEnvironmentVariable("KAIRO_SAVE_DIR");
            if (string.IsNullOrEmpty(dir)) dir = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "save");
            return dir;
        }

        private readonly int store_;
        private bool open_;

        private RecordStore(int store)
        {
            store_ = store;
            open_ = true;
        }

        public static RecordStore OpenRecordStore(int store)
        {
            return new RecordStore(store);
        }

        // The bytes of a record of a store; throws FileNotFoundException when it was never written.
        public static byte[] ReadRecord(int store, int record)
        {
            string path = PathOf(store, record);
            if (!System.IO.File.Exists(path)) throw new System.IO.FileNotFoundException("no record " + record + " in record store " + store, path);
            return System.IO.File.ReadAllBytes(path);
        }

        public byte[] ReadRecord(int record)
        {
            CheckOpen();
            return ReadRecord(store_, record);
        }

        // Replaces the record with a copy of data (written whole, then moved into place).
        public void WriteRecord(int record, byte[] data)
        {
            CheckOpen();
            System.IO.Directory.CreateDirectory(SaveFolder);
            string path = PathOf(store_, record);
            string tmp = path + ".tmp";
            System.IO.File.WriteAllBytes(tmp, data ?? new byte[0]);
            System.IO.File.Move(tmp, path, true);
        }

        public void CloseRecordStore()
        {
            open_ = false;
        }

        private void CheckOpen()
        {
            if (!open_) throw new InvalidOperationException("record store " + store_ + " is closed");
        }

        private static string PathOf(int store, int record)
        {
            return System.IO.Path.Combine(SaveFolder, store + "_" + record + ".rec");
        }
    }
}
