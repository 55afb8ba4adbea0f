namespace iBardWpfClient.ViewModels.Wizards.General
{
    /// <summary>
    /// What leaving a wizard step leads to.
    /// </summary>
    public enum NextStepEffect
    {
        Proceed,
        FailStep,
        FailWizard
    }
}
