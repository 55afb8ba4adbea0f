namespace iBardWpfClient.ViewModels.Items.TaskScheduler
{
    /// <summary>
    /// The kind of a schedule's trigger.
    /// </summary>
    public enum TriggerType
    {
        Daily,
        Weekly,
        Monthly,
        OnIdle
    }
}
