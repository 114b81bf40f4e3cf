/*
 * Runs one WMI query for a hardware class and turns each result row into a component with
 * name/value properties, skipping duplicates. CreateContext is the only way to get an instance,
 * and it fixes the query, the allowed component count and the tolerated changes for each type.
 * ExecuteQuery fills the component list from the live machine. ReadFromXml rebuilds a context from
 * a Context element in the layout that CreateIDPart writes. Validate compares this context with
 * another of the same type and lets up to ChangeCount of this context's components go unmatched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Xml;
using nsBELLATIA.nsFramework.ns20.nsEnum;
using nsBELLATIA.nsFramework.ns20.nsXml;
using System.Diagnostics;

namespace nsBELLATIA.nsFramework.ns20.nsHardware {
    internal class TContext {

        /// <summary>
        /// _iMinCount and _iMaxCount are inclusive bounds on the number of components;
        /// _iChangeCount is how many of this context's components may find no match in Validate.
        /// </summary>
        private int    _iMinCount;
        private int    _iMaxCount;
        private int    _iChangeCount;
        private string _sWMIQuery               = String.Empty;
        /// <summary>
        /// This is the same list that Components hands out; ReadFromXml fills it directly, and
        /// ExecuteQuery fills it through CreateComponent.
        /// </summary>
        private List<TComponent> _lComponents;
        private string _sContextFailure         = String.Empty;
        private TContextType _ctType            = TContextType.BIOS;

        #region CTORs

        private TContext(string AIQuery, int AIMinCount, int AIMaxCount, int AIChangeCount, TContextType AIType) {
            // Together these checks guarantee 0 <= min <= max and change >= 0 for every instance;
            // because the constructor is private, the limits can only come from CreateContext.
            if (String.IsNullOrEmpty(AIQuery)) { throw new ArgumentNullException("AIQuery"); }
            if (AIMinCount < 0) { throw new ArgumentException(TComponentRES.Exception_MinCount); }
            if (AIMaxCount < AIMinCount) { throw new ArgumentException(TComponentRES.Exception_MaxCount); }
            if (AIChangeCount < 0) { throw new ArgumentException(TComponentRES.Exception_ChangeCount); }
            _sWMIQuery    = AIQuery;
            _iMinCount    = AIMinCount;
            _iMaxCount    = AIMaxCount;
            _iChangeCount = AIChangeCount;
            _ctType       = AIType;
            _lComponents  = new List<TComponent>();
        }

        #endregion

 
        #region Private methods

        /// <summary>
        /// Counts the components of this context that have at least one match in the other context.
        /// A matched validatee component is not removed, so it can count for several of this
        /// context's components; the result ranges from 0 to this context's count.
        /// </summary>
        private int GetActivationComponentsCount(TContext AIValidateeContext) {
            int iActivationCount = 0;
            //  jede Component der Activation-Component-Liste wird abgefragt,
            //  ob dieses in der Liste der zu prüfenden Komponenten existiert.
            foreach (TComponent cActivationComponent in _lComponents) {
                List<TComponent> lValidateeComponents = AIValidateeContext.Components;
                TComponent cMatchingComponent = lValidateeComponents.Find(cValidateeComponent => cActivationComponent.Matches(cValidateeComponent));
                if (cMatchingComponent != null) {
                    iActivationCount++;
                }
            }
            return iActivationCount;
        }

        /// <summary>
        /// Builds a component from one WMI row. A property is dropped if its name is empty, its
        /// value is null or empty, or it matches a property already taken. The whole component is
        /// discarded if no properties remain or if it matches an existing component; for example, a
        /// row with an empty SerialNumber adds nothing.
        /// </summary>
        private void CreateComponent(ManagementObject AIManagementObject) {
            TComponent cNewComponent = new TComponent();
            foreach (PropertyData PData in AIManagementObject.Properties) {
                if (!String.IsNullOrEmpty(PData.Name) && (PData.Value != null) && !String.IsNullOrEmpty(PData.Value.ToString())) {
                    TProperty pNewProperty = new TProperty(PData.Name, PData.Value.ToString());
                    if (!String.IsNullOrEmpty(pNewProperty.Value)) {
                        if (!cNewComponent.Properties.Exists(existingProperty => existingProperty.Matches(pNewProperty))) {
                            cNewComponent.Properties.Add(pNewProperty);
                        }
                    }
                }
            }
            if (cNewComponent.Properties.Count > 0) {
                if (!_lComponents.Exists(cExistingComponent => cExistingComponent.Matches(cNewComponent))) {
                    _lComponents.Add(cNewComponent);
                }
            }
        }

        /// <summary>
        /// Throws if the collected count falls outside [min, max]. Every type in CreateContext has
        /// a minimum of 0, so in practice only a maximum of 1 can be exceeded.
        /// </summary>
        private void AssertCardinalityRequirements() {
            if (_lComponents.Count < _iMinCount) {
                throw new THardwareIDException(TContextRES.Exception_MinCount, _ctType.ToString(), _iMinCount.ToString());
            }
            if (_lComponents.Count > _iMaxCount) {
                throw new THardwareIDException(TContextRES.Exception_MaxCount, _ctType.ToString(), _iMaxCount.ToString());
            }

        }
        #endregion

        #region Static methods
        /// <summary>
        /// Fixed table giving each type its WMI class, selected properties, min, max and change
        /// count. 2147483647 is int.MaxValue, so those types have no practical upper bound. A
        /// change count of 1 lets one stored component be missing; 0 requires every stored
        /// component to match.
        /// </summary>
        public static TContext CreateContext(TContextType AIType) {
            switch (AIType) {
                case TContextType.BaseBoard:             return new TContext("select SerialNumber from Win32_BaseBoard",                0, 1,              0, AIType);
                case TContextType.BIOS:                  return new TContext("select SerialNumber from Win32_BIOS",                     0, 1,              0, AIType);
                case TContextType.ComputerSystemProduct: return new TContext("select IdentifyingNumber, UUID from Win32_ComputerSystemProduct", 0, 1, 0, AIType);
                case TContextType.NetworkAdapter:        return new TContext("select MACAddress from Win32_NetworkAdapter",             0, 2147483647,     1, AIType);
                case TContextType.OnBoardDevice:         return new TContext("select SerialNumber from Win32_OnBoardDevice",            0, 2147483647,     1, AIType);
                case TContextType.PhysicalMedia:         return new TContext("select SerialNumber from Win32_PhysicalMedia",            0, 2147483647,     1, AIType);
                case TContextType.PhysicalMemory:        return new TContext("select SerialNumber from Win32_PhysicalMemory",           0, 2147483647,     1, AIType);
                case TContextType.Processor:             return new TContext("select ProcessorId from Win32_Processor",                 0, 2147483647,     0, AIType);
                case TContextType.OperatingSystem:       return new TContext("select SerialNumber from Win32_OperatingSystem",          0, 1,              0, AIType);
                default: throw new InvalidOperationException(TComponentRES.Exception_InvalidContextType);
            }
        }
        #endregion

        #region Public methods
        public void CreateIDPart(XmlElement ARRoot) {
            if (ARRoot == null) { throw new ArgumentNullException("ARRoot"); }
            // If the count is outside the limits, nothing is appended and no error is raised; the
            // caller just gets no Context element for this type.
            if (_lComponents.Count < _iMinCount) { return; }
            if (_lComponents.Count > _iMaxCount) { return; }
            // Writes Context/Component/Property elements with Type, Name and Value attributes,
            // which is exactly the shape ReadFromXml reads back.
            XmlElement ContextElement = ARRoot.OwnerDocument.CreateElement("Context");
            ContextElement.SetAttribute("Type", _ctType.ToString());
            foreach (TComponent cComponent in _lComponents) {
                XmlElement ComponentElement = ARRoot.OwnerDocument.CreateElement("Component");
                foreach (TProperty pProperty in cComponent.Properties) {
                    XmlElement PropertyElement = ARRoot.OwnerDocument.CreateElement("Property");
                    PropertyElement.SetAttribute("Name", pProperty.Name);
                    PropertyElement.SetAttribute("Value", pProperty.Value);
                    ComponentElement.AppendChild(PropertyElement);
                }
                ContextElement.AppendChild(ComponentElement);
            }
            ARRoot.AppendChild(ContextElement);
        }

        public static TContext ReadFromXml(XmlElement AIContextElement) {
            if (AIContextElement == null) { throw new ArgumentNullException("AIContextElement"); }
            // Any failure, including an unparsable Type, is wrapped in THardwareIDException, with
            // the inner exception's text passed as the format parameter.
            try {
                string sContextType = TXmlHelper.SelectAsString<XmlAttribute>(AIContextElement, "@Type");
                TContextType cType  = TEnumHelper.Parse<TContextType>(sContextType);
                // The query and limits come from CreateContext for the parsed type, not from the
                // XML. Components and properties are added as read, without CreateComponent's
                // empty-value and duplicate filtering and without a cardinality check.
                TContext cContext = TContext.CreateContext(cType);
                foreach (XmlElement ComponentElement in TXmlHelper.SelectNodes<XmlElement>(AIContextElement, "Component")) {
                    TComponent cComponent = new TComponent();
                    cContext.Components.Add(cComponent);
                    foreach (XmlElement PropertyElement in TXmlHelper.SelectNodes<XmlElement>(ComponentElement, "Property")) {
                        string sPropertyName  = TXmlHelper.SelectAsString<XmlAttribute>(PropertyElement, "@Name");
                        string sPropertyValue = TXmlHelper.SelectAsString<XmlAttribute>(PropertyElement, "@Value");
                        cComponent.Properties.Add(new TProperty(sPropertyName, sPropertyValue));
                    }
                }
                return cContext;
            }
            catch (Exception exc) { throw new THardwareIDException(TContextRES.Exception_ReadFromXml, exc, exc.ToString()); }
        }

        public void ExecuteQuery() {
            try {
                //  execute WMI-Query
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(_sWMIQuery);
                //  each query result is converted to a TComponent.
                foreach (ManagementObject moManagmentObject in moSearcher.Get()) {
                    CreateComponent(moManagmentObject);
                }
            }

            catch (Exception exc) {
                // A query failure is only traced: components gathered before the error are kept,
                // and the cardinality check below still runs. Since every minimum is 0, an empty
                // result passes.
                Trace.WriteLine(string.Format(TContextRES.Info_QueryFailed, exc, _sWMIQuery));
            }

            AssertCardinalityRequirements();
        }

        public bool Validate(TContext AIValidateeContext) {
            if (AIValidateeContext == null) {
                throw new ArgumentNullException("AIValidateContext");
            }
            // Contexts of different types cannot be compared; the matching threshold comes from
            // this instance's change count.
            if (_ctType != AIValidateeContext._ctType) {
                throw new ArgumentException(TContextRES.Exception_ValidateWrongContextType);
            }
            //  Prüfe, wieviele Komponenten existieren  
            int iActivationCount = GetActivationComponentsCount(AIValidateeContext);
            //  Gibt es zu wenig Komponenten (nur durch Veränderung entstanden),
            //  soll false geliefert werden.
            if (iActivationCount < _lComponents.Count - _iChangeCount) {
                // Example: 3 stored adapters with change count 1. If 2 match, 2 is not below 3 - 1
                // = 2, so the result is true; if only 1 matches, the result is false. If the
                // change count exceeds the stored count, the threshold is negative and any result
                // passes.
                return false;
            }
            return true;
        }

        #endregion

        #region Properties

        public List<TComponent> Components {
            // Returns the internal list itself, so whatever a caller adds becomes part of this
            // context.
            get { return _lComponents; }
        }

        public int MinCount {
            get { return _iMinCount; }
        }

        public int MaxCount {
            get { return _iMaxCount; }
        }

        public int ChangeCount {
            get { return _iChangeCount; }
        }

        public string ContextFailure {
            get {
                // Chooses a resource text by _ctType alone, independent of the components
                // gathered.
                switch (_ctType) {
                    case TContextType.BaseBoard:             return TContextRES.Info_BaseBoardChanged;
                    case TContextType.BIOS:                  return TContextRES.Info_BiosChanged;
                    case TContextType.ComputerSystemProduct: return TContextRES.Info_ComputerSystemProductChanged;
                    case TContextType.NetworkAdapter:        return TContextRES.Info_NetworkAdapterChanged;
                    case TContextType.OnBoardDevice:         return TContextRES.Info_OnBoardDeviceChanged;
                    case TContextType.PhysicalMedia:         return TContextRES.Info_PhysicalMediaChanged;
                    case TContextType.PhysicalMemory:        return TContextRES.Info_PhysicalMemoryChanged;
                    case TContextType.Processor:             return TContextRES.Info_Processor;
                    case TContextType.OperatingSystem:       return TContextRES.Info_OperatingSystemChanged;
                    default: throw new InvalidOperationException(TComponentRES.Exception_InvalidContextType);
                }
            }
        }

        public TContextType ContextType {
            get { return _ctType; }
        }
        #endregion

    }
}
