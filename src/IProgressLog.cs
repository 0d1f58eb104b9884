namespace MigrationToolkit
{
    /// <summary>
    /// Represents interface for progress log.
    /// </summary>
    public interface IProgressLog
    {
        /// <summary>
        /// Logs new entry into the migration log.
        /// </summary>
        /// <param name="message">Log message to be displayed.</param>
        void LogEvent(string message);


        /// <summary>
        /// Sets progress value.
        /// </summary>
        /// <param name="progress">Overall progress value.</param>
        /// <param name="subprogress">Migration module subprogress value.</param>
        void SetProgress(int progress, int subprogress);
    }
}
