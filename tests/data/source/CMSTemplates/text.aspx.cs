public partial class text : System.Web.UI.Page { }
