/*
 * Gives a wizard step a typed view of its previous step; the getter's cast throws if the stored
 * step is another type.
 */
using System.Windows.Controls;
using iBardWpfClient.ViewModels.General;


namespace iBardWpfClient.ViewModels.Wizards.General
{
    public abstract class WizardStepVM<PreviousT, CommonT> : WizardStepVM<CommonT>
        where PreviousT : BaseViewModel
        where CommonT : new()
    {
        public new PreviousT PreviousStep
        {
            get { return (PreviousT)base.PreviousStep; }
            set { base.PreviousStep = value; }
        }
    }
}
