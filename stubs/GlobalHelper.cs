// Stand-in for the general helpers of the CMS 3.0 API (value conversion, data sets, URLs, images).
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace CMS.GlobalHelper
{
    /// <summary>Converts values to the given types, with a default where they don't convert.</summary>
    public static class ValidationHelper
    {
        private static bool IsEmpty(object value)
        {
            return (value == null) || (value == DBNull.Value) || ((value is string) && ((string)value).Trim() == "");
        }


        public static string GetString(object value, string defaultValue)
        {
            if ((value == null) || (value == DBNull.Value))
            {
                return defaultValue;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }


        public static int GetInteger(object value, int defaultValue)
        {
            if (IsEmpty(value))
            {
                return defaultValue;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            if (!(value is string))
            {
                try
                {
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return defaultValue;
                }
            }
            int result;
            return int.TryParse(((string)value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }


        public static double GetDouble(object value, double defaultValue)
        {
            if (IsEmpty(value))
            {
                return defaultValue;
            }
            if (!(value is string))
            {
                try
                {
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return defaultValue;
                }
            }
            double result;
            return double.TryParse(((string)value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }


        public static bool GetBoolean(object value, bool defaultValue)
        {
            if (IsEmpty(value))
            {
                return defaultValue;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim().ToLowerInvariant();
            switch (text)
            {
                case "true":
                case "1":
                case "yes":
                    return true;
                case "false":
                case "0":
                case "no":
                    return false;
            }
            return defaultValue;
        }


        public static DateTime GetDateTime(object value, DateTime defaultValue)
        {
            if (IsEmpty(value))
            {
                return defaultValue;
            }
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            DateTime result;
            return DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : defaultValue;
        }


        internal static Guid GetGuid(object value, Guid defaultValue)
        {
            if (IsEmpty(value))
            {
                return defaultValue;
            }
            if (value is Guid)
            {
                return (Guid)value;
            }
            Guid result;
            return Guid.TryParse(Convert.ToString(value), out result) ? result : defaultValue;
        }
    }


    /// <summary>Helpers for data sets and rows.</summary>
    public static class DataHelper
    {
        /// <summary>True where the data set has no table or its first table no row.</summary>
        public static bool DataSourceIsEmpty(DataSet ds)
        {
            return (ds == null) || (ds.Tables.Count == 0) || (ds.Tables[0].Rows.Count == 0);
        }


        /// <summary>The value, or the default where the value is 0.</summary>
        public static object GetNotZero(int value, object defaultValue)
        {
            return (value == 0) ? defaultValue : (object)value;
        }


        /// <summary>The value as text, or the default where it is empty.</summary>
        public static string GetNotEmpty(object value, string defaultValue)
        {
            string text = ValidationHelper.GetString(value, "");
            return (text == "") ? defaultValue : text;
        }


        /// <summary>The value of the column, or null where the row has no such column.</summary>
        public static object GetDataRowValue(DataRow dr, string columnName)
        {
            return dr.Table.Columns.Contains(columnName) ? dr[columnName] : null;
        }


        /// <summary>Reads a data set from its XML.</summary>
        public static DataSet GetDataSetFromXml(string xml)
        {
            DataSet ds = new DataSet();
            if (!string.IsNullOrEmpty(xml))
            {
                ds.ReadXml(new StringReader(xml));
            }
            return ds;
        }


        /// <summary>Turns a column that holds binary data as Base64 text into a byte[] column.</summary>
        public static void TranslateBinaryColumn(DataTable table, string columnName)
        {
            DataColumn old = table.Columns[columnName];
            if ((old == null) || (old.DataType == typeof(byte[])))
            {
                return;
            }
            DataColumn binary = new DataColumn(columnName + "_binary", typeof(byte[]));
            table.Columns.Add(binary);
            foreach (DataRow dr in table.Rows)
            {
                string text = ValidationHelper.GetString(dr[old], "");
                dr[binary] = (text == "") ? (object)DBNull.Value : Convert.FromBase64String(text);
            }
            int ordinal = old.Ordinal;
            table.Columns.Remove(old);
            binary.ColumnName = columnName;
            binary.SetOrdinal(ordinal);
        }
    }


    /// <summary>Helpers for paths and URLs.</summary>
    public static class UrlHelper
    {
        /// <summary>
        /// Combines a path with a root: "~" stands for rootPath, a path that starts with the
        /// separator is taken from absoluteRootPath (where given), any other relative path goes
        /// under rootPath, and a path with a drive stays as it is.
        /// </summary>
        public static string CombinePath(string path, char separator, string rootPath, string absoluteRootPath)
        {
            string sep = separator.ToString();
            if (path.StartsWith("~"))
            {
                return rootPath.TrimEnd(separator) + sep + path.Substring(1).TrimStart(separator);
            }
            if (path.StartsWith(sep))
            {
                return (absoluteRootPath == null) ? path : absoluteRootPath.TrimEnd(separator) + path;
            }
            if ((path.Length > 1) && (path[1] == ':'))
            {
                return path;
            }
            return rootPath.TrimEnd(separator) + sep + path;
        }


        /// <summary>Adds a query parameter to the URL.</summary>
        public static string AddParameterToUrl(string url, string name, string value)
        {
            return url + ((url.IndexOf('?') >= 0) ? "&" : "?") + name + "=" + value;
        }
    }


    /// <summary>Image properties of image data.</summary>
    public class ImageHelper
    {
        private static readonly string[] mExtensions = { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".ico", ".wmf" };

        public ImageHelper(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (Image img = Image.FromStream(ms))
            {
                ImageWidth = img.Width;
                ImageHeight = img.Height;
            }
        }

        public int ImageWidth { get; private set; }

        public int ImageHeight { get; private set; }


        /// <summary>True for the extension (with or without the dot) of an image format.</summary>
        public static bool IsImage(string extension)
        {
            extension = "." + ValidationHelper.GetString(extension, "").TrimStart('.').ToLowerInvariant();
            return Array.IndexOf(mExtensions, extension) >= 0;
        }
    }


    /// <summary>XML helpers (named by the source data provider).</summary>
    public static class XmlHelper
    {
    }
}
