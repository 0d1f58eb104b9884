using System;
using System.IO;

namespace MigrationToolkit
{
    /// <summary>
    /// Provides the files of the source project's file documents that are kept on disk (not in the database).
    /// The file of a document is kept in the folder of the document's alias path under the files folder:
    /// FilesDirectory\&lt;alias path with / as \&gt;\&lt;file name&gt;, e.g. the file "manual.pdf" of the
    /// document "/Documents/Manual" is FilesDirectory\Documents\Manual\manual.pdf.
    /// </summary>
    public static class CMS1FileProvider
    {
        /// <summary>
        /// Physical path of the source project's files folder (CMSFilesFolder).
        /// </summary>
        public static string FilesDirectory = null;


        /// <summary>
        /// Returns the content of the file of the given document, null if there is no such file.
        /// </summary>
        /// <param name="aliasPath">Document alias path</param>
        /// <param name="fileName">File name</param>
        public static byte[] GetFileContent(string aliasPath, string fileName)
        {
            string folder = aliasPath.Trim('/').Replace('/', '\\');
            string path = FilesDirectory.TrimEnd('\\') + "\\" + ((folder == "") ? "" : folder + "\\") + fileName;

            // Null is stored as DBNull in the document data, so the document gets no attachment
            if (!File.Exists(path))
            {
                return null;
            }

            return File.ReadAllBytes(path);
        }
    }
}
