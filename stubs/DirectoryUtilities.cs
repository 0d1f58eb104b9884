// Stand-in for the CMS.DirectoryUtilities namespace of the CMS 3.0 API: checks of folder permissions.
using System;
using System.IO;

namespace CMS.DirectoryUtilities
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Checks that the folder exists and that the running user may do what is asked: read lists
        /// the folder; write, modify and delete create a file in it, change it and delete it.
        /// False on any failure.
        /// </summary>
        public static bool CheckPermissions(string path, bool read, bool write, bool delete, bool modify)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return false;
            }
            string file = null;
            try
            {
                if (read)
                {
                    Directory.GetFileSystemEntries(path);
                }
                if (write || modify || delete)
                {
                    file = Path.Combine(path, "permissioncheck_" + Guid.NewGuid().ToString("N") + ".tmp");
                    File.WriteAllText(file, "write");
                    if (modify)
                    {
                        File.AppendAllText(file, " modify");
                    }
                    File.Delete(file);
                    file = null;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if ((file != null) && File.Exists(file))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
