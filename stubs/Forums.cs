// Stand-in for the CMS.Forums namespace of the CMS 3.0 API: forum groups, forums and forum posts as
// rows of the Forums_* tables of the CMS database. A reply points at its parent post by PostParentID.
using System;

using CMS.SettingsProvider;

namespace CMS.Forums
{
    /// <summary>Row of Forums_ForumGroup.</summary>
    public class ForumGroupInfo : AbstractInfo
    {
        public ForumGroupInfo() : base("Forums_ForumGroup", "GroupID", "GroupName") { }
        public int GroupID { get { return GetInteger("GroupID"); } set { SetValue("GroupID", value); } }
        public string GroupName { get { return GetString("GroupName"); } set { SetValue("GroupName", value); } }
        public string GroupDisplayName { get { return GetString("GroupDisplayName"); } set { SetValue("GroupDisplayName", value); } }
        public string GroupDescription { get { return GetString("GroupDescription"); } set { SetValue("GroupDescription", value); } }
        public int GroupSiteID { get { return GetInteger("GroupSiteID"); } set { SetValue("GroupSiteID", value); } }
    }

    /// <summary>Row of Forums_Forum.</summary>
    public class ForumInfo : AbstractInfo
    {
        public ForumInfo() : base("Forums_Forum", "ForumID", "ForumName") { }
        public int ForumID { get { return GetInteger("ForumID"); } set { SetValue("ForumID", value); } }
        public int ForumGroupID { get { return GetInteger("ForumGroupID"); } set { SetValue("ForumGroupID", value); } }
        public string ForumName { get { return GetString("ForumName"); } set { SetValue("ForumName", value); } }
        public string ForumDisplayName { get { return GetString("ForumDisplayName"); } set { SetValue("ForumDisplayName", value); } }
        public string ForumDescription { get { return GetString("ForumDescription"); } set { SetValue("ForumDescription", value); } }
        public bool ForumOpen { get { return GetBoolean("ForumOpen"); } set { SetValue("ForumOpen", value); } }
        public bool ForumModerated { get { return GetBoolean("ForumModerated"); } set { SetValue("ForumModerated", value); } }
        public bool ForumDisplayEmails { get { return GetBoolean("ForumDisplayEmails"); } set { SetValue("ForumDisplayEmails", value); } }
        public bool ForumRequireEmail { get { return GetBoolean("ForumRequireEmail"); } set { SetValue("ForumRequireEmail", value); } }
        public int ForumThreads { get { return GetInteger("ForumThreads"); } set { SetValue("ForumThreads", value); } }
        public int ForumPosts { get { return GetInteger("ForumPosts"); } set { SetValue("ForumPosts", value); } }
        public DateTime ForumLastPostTime { get { return GetDateTime("ForumLastPostTime"); } set { SetValue("ForumLastPostTime", value); } }
        public string ForumLastPostUserName { get { return GetString("ForumLastPostUserName"); } set { SetValue("ForumLastPostUserName", value); } }
        public int ForumAccess { get { return GetInteger("ForumAccess"); } set { SetValue("ForumAccess", value); } }
    }

    /// <summary>Row of Forums_ForumPost.</summary>
    public class ForumPostInfo : AbstractInfo
    {
        public ForumPostInfo() : base("Forums_ForumPost", "PostID", null) { }
        public int PostId { get { return GetInteger("PostId"); } set { SetValue("PostId", value); } }
        public int PostForumID { get { return GetInteger("PostForumID"); } set { SetValue("PostForumID", value); } }
        public int PostParentID { get { return GetInteger("PostParentID"); } set { SetValue("PostParentID", value); } }
        public string PostSubject { get { return GetString("PostSubject"); } set { SetValue("PostSubject", value); } }
        public string PostText { get { return GetString("PostText"); } set { SetValue("PostText", value); } }
        public DateTime PostTime { get { return GetDateTime("PostTime"); } set { SetValue("PostTime", value); } }
        public string PostUserName { get { return GetString("PostUserName"); } set { SetValue("PostUserName", value); } }
        public string PostUserMail { get { return GetString("PostUserMail"); } set { SetValue("PostUserMail", value); } }
        public int PostApprovedByUserID { get { return GetInteger("PostApprovedByUserID"); } set { SetValue("PostApprovedByUserID", value); } }
    }

    public static class ForumGroupInfoProvider
    {
        public static void SetForumGroupInfo(ForumGroupInfo info) { InfoStore.Set(info); }
    }

    public static class ForumInfoProvider
    {
        public static void SetForumInfo(ForumInfo info) { InfoStore.Set(info); }
    }

    public static class ForumPostInfoProvider
    {
        public static void SetForumPostInfo(ForumPostInfo info) { InfoStore.Set(info); }
    }
}
