/*
 * Serializable description of an assistant step: a name, a description, the control shown, and
 * nested sub-step configurations.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace nsBELLATIA.nsFramework.ns35.nsAssistant
{
  [Serializable]
  public class TAssistantStepConfig
  {
    private List<TAssistantStepConfig> _lSubSteps;

    public TAssistantStepConfig()
    {
      _lSubSteps = new List<TAssistantStepConfig>();
    }

    /// <summary>
    /// Returns the internal list itself, so changes made through it alter this configuration.
    /// </summary>
    public List<TAssistantStepConfig> GetSubSteps()
    {
      return _lSubSteps;
    }

    public void SetSubSteps(TAssistantStepConfig[] AISubSteps)
    {
      // A null array throws before Clear runs, so the existing sub-steps stay intact; an empty
      // array removes them all.
      if(null == AISubSteps)
      {
        throw new ArgumentNullException("AISubSteps");        
      }
      _lSubSteps.Clear();
      _lSubSteps.AddRange(AISubSteps);
    }

    public string Name { get; set; }
    
    public string Description { get; set; }
    
    public Control UserControl { get; set; }
  }
}
