namespace iBardWpfClient.Services
{
    /// <summary>
    /// The kind of a schedule: one for file backups, the schedule that database backups use, or
    /// none (the stand-in entry for a database task that inherits its server's schedule).
    /// </summary>
    public enum ScheduleType
    {
        Files,
        DatabaseBackup,
        EmptyScheduleType
    }
}
