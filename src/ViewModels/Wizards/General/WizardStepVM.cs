/*
 * Base types for wizard steps: a title, a link to the previous step, a Next gate that is open by
 * default and a leave hook that defaults to Proceed; the generic form adds a shared object.
 */
using iBardWpfClient.ViewModels.General;
using Language;
using Unity;
using ServiceClientCommon;

namespace iBardWpfClient.ViewModels.Wizards.General
{
    public abstract class WizardStepVM:BaseViewModel
    {
        public abstract string Title { get; }

        public BaseViewModel PreviousStep { get; set; }

        public virtual bool CanNext
        {
            get { return true; }
        }

        public virtual NextStepEffect OnLeaveStep()
        {
            return NextStepEffect.Proceed;
        }
    }


    public abstract class WizardStepVM<CommonT>:WizardStepVM where CommonT:new()
    {
        public CommonT CommonObject { get; set; }
    }
}
