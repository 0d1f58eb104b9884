// Stand-in for the CMS.FileManager namespace of the CMS 3.0 API: document attachments, rows of
// CMS_Attachment in the target database (the file data stays in the database).
using System;

using CMS.DataEngine;
using CMS.SettingsProvider;

namespace CMS.FileManager
{
    /// <summary>Saves attachments.</summary>
    public class AttachmentManager
    {
        /// <summary>Physical folder of the target web application.</summary>
        public static string WebRootFullPath { get; set; }


        public AttachmentManager(GeneralConnection connection)
        {
            Connection = connection;
        }

        internal GeneralConnection Connection { get; private set; }


        /// <summary>Inserts a new attachment or updates an existing one.</summary>
        public void SetAttachmentInfo(AttachmentInfo attachment)
        {
            InfoStore.Set(attachment);
        }
    }


    /// <summary>One attachment of a document (CMS_Attachment row).</summary>
    public class AttachmentInfo : AbstractInfo
    {
        public AttachmentInfo(GeneralConnection connection) : base("CMS_Attachment", "AttachmentID", "AttachmentGUID") { }
        public byte[] AttachmentBinary { get { return (byte[])GetValue("AttachmentBinary"); } set { SetValue("AttachmentBinary", value); } }
        public string AttachmentExtension { get { return GetString("AttachmentExtension"); } set { SetValue("AttachmentExtension", value); } }
        public string AttachmentMimeType { get { return GetString("AttachmentMimeType"); } set { SetValue("AttachmentMimeType", value); } }
        public string AttachmentName { get { return GetString("AttachmentName"); } set { SetValue("AttachmentName", value); } }
        public int AttachmentSize { get { return GetInteger("AttachmentSize"); } set { SetValue("AttachmentSize", value); } }
        public int AttachmentImageHeight { get { return GetInteger("AttachmentImageHeight"); } set { SetValue("AttachmentImageHeight", value); } }
        public int AttachmentImageWidth { get { return GetInteger("AttachmentImageWidth"); } set { SetValue("AttachmentImageWidth", value); } }
        public int AttachmentDocumentID { get { return GetInteger("AttachmentDocumentID"); } set { SetValue("AttachmentDocumentID", value); } }
        public Guid AttachmentGUID { get { return GetGuid("AttachmentGUID"); } set { SetValue("AttachmentGUID", value); } }
    }
}
