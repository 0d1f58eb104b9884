namespace MigrationToolkit {
 public class CustomAppConfig { public CustomAppConfig(string p){} public System.Collections.IDictionary AppSettings; public System.Collections.IDictionary ConnectionStrings; public System.Collections.IDictionary Configuration; public object GetConfiguration(string k){return null;} }
 public static class CMS1FileProvider { public static string FilesDirectory; public static byte[] GetFileContent(string a, string f){return null;} }
 public class Main : System.Windows.Forms.Form {}
}
