// Stand-in for the CMS.FormEngine namespace of the CMS 3.0 API: the form definition of a class
// (<form><field column= columntype= columnsize= allowempty= isPK= controltype= /></form>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using CMS.GlobalHelper;
using CMS.SettingsProvider;

namespace CMS.FormEngine
{
    /// <summary>Kind of the control that edits a field.</summary>
    public enum FormFieldControlTypeEnum
    {
        ImageSelector,
        FileSelector
    }


    /// <summary>A field of a form definition.</summary>
    public class FormFieldInfo
    {
        public string Name { get; set; }
    }


    /// <summary>A form definition.</summary>
    public class FormInfo
    {
        private readonly XmlDocument mXml = new XmlDocument();

        public FormInfo(string xmlDefinition)
        {
            mXml.LoadXml(string.IsNullOrEmpty(xmlDefinition) ? "<form></form>" : xmlDefinition);
        }


        /// <summary>The field elements of the form.</summary>
        internal List<XmlElement> Fields
        {
            get
            {
                List<XmlElement> fields = new List<XmlElement>();
                foreach (XmlNode node in mXml.DocumentElement.ChildNodes)
                {
                    if ((node is XmlElement) && (node.Name == "field"))
                    {
                        fields.Add((XmlElement)node);
                    }
                }
                return fields;
            }
        }


        private XmlElement GetField(string column)
        {
            return Fields.Find(f => f.GetAttribute("column").Equals(column, StringComparison.OrdinalIgnoreCase));
        }


        internal static bool IsPrimaryKey(XmlElement field)
        {
            return ValidationHelper.GetBoolean(field.GetAttribute("isPK"), false);
        }


        /// <summary>
        /// Adds the fields of the other form, except the excluded columns (";A;B;") and a second
        /// primary key; a field that the form has already is replaced where overwrite is set.
        /// </summary>
        public void CombineWithForm(FormInfo form, bool overwrite, string excludeColumns)
        {
            string exclude = (excludeColumns ?? "").ToLower();
            bool hasPrimaryKey = Fields.Exists(IsPrimaryKey);
            foreach (XmlElement field in form.Fields)
            {
                string column = field.GetAttribute("column");
                if (exclude.Contains(";" + column.ToLower() + ";"))
                {
                    continue;
                }
                XmlElement existing = GetField(column);
                XmlNode copy = mXml.ImportNode(field, true);
                if (existing != null)
                {
                    if (overwrite)
                    {
                        mXml.DocumentElement.ReplaceChild(copy, existing);
                    }
                }
                else if (!(hasPrimaryKey && IsPrimaryKey(field)))
                {
                    mXml.DocumentElement.AppendChild(copy);
                }
            }
        }


        public string GetXmlDefinition()
        {
            return mXml.OuterXml;
        }
    }


    /// <summary>Form helpers.</summary>
    public static class FormHelper
    {
        /// <summary>
        /// Returns the fields edited by the given control type in the forms of all classes, as
        /// FormFieldInfo[] keyed by the lower-case class name (classes that have such fields only).
        /// </summary>
        public static Hashtable GetClassesFields(FormFieldControlTypeEnum controlType)
        {
            Hashtable result = new Hashtable();
            DataSet ds = InfoStore.Select("CMS_Class", "ClassFormDefinition IS NOT NULL AND ClassFormDefinition <> ''", "ClassID");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                List<FormFieldInfo> fields = new List<FormFieldInfo>();
                foreach (XmlElement field in new FormInfo(Convert.ToString(dr["ClassFormDefinition"])).Fields)
                {
                    if (field.GetAttribute("controltype").Equals(controlType.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        fields.Add(new FormFieldInfo { Name = field.GetAttribute("column") });
                    }
                }
                if (fields.Count > 0)
                {
                    result[Convert.ToString(dr["ClassName"]).ToLower()] = fields.ToArray();
                }
            }
            return result;
        }
    }
}
