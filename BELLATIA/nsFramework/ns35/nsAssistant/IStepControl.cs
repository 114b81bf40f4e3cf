/*
 * Contract for an assistant step control, set up from the previous step and the assistant window,
 * which may offer sub-steps and is finalized or cancelled.
 */
using System.Windows.Controls;
using nsBELLATIA.nsFramework.ns35.nsAssistant;

namespace nsBELLATIA.nsFramework.ns35.nsAssistant
{
  public interface IStepControl
  {
    void CustomizeControl(Control AIPreviousStep, TAssistantWindow AIAssistant, params object[] AIParams);

    TAssistantStepConfig[] GetSubSteps();

    bool FinalizeStep();

    bool HasSubStep();

    void CancelStep();

    bool CanFinalizeStep { get; }
  }
}
