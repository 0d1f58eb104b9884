namespace MigrationToolkit
{
    /// <summary>
    /// Resource strings helper.
    /// </summary>
    public static class ResHelper
    {
        /// <summary>
        /// Returns the text of the given key from the strings resources.
        /// </summary>
        /// <param name="key">Resource key</param>
        public static string GetString(string key)
        {
            return strings.ResourceManager.GetString(key, strings.Culture);
        }
    }
}
