/*
 * Hardware ID variant built from hardware query contexts. CreateID fills the context list with one
 * context per TContextType, runs every query and serializes the contexts into a V2 XML string.
 * Deserialize rebuilds the contexts from V2/Context elements and regenerates the ID string from
 * them. IsValid first runs the base check and then compares this instance's contexts, type by
 * type, with those of another WMI configuration.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Management;

using nsBELLATIA.nsFramework.ns20.nsLogging;
using nsBELLATIA.nsFramework.ns20.nsXml;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
  internal class THardwareIDConfigurationWMI:
    THardwareIDConfiguration
  {
    #region Private fields

    /// <summary>
    /// Set either by CreateID, which fills it from live queries, or by the private constructor,
    /// which fills it from parsed XML.
    /// </summary>
    private List<TContext> _lContexts;

    #endregion

    #region Private static methods

    /// <summary>
    /// Produces &lt;HardwareID Version="1.0"&gt;&lt;V2&gt;…&lt;/V2&gt;&lt;/HardwareID&gt;, and each
    /// context appends its own part under V2 in list order. THardwareID's parser looks for the V2
    /// element to pick this class.
    /// </summary>
    private static String CreateIDString(IEnumerable<TContext> AIContexts)
    {
      XmlDocument xDocument = new XmlDocument();
      XmlElement xElement = xDocument.CreateElement("HardwareID");
      xElement.SetAttribute("Version", "1.0");
      xDocument.AppendChild(xElement);

      XmlElement xChildElement = xDocument.CreateElement("V2");
      xElement.AppendChild(xChildElement);

      foreach(TContext cContext in AIContexts)
        cContext.CreateIDPart(xChildElement);

      return xDocument.InnerXml;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Adds one context for each of the nine TContextType members. The queries run only after all
    /// contexts exist. The order of the Add calls fixes the order of the parts in the ID string.
    /// </summary>
    private void CreateAndExecuteContextList()
    {
      _lContexts.Add(TContext.CreateContext(TContextType.BIOS));
      _lContexts.Add(TContext.CreateContext(TContextType.ComputerSystemProduct));
      _lContexts.Add(TContext.CreateContext(TContextType.NetworkAdapter));
      _lContexts.Add(TContext.CreateContext(TContextType.OnBoardDevice));
      _lContexts.Add(TContext.CreateContext(TContextType.PhysicalMedia));
      _lContexts.Add(TContext.CreateContext(TContextType.PhysicalMemory));
      _lContexts.Add(TContext.CreateContext(TContextType.Processor));
      _lContexts.Add(TContext.CreateContext(TContextType.OperatingSystem));
      _lContexts.Add(TContext.CreateContext(TContextType.BaseBoard));

      _lContexts.ForEach(delegate(TContext c)
        {
          c.ExecuteQuery();
        }
      );
    }

    /// <summary>
    /// Copies the contexts into a new list, so later changes to the caller's sequence do not affect
    /// this instance.
    /// </summary>
    private THardwareIDConfigurationWMI(String AIHardwareID, IEnumerable<TContext> AIContexts):
      base(AIHardwareID)
    {
      _lContexts = new List<TContext>(AIContexts);
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Expects XML whose root is V2, as THardwareID passes the inner XML of HardwareID. The ID
    /// string is regenerated from the parsed contexts instead of keeping the input text.
    /// </summary>
    internal static THardwareIDConfigurationWMI Deserialize(String AIDocumentElementXml)
    {
      XmlDocument xDocument = new XmlDocument();
      xDocument.LoadXml(AIDocumentElementXml);
      List<TContext> lContexts = new List<TContext>();
      foreach(XmlElement xElement in TXmlHelper.SelectNodes<XmlElement>(xDocument, "V2/Context"))
        lContexts.Add(TContext.ReadFromXml(xElement));
      return new THardwareIDConfigurationWMI(CreateIDString(lContexts), lContexts);
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Ignores the time argument. It replaces the context list on every call, so any earlier
    /// contexts are discarded.
    /// </summary>
    protected override String CreateID(DateTime AICreationTimeLicensePath)
    {
      _lContexts = new List<TContext>();
      this.CreateAndExecuteContextList();

      return THardwareIDConfigurationWMI.CreateIDString(_lContexts);
    }

    #endregion

    /// <summary>
    /// Passes DateTime.MinValue because CreateID here does not use the time.
    /// </summary>
    internal THardwareIDConfigurationWMI()
      : base(DateTime.MinValue)
    {
    }

    #region Public methods

    /// <summary>
    /// If the base check fails, that result is returned at once. Otherwise the other configuration
    /// must also be a WMI configuration. Each context of this instance is matched to the first
    /// context of the same type in the other list. A missing type throws. A mismatch sets failure
    /// and adds the context's failure message, and the loop continues so that every mismatch is
    /// reported. Contexts found only in the other list are ignored.
    /// </summary>
    public override TValidationResult IsValid(THardwareIDConfiguration AIHardwareID)
    {
      if(AIHardwareID == null)
        throw new ArgumentNullException("AIHardwareID");

      TValidationResult cValidationResult = base.IsValid(AIHardwareID);
      if(!cValidationResult.Success)
        return cValidationResult;

      THardwareIDConfigurationWMI cHardwareID = AIHardwareID as THardwareIDConfigurationWMI;
      if(cHardwareID == null)
        throw new InvalidCastException("AIHardwareID");

      foreach(TContext cActivationContext in _lContexts)
      {
        TContext cRefContext = cHardwareID._lContexts.Find(delegate(TContext sc)
          {
            return sc.ContextType == cActivationContext.ContextType;
          }
        );

        if(cRefContext == null)
          throw new THardwareIDException(THardwareIDConfigurationWMIRES.Exception_TypeNotFound, new string[] { cActivationContext.ContextType.ToString () });

        if(!cActivationContext.Validate(cRefContext))
        {
          cValidationResult.SetSuccess(false);
          cValidationResult.AddMessage(cActivationContext.ContextFailure);
        }
      }

      return cValidationResult;
    }

    #endregion
  }
}
