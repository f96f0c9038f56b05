/*
 * Keeps pivot objects on disk, keyed by query, user name and connection string. A static Hashtable
 * maps each key to a generated file name, and the object itself is written with BinaryFormatter to
 * UPGPath\<name>.upg. AddPivot registers a key and writes the file, and GetPivot finds the key's
 * file name and deserializes it. RemovePivot and ClearAll delete both files and entries. Keys are
 * matched by scanning every entry with StorageKey.CompareTo rather than by hash lookup, and
 * UPGPath is shared by all callers and needs to be set before files are written or read.
 */
namespace Lanvafen.Olap.Core.Managers
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;

    public class StorageKey : IComparable<StorageKey>
    {
        public string Query { get; set; }
        public string UserName { get; set; }
        public string Connection { get; set; }
        /// <summary>
        /// Compares the three fields ordinally and returns 0 only when all of them match; any
        /// difference gives 1, so the result works as an equality test, not an ordering. Two null
        /// values in the same field count as equal.
        /// </summary>
        public int CompareTo(StorageKey obj)
        {
            int result1 = String.CompareOrdinal(this.Query, obj.Query);
            int result2 = String.CompareOrdinal(this.UserName, obj.UserName);
            int result3 = String.CompareOrdinal(this.Connection, obj.Connection);
            if (result1 == 0 && result2 == 0 && result3 == 0)
            {
                return 0;
            }
            return 1;
        }
    }

    public static class QueryStorageManager
    {
        /// <summary>
        /// Maps each StorageKey to the file name, without folder or extension, that holds its
        /// pivot; shared by every caller in the process.
        /// </summary>
        private static Hashtable hshStorage = new Hashtable();

        public static string UPGPath;

        public static bool IsExist(string query, string username, string connectionstring)
        {
            StorageKey key = new StorageKey();
            key.Connection = connectionstring;
            key.UserName = username;
            key.Query = query;
            // Returns true as soon as any stored key matches the request on all three fields.
            return hshStorage.Keys.Cast<StorageKey>().Any(itemKey => itemKey.CompareTo(key) == 0);
        }
        
        /// <summary>
        /// Runs a fixed round trip: it deletes every stored pivot and file, stores the same object
        /// under query1, query2 and query3, reads query2 back, removes it and returns what was
        /// read, leaving query1 and query3 stored.
        /// </summary>
        public static object TestStorage(string query, string username, string connectionstring, object universalPivot)
        {
            ClearAll();
            AddPivot("query1", username, connectionstring, universalPivot);
            AddPivot("query2", username, connectionstring, universalPivot);
            AddPivot("query3", username, connectionstring, universalPivot);
            object pivot = GetPivot("query2", username, connectionstring);
            RemovePivot("query2", username, connectionstring);
            return pivot;
        }

        public static void AddPivot(string query, string username, string connectionstring, object universalPivot)
        {
            // An existing key is left as it is, so a second add with the same three values does
            // not replace the stored pivot.
            if (!IsExist(query, username, connectionstring))
            {
                string fileName = GenerateNewFileNameUPG();
                StorageKey key = new StorageKey();
                key.Connection = connectionstring;
                key.UserName = username;
                key.Query = query;
                // The entry is added before the file is written; if writing is skipped or fails,
                // the key stays registered and GetPivot later returns null for it.
                hshStorage.Add(key, fileName);
                CreateFileUPG(fileName, universalPivot);
            }
        }

        public static object GetPivot(string query, string username, string connectionstring)
        {
            string fileName = String.Empty;
            StorageKey storkey = new StorageKey();
            storkey.Connection = connectionstring;
            storkey.UserName = username;
            storkey.Query = query;
            foreach (StorageKey key in hshStorage.Keys)
            {
                if (key.CompareTo(storkey) == 0)
                {
                    fileName = hshStorage[key].ToString();
                    break;
                }
            }
            // With no matching key, fileName stays empty and the load looks for a file named just
            // .upg in UPGPath.
            return LoadFileUPG(fileName);
        }

        public static void RemovePivot(string query, string username, string connection)
        {
            string fileName = String.Empty;
            StorageKey storkey = null;
            StorageKey key = new StorageKey();
            key.Connection = connection;
            key.UserName = username;
            key.Query = query;
            if (IsExist(query, username, connection))
            {
                foreach (StorageKey itemKey in hshStorage.Keys)
                {
                    if (itemKey.CompareTo(key) == 0)
                    {
                        storkey = itemKey;
                        fileName = hshStorage[itemKey].ToString();
                        break;
                    }
                }
                // The file delete can be skipped by the write check in RemoveFileUPG, but the
                // entry is still removed below.
                RemoveFileUPG(fileName);
                if (storkey != null)
                {
                    hshStorage.Remove(storkey);
                }
            }
        }

        public static void ClearAll()
        {
            foreach (object key in hshStorage.Keys)
            {
                RemoveFileUPG(hshStorage[key].ToString());
            }
            // Entries are cleared only after the loop because a Hashtable cannot be changed while
            // its keys are being enumerated.
            hshStorage.Clear();
        }

        private static string GenerateNewFileNameUPG()
        {
            // The name is the current time in the current culture's format plus the millisecond.
            // Dots, slashes, colons and spaces are then replaced so it is a valid file name, so
            // 13:45:07 becomes 13_45_07.
            string result = String.Concat(DateTime.Now, DateTime.Now.Millisecond.ToString(System.Globalization.CultureInfo.InvariantCulture));
            result = result.Replace('.', '_');
            result = result.Replace('/', '_');
            result = result.Replace(':', '_');
            result = result.Replace(' ', '_');
            return result;
        }

        private static void RemoveFileUPG(string fileName)
        {
            // Paths use a backslash separator and the .upg extension, matching CreateFileUPG and
            // LoadFileUPG.
            string fullName = UPGPath + "\\" + fileName + ".upg";
            // Nothing is deleted unless DirectoryManager.CanWrite accepts UPGPath for the current
            // Windows identity, and no error is reported either way.
            if (Lanvafen.Olap.Common.Utilities.Common.DirectoryManager.CanWrite(UPGPath, System.Security.Principal.WindowsIdentity.GetCurrent()))
            {
                if (System.IO.File.Exists(fullName))
                {
                    System.IO.File.Delete(fullName);
                }
            }
        }

        private static void CreateFileUPG(string fileName, object universalPivot)
        {
            string fullName = UPGPath + "\\" + fileName + ".upg";
            if (Lanvafen.Olap.Common.Utilities.Common.DirectoryManager.CanWrite(UPGPath, System.Security.Principal.WindowsIdentity.GetCurrent()))
            {
                // An old file is removed first because File.OpenWrite does not truncate, so a
                // shorter new payload would otherwise leave stale trailing bytes.
                if (System.IO.File.Exists(fullName))
                {
                    System.IO.File.Delete(fullName);
                }
                // Any exception while opening or serializing is swallowed, leaving the key
                // registered with no usable file.
                try
                {
                    System.IO.FileStream outStream = System.IO.File.OpenWrite(fullName);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Serialize(outStream, universalPivot);
                    outStream.Flush();
                    outStream.Close();
                    outStream.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        private static object LoadFileUPG(string fileName)
        {
            object result = null;
            string fullName = UPGPath + "\\" + fileName + ".upg";
            if (File.Exists(fullName))
            {
                // Any failure to open or deserialize is caught, so the caller gets null just as
                // when the file is absent.
                try
                {
                    FileStream inStream = System.IO.File.OpenRead(fullName);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    result = bf.Deserialize(inStream);
                    inStream.Flush();
                    inStream.Close();
                    inStream.Dispose();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
    }
}
