public partial class home : System.Web.UI.Page { }
