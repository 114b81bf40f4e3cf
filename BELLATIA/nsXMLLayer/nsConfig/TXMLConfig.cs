using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace nsXMLLayer.nsConfig {

    /*
     DOCUMENTATION:
     <Configuration>
         <Section Name=[Sectionname]>
             <Key Name=[Keyname]>
                 [Keyvalue]
             </Key>
         </Section>
     </Configuration>
    */

    /// <summary>
    ///     Implementiert eine Zugriffsklasse auf eine XML-basierte Konfigurationsdatei im Stil der klassischen INI-Dateien
    /// </summary>
    public sealed class TXMLConfig {
        /// <summary>
        /// When true, a name lookup that finds no section or key throws ArgumentException. When
        /// false it returns null and callers fall back to defaults or empty results. Probing
        /// methods switch it off briefly and restore it.
        /// </summary>
        private bool _bSendArgumentException = true;
        private const string cXMLDOC_ELEMENT_NAME = "Configuration";
        private const string cXML_ELEMENT_NAME_SECTION = "Section";
        private const string cXML_ELEMENT_NAME_KEY = "Key";
        private const string cXML_ATTRIB_NAME_KEY_NAME = "Name";
        private const string cXML_ATTRIB_NAME_KEY_TYPE = "Type";
        private const string cXML_ATTRIB_NAME_SECTION_NAME = "Name";
        private const string cXML_ATTRIB_NAME_SECTION_TYPE = "Type";
        private const string cXML_CONFIG_VERSION = "1.0";
        private const string cXML_CONFIG_ENCODING = "UTF-8";
        private const string cXML_CONFIG_STANDALONE = "";
        private XmlDocument _xdConfigDoc = null;

        /// <summary>
        /// Appends a new Section as the last child of the root without looking for an existing one.
        /// Callers check first; otherwise two sections share a name and lookups only ever see the
        /// first.
        /// </summary>
        private XmlElement InternAddSection(string ASectionName) {
            XmlElement lxeSection = this._xdConfigDoc.CreateElement(cXML_ELEMENT_NAME_SECTION);
            XmlAttribute lxaSection = this._xdConfigDoc.CreateAttribute(cXML_ATTRIB_NAME_SECTION_NAME);

            lxaSection.Value = ASectionName;
            this._xdConfigDoc.DocumentElement.AppendChild(lxeSection);
            lxeSection.Attributes.Append(lxaSection);

            return lxeSection;
        }

        /// <summary>
        /// Searches only the direct Section children of the root. The comparison is exact and
        /// case-sensitive, and the first match wins. Sections without a Name attribute are never
        /// found by name.
        /// </summary>
        private XmlElement InternGetSectionByName(string ASectionName) {
            XmlNodeList lxnlSectionList = this._xdConfigDoc.DocumentElement.SelectNodes("./" + cXML_ELEMENT_NAME_SECTION);

            foreach (XmlNode lxeSection in lxnlSectionList) {
                XmlNode lxaSectionName = lxeSection.Attributes.GetNamedItem(cXML_ATTRIB_NAME_SECTION_NAME);

                if (lxaSectionName != null) {
                    if (lxaSectionName.Value == ASectionName) {
                        return (XmlElement)lxeSection;
                    }
                }
            }

            if (_bSendArgumentException) {
                throw new ArgumentException("Section wurde nicht gefunden","Section[" + ASectionName + "]");
            } else {
                return null;
            }
        }

        /// <summary>
        /// Same rules as the section lookup, applied to the direct Key children of one section.
        /// </summary>
        private XmlElement InternGetKeyByName(XmlElement ASection, string AKeyName) {
            XmlNodeList lxnlKeyList = ASection.SelectNodes("./" + cXML_ELEMENT_NAME_KEY);

            foreach (XmlNode lxeKey in lxnlKeyList) {
                XmlNode lxaKeyName = lxeKey.Attributes.GetNamedItem(cXML_ATTRIB_NAME_KEY_NAME);

                if (lxaKeyName != null) {
                    if (lxaKeyName.Value == AKeyName) {
                        return (XmlElement)lxeKey;
                    }
                }
            }

            if (_bSendArgumentException) {
                throw new ArgumentException("Key wurde nicht gefunden", "Key[" + AKeyName + "]");
            } else {
                return null;
            }
        }

        /// <summary>
        /// Indexes all direct Key children, named or not, in document order, the same set
        /// GetSectionValueCount counts. An index outside 0..Count-1 returns null whatever the flag
        /// says.
        /// </summary>
        private XmlElement InternGetKeyByIndex(XmlElement ASection, int AKeyIndex) {
            XmlNodeList lxnlKeyList = ASection.SelectNodes("./" + cXML_ELEMENT_NAME_KEY);

            if ( (AKeyIndex < 0) || (AKeyIndex >= lxnlKeyList.Count) ) {
                return null;
            } else {
                return (XmlElement)lxnlKeyList.Item(AKeyIndex);
            }
        }

        private string GetKeyName(XmlElement AKey) {
            XmlNode lxaKeyName = AKey.Attributes.GetNamedItem(cXML_ATTRIB_NAME_KEY_NAME);

            if (lxaKeyName != null) {
                return lxaKeyName.Value;
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// InnerText is returned untrimmed, so whitespace around the value in the file becomes part
        /// of a string value. The bool and number parsers accept surrounding white space.
        /// </summary>
        private string GetKeyValue(XmlElement AKey) {
            return AKey.InnerText;
        }

        /// <summary>
        /// Setting InnerText replaces every child of the key, nested elements included, with one
        /// text node. Markup characters in AValue are escaped, not parsed.
        /// </summary>
        private void SetKeyValue(XmlElement AKey, string AValue) {
            AKey.InnerText = AValue;
        }

        /// <summary>
        /// Like InternAddSection, this never checks for an existing key of the same name.
        /// </summary>
        private XmlElement InternAddKey(XmlElement ASection, string AKeyName) {
            XmlElement lxeKey = this._xdConfigDoc.CreateElement(cXML_ELEMENT_NAME_KEY);
            XmlAttribute lxaKey = this._xdConfigDoc.CreateAttribute(cXML_ATTRIB_NAME_KEY_NAME);

            lxaKey.Value = AKeyName;
            ASection.AppendChild(lxeKey);
            lxeKey.Attributes.Append(lxaKey);

            return lxeKey;
        }

        /// <summary>
        /// The declaration is appended before the root because XmlDocument accepts it only as the
        /// first node. A new config holds just an empty Configuration root declared as UTF-8.
        /// </summary>
        private void CreateNewConfig() {
            this._xdConfigDoc = new XmlDocument();

            XmlElement lxeRoot = this._xdConfigDoc.CreateElement(cXMLDOC_ELEMENT_NAME);
            XmlDeclaration lxcDecl = this._xdConfigDoc.CreateXmlDeclaration(cXML_CONFIG_VERSION, cXML_CONFIG_ENCODING, cXML_CONFIG_STANDALONE);

            this._xdConfigDoc.AppendChild(lxcDecl);
            this._xdConfigDoc.AppendChild(lxeRoot);
        }

        /// <summary>
        /// Only the root element's name is checked, including any prefix. Nothing below the root is
        /// validated.
        /// </summary>
        private void ControlConfig(XmlDocument AXmlDocument) {
            if (AXmlDocument.DocumentElement != null) {
                if (AXmlDocument.DocumentElement.Name == cXMLDOC_ELEMENT_NAME) {
                    return;
                }
            }

            throw new XmlException("Das Root-Element mit dem Namen [" + cXMLDOC_ELEMENT_NAME + "] konnte in dem zu ladenden Dokument nicht gefunden werden");
        }

        /// <summary>
        ///     Erstellt eine neue Sektion mit dem angegebenen Namen. Sollte die Sektion bereits existieren, wird sie nicht erneut hinzugefügt.
        /// </summary>
        /// <param name="ASectionName">
        ///     Der Name der zu erstellenden Sektion
        /// </param>
        public void AddSection(string ASectionName) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }

            // ExistsSection never throws for a missing section, so this works under either flag
            // setting. An existing section is left as it is.
            if (ExistsSection(ASectionName) == false) {
                InternAddSection(ASectionName);
            }
        }

        /// <summary>
        ///     Fügt eine Boolsche Konfigurationsvariable zu der angegebenen Sektion hinzu. Sollte die variable bereits existieren, wird der alte Wert durch den neuen Wert überschrieben. Die gleiche Namensgebung bei unterschiedlichen Konfigurationstypen ist nicht möglich!
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der Konfigurationsvariable
        /// </param>
        /// <param name="ASectionValue">
        ///     Wert der Konfigurationsvariable
        /// </param>
        public void AddSectionValue(string ASectionName, string ASectionKey, bool ASectionValue) {
            // bool.ToString writes "True" or "False", which bool.Parse reads back
            // case-insensitively.
            AddSectionValue(ASectionName, ASectionKey, ASectionValue.ToString());
        }

        /// <summary>
        ///     Fügt eine Doubleschen Konfigurationsvariable zu der angegebenen Sektion hinzu. Sollte die variable bereits existieren, wird der alte Wert durch den neuen Wert überschrieben. Die gleiche Namensgebung bei unterschiedlichen Konfigurationstypen ist nicht möglich!
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der Konfigurationsvariable
        /// </param>
        /// <param name="ASectionValue">
        ///     Wert der Konfigurationsvariable
        /// </param>
        public void AddSectionValue(string ASectionName, string ASectionKey, double ASectionValue) {
            // Written with the invariant culture, so 1.5 is stored as "1.5" on every machine,
            // never as "1,5".
            AddSectionValue(ASectionName, ASectionKey, ASectionValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        ///     Fügt eine Integersche Konfigurationsvariable zu der angegebenen Sektion hinzu. Sollte die variable bereits existieren, wird der alte Wert durch den neuen Wert überschrieben. Die gleiche Namensgebung bei unterschiedlichen Konfigurationstypen ist nicht möglich!
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der Konfigurationsvariable
        /// </param>
        /// <param name="ASectionValue">
        ///     Wert der Konfigurationsvariable
        /// </param>
        public void AddSectionValue(string ASectionName, string ASectionKey, int ASectionValue) {
            // int and long are written and read with the current culture, unlike double.
            AddSectionValue(ASectionName, ASectionKey, ASectionValue.ToString());
        }

        /// <summary>
        ///     Fügt eine Longsche Konfigurationsvariable zu der angegebenen Sektion hinzu. Sollte die variable bereits existieren, wird der alte Wert durch den neuen Wert überschrieben. Die gleiche Namensgebung bei unterschiedlichen Konfigurationstypen ist nicht möglich!
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der Konfigurationsvariable
        /// </param>
        /// <param name="ASectionValue">
        ///     Wert der Konfigurationsvariable
        /// </param>
        public void AddSectionValue(string ASectionName, string ASectionKey, long ASectionValue) {
            AddSectionValue(ASectionName, ASectionKey, ASectionValue.ToString());
        }

        /// <summary>
        ///     Fügt eine Strings Konfigurationsvariable zu der angegebenen Sektion hinzu. Sollte die variable bereits existieren, wird der alte Wert durch den neuen Wert überschrieben. Die gleiche Namensgebung bei unterschiedlichen Konfigurationstypen ist nicht möglich!
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der Konfigurationsvariable
        /// </param>
        /// <param name="ASectionValue">
        ///     Wert der Konfigurationsvariable
        /// </param>
        public void AddSectionValue(string ASectionName, string ASectionKey, string ASectionValue) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }
            if (ASectionKey == null) {
                throw new ArgumentNullException("ASectionKey", "Ein übergebenes Argument ist NULL");
            }
            if (ASectionValue == null) {
                throw new ArgumentNullException("ASectionValue", "Ein übergebenes Argument ist NULL");
            }

            // The flag is saved and restored rather than reset to true, so a call nested inside
            // another probe keeps the caller's setting. The finally block restores it even when
            // the DOM throws.
            bool lbSendArgumentException = _bSendArgumentException;

            this._bSendArgumentException = false;

            try {
                // With the flag off, a missing section or key comes back as null and is created
                // here instead of throwing. The value goes into the first key of that name, so
                // later duplicates are never updated.
                XmlElement lxeSection = InternGetSectionByName(ASectionName);

                if (lxeSection== null) {
                    lxeSection = InternAddSection(ASectionName);
                }

                XmlElement xeKey = InternGetKeyByName(lxeSection, ASectionKey);

                if (xeKey == null) {
                    xeKey = InternAddKey(lxeSection, ASectionKey);
                }

                SetKeyValue(xeKey, ASectionValue);
            } finally {
                this._bSendArgumentException = lbSendArgumentException;
            }
        }

        /// <summary>
        ///     Löscht die angegebene Sektion sowie die darunterliegenden Konfigurationsvariablen aus der Konfiguration
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der zu löschenden Sektion
        /// </param>
        public void DeleteSection(string ASectionName) {
            if ( ASectionName == null ) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }

            // With the flag on, a missing section throws ArgumentException, and the null test
            // below only matters with the flag off. Only the first section of that name is
            // removed.
            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            if (lxeSection != null) {
                lxeSection.ParentNode.RemoveChild(lxeSection);
            }
        }

        /// <summary>
        ///     Löscht den angegebenen Konfigurationswert aus der angegebenen Sektion
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Zugehörige Variable von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der Konfigurationsvariable welche gelöscht werden soll
        /// </param>
        public void DeleteSectionKey(string ASectionName, string ASectionKey) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }
            if ( ASectionKey == null) {
                throw new ArgumentNullException("ASectionKey", "Ein übergebenes Argument ist NULL");
            }

            // A missing section or key throws with the flag on and does nothing with it off. Only
            // the first matching key is removed.
            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            if (lxeSection == null) {
                return;
            }

            XmlElement lxeKey = InternGetKeyByName(lxeSection, ASectionKey);

            if (lxeKey != null) {
                lxeKey.ParentNode.RemoveChild(lxeKey);
            }
        }

        /// <summary>
        ///     Testet, ob die angegebene Sektion in der Konfiguration existiert
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der zu testenden Sektion
        /// </param> 
        /// <returns>
        ///     Zeigt an, ob die Sektion in der Konfiguration gefunden wurde
        /// </returns>
        public bool ExistsSection(string ASectionName) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }

            bool lbSendArgumentException = _bSendArgumentException;

            // Same save-and-restore pattern as in AddSectionValue, so a missing section gives
            // false instead of an exception.
            this._bSendArgumentException = false;

            try {
                XmlElement lxeSection = InternGetSectionByName(ASectionName);

                if (lxeSection == null) {
                    return false;
                } else {
                    return true;
                }
            } finally {
                this._bSendArgumentException = lbSendArgumentException;
            }
        }

        /// <summary>
        ///     Testet, ob die Konfigurationsvariable in der angegebenen Sektion existiert
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der zu testenden Konfigurationsvariable
        /// </param>
        /// <returns>
        ///     Zeigt an, ob die Konfigurationsvariable in der Konfiguration gefunden wurde
        /// </returns>
        public bool ExistsSectionKey(string ASectionName, string ASectionKey) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }
            if (ASectionKey == null) {
                throw new ArgumentNullException("ASectionKey", "Ein übergebenes Argument ist NULL");
            }

            bool lbSendArgumentException = _bSendArgumentException;

            this._bSendArgumentException = false;

            try {
                XmlElement lxeSection = InternGetSectionByName(ASectionName);

                if (lxeSection == null) {
                    return false;
                }

                XmlElement lxeKey = InternGetKeyByName(lxeSection, ASectionKey);

                if (lxeKey == null) {
                    return false;
                }

                return true;
            } finally {
                this._bSendArgumentException = lbSendArgumentException;
            }
        }

        /// <summary>
        ///     Liest den Wert einer Boolschen Konfigurationsvariable aus der Datei aus
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der auszulesenden Konfigurationsvariable
        /// </param>
        /// <param name="ASectionDefault">
        ///     Default-Wert der zurückzugeben ist, sollte der verlangte Name nicht in der Konfiguration vorhanden sein
        /// </param>
        /// <returns>
        ///     Wert der Konfigurationsvariable
        /// </returns>
        public bool GetSectionValue(string ASectionName, string ASectionKey, bool ASectionDefault) {
            // The default passes through the string getter as its own text, so a missing entry
            // parses back to it. Text that is not a boolean also yields the default.
            String lsValue = GetSectionValue(ASectionName, ASectionKey, ASectionDefault.ToString());

            try {
                return bool.Parse(lsValue);
            } catch (FormatException) {
                return ASectionDefault;
            }
        }

        /// <summary>
        ///     Liest den Wert einer Doubleschen Konfigurationsvariable aus der Datei aus
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der auszulesenden Konfigurationsvariable
        /// </param>
        /// <param name="ASectionDefault">
        ///     Default-Wert der zurückzugeben ist, sollte der verlangte Name nicht in der Konfiguration vorhanden sein
        /// </param>
        /// <returns>
        ///     Wert der Konfigurationsvariable
        /// </returns>
        public double GetSectionValue(string ASectionName, string ASectionKey, double ASectionDefault) {
            // ASectionDefault.ToString uses the current culture, which the current-culture
            // fallback below reads back when the entry is missing.
            String lsValue = GetSectionValue(ASectionName, ASectionKey, ASectionDefault.ToString());
            double ldValue;

            // Example: "2.5" parses on the invariant path. A German-format "2,5" fails it because
            // NumberStyles.Float allows no group separator, and under a German culture
            // double.Parse then reads 2.5.
            try {
                // kulturunabhängig geschrieben; ältere Dateien stehen im Zahlenformat der lokalen Ländereinstellung
                return double.TryParse(lsValue, NumberStyles.Float, CultureInfo.InvariantCulture, out ldValue) ? ldValue : double.Parse(lsValue);
            } catch (FormatException) {
                // Text that fails both parsers returns the default instead of propagating.
                return ASectionDefault;
            } catch (OverflowException) {
                return ASectionDefault;
            }
        }

        /// <summary>
        ///     Liest den Wert einer Integerschen Konfigurationsvariable aus der Datei aus
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der auszulesenden Konfigurationsvariable
        /// </param>
        /// <param name="ASectionDefault">
        ///     Default-Wert der zurückzugeben ist, sollte der verlangte Name nicht in der Konfiguration vorhanden sein
        /// </param>
        /// <returns>
        ///     Wert der Konfigurationsvariable
        /// </returns>
        public int GetSectionValue(string ASectionName, string ASectionKey, int ASectionDefault) {
            String lsValue = GetSectionValue(ASectionName, ASectionKey, ASectionDefault.ToString());

            try {
                // Text such as "1.5" raises FormatException, and values beyond int range such as
                // "3000000000" raise OverflowException. Both return the default.
                return int.Parse(lsValue);
            } catch (FormatException) {
                return ASectionDefault;
            } catch (OverflowException) {
                return ASectionDefault;
            }
        }

        /// <summary>
        ///     Liest den Wert einer Longschen Konfigurationsvariable aus der Datei aus
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der auszulesenden Konfigurationsvariable
        /// </param>
        /// <param name="ASectionDefault">
        ///     Default-Wert der zurückzugeben ist, sollte der verlangte Name nicht in der Konfiguration vorhanden sein
        /// </param>
        /// <returns>
        ///     Wert der Konfigurationsvariable
        /// </returns>
        public long GetSectionValue(string ASectionName, string ASectionKey, long ASectionDefault) {
            String lsValue = GetSectionValue(ASectionName, ASectionKey, ASectionDefault.ToString());

            try {
                // Same fallbacks as the int reader, over the range of long.
                return long.Parse(lsValue);
            } catch (FormatException) {
                return ASectionDefault;
            } catch (OverflowException) {
                return ASectionDefault;
            }
        }

        /// <summary>
        ///     Liest den Wert einer Strings Konfigurationsvariable aus der Datei aus
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der auszulesenden Konfigurationsvariable
        /// </param>
        /// <param name="ASectionDefault">
        ///     Default-Wert der zurückzugeben ist, sollte der verlangte Name nicht in der Konfiguration vorhanden sein
        /// </param>
        /// <returns>
        ///     Wert der Konfigurationsvariable
        /// </returns>
        public string GetSectionValue(string ASectionName, string ASectionKey, string ASectionDefault) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }
            if (ASectionKey == null) {
                throw new ArgumentNullException("ASectionKey", "Ein übergebenes Argument ist NULL");
            }
            if (ASectionDefault == null) {
                throw new ArgumentNullException("ASectionDefault", "Ein übergebenes Argument ist NULL");
            }

            // With the flag on, a missing section or key throws ArgumentException here. The
            // default is returned only for an instance built with the flag off, and the typed
            // overloads inherit this.
            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            if (lxeSection == null) {
                return ASectionDefault;
            }

            XmlElement xeKey = InternGetKeyByName(lxeSection, ASectionKey);

            if (xeKey == null) {
                return ASectionDefault;
            }

            // A key with empty content returns an empty string, not the default.
            return GetKeyValue(xeKey);
        }

        /// <summary>
        ///     Liefert die Anzahl der Konfigurationsvariablen der angegebenen Sektion
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion die von Interesse ist
        /// </param>
        /// <returns>Anzahl der in der Sektion enthaltenen Konfigurationsvariablen</returns>
        public int GetSectionValueCount(string ASectionName) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }

            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            // With the flag off, a missing section counts as zero keys.
            if (lxeSection == null) {
                return 0;
            }

            return lxeSection.SelectNodes("./" + cXML_ELEMENT_NAME_KEY).Count;
        }

        /// <summary>
        ///     Liest den Wert einer Strings Konfigurationsvariable aus der Datei aus. Die zu referenzierende Variable wird durch ihren Index bezeichnet (nullbasierend)
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKeyIndex">
        ///     Index der auszulesenden Konfigurationsvariable (Startet bei 0)
        /// </param>
        /// <returns>
        ///     Wert der Konfigurationsvariable
        /// </returns>
        public string GetSectionValueByIndex(string ASectionName, int ASectionKeyIndex) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }

            // A missing section (flag off) and an out-of-range index both give an empty string,
            // the same as a key whose value is empty.
            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            if (lxeSection == null) {
                return string.Empty;
            }

            XmlElement xeKey = InternGetKeyByIndex(lxeSection, ASectionKeyIndex);

            if (xeKey == null) {
                return string.Empty;
            }

            return GetKeyValue(xeKey);
        }

        /// <summary>
        ///     Liest Namen einer Konfigurationsvariable aus der Datei aus. Die zu referenzierende Variable wird durch ihren Index bezeichnet (nullbasierend)
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Unter-Variablen von Interesse sind
        /// </param>
        /// <param name="ASectionKeyIndex">
        ///     Index der auszulesenden Konfigurationsvariable (Startet bei 0)
        /// </param>
        /// <returns>
        ///     Name der durch den Index bezeichneten Konfigurationsvariable
        /// </returns>
        public string GetSectionKeyByIndex(string ASectionName, int ASectionKeyIndex) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }

            // As with the value lookup, a missing section or an out-of-range index gives an empty
            // string, as does a key without a Name attribute.
            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            if (lxeSection == null) {
                return string.Empty;
            }

            XmlElement lxeKey = InternGetKeyByIndex(lxeSection, ASectionKeyIndex);

            if (lxeKey == null) {
                return string.Empty;
            }

            return GetKeyName(lxeKey);
        }

        /// <summary>
        ///     Liest den Kommentar einer Variable aus der Konfiguration aus
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Konfigurationsvariable von Interesse ist
        /// </param>
        /// <param name="ASectionKey">
        ///     Name der Konfigurationsvariable deren Kommentar aus der Konfiguration ausgelesen werden soll
        /// </param>
        /// <returns>
        ///     Kommentar der gesuchte Konfigurationsvariable
        /// </returns>
        public string GetSectionKeyComment(string ASectionName, string ASectionKey) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }
            if (ASectionKey == null) {
                throw new ArgumentNullException("ASectionKey", "Ein übergebenes Argument ist NULL");
            }

            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            if (lxeSection == null) {
                return string.Empty;
            }

            XmlElement lxeKey = InternGetKeyByName(lxeSection, ASectionKey);

            if (lxeKey == null) {
                return string.Empty;
            }

            // Only a comment directly after the key counts. The loader drops whitespace-only text,
            // so a comment on the next line in the file is still the next sibling. A comment
            // before the key or inside it is not found.
            if (lxeKey.NextSibling is XmlComment) {
                XmlComment lxcComment = (XmlComment)lxeKey.NextSibling;
                // The comment text is returned as stored, including spaces next to the comment
                // delimiters.
                return lxcComment.Value;
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        ///     Liest den Typ einer Konfigurationsvariable aus der Konfiguration aus
        /// </summary>
        /// <param name="ASectionName">
        ///     Name der Sektion deren Konfigurationsvariable von Interesse ist
        /// </param>
        /// <param name="ASectionKey">
        ///     Konfigurationsvariable deren Typ ausgelesen werden soll
        /// </param>
        /// <returns>
        ///     Typ der gefragten Konfigurationsvariable oder "string" wenn kein Typ angegeben ist
        /// </returns>
        public string GetSectionKeyType(string ASectionName, string ASectionKey) {
            if (ASectionName == null) {
                throw new ArgumentNullException("ASectionName", "Ein übergebenes Argument ist NULL");
            }
            if (ASectionKey == null) {
                throw new ArgumentNullException("ASectionKey", "Ein übergebenes Argument ist NULL");
            }

            XmlElement lxeSection = InternGetSectionByName(ASectionName);

            // A missing section (flag off) gives an empty string, while a missing key or a key
            // without Type gives "string". Nothing in this class writes the Type attribute.
            if (lxeSection == null) {
                return string.Empty;
            }

            XmlElement lxeKey = InternGetKeyByName(lxeSection, ASectionKey);

            if (lxeKey != null) {
                XmlNode lxaKeyType = lxeKey.Attributes.GetNamedItem(cXML_ATTRIB_NAME_KEY_TYPE);

                if (lxaKeyType != null) {
                    return lxaKeyType.Value;
                }
            }

            return "string";
        }

        /// <summary>
        ///     Liest von einer Sektion den Namen aus
        /// </summary>
        /// <param name="ASectionIndex">
        ///     Index der Sektion (Liste beginnt bei 0)
        /// </param>
        /// <returns>
        ///     Name der Sektion bzw. ein leerer String, wenn die Sektion keinen Namen hat
        /// </returns>
        public string GetSectionNameByIndex(int ASectionIndex) {
            // ASectionIndex must lie in 0..GetSectionCount()-1. Unnamed sections are counted here
            // and return an empty string.
            XmlNodeList lxnlSectionList = this._xdConfigDoc.DocumentElement.SelectNodes("./" + cXML_ELEMENT_NAME_SECTION);
            XmlNode lxnSection = lxnlSectionList.Item(ASectionIndex);
            XmlNode lxaSectionName = lxnSection.Attributes.GetNamedItem(cXML_ATTRIB_NAME_SECTION_NAME);

            if (lxaSectionName != null) {
                return lxaSectionName.Value;
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        ///     Liest von einer Sektion den Typ aus
        /// </summary>
        /// <param name="ASectionIndex">
        ///     Index der Sektion (Liste beginnt bei 0)
        /// </param>
        /// <returns>
        ///     Typ der Sektion bzw. "normal", wenn die Sektion keinen Typ hat
        /// </returns>
        public string GetSectionTypeByIndex(int ASectionIndex) {
            // Same index range as GetSectionNameByIndex. "normal" stands for a missing Type
            // attribute, which this class never writes.
            XmlNodeList lxnlSectionList = this._xdConfigDoc.DocumentElement.SelectNodes("./" + cXML_ELEMENT_NAME_SECTION);
            XmlNode lxnSection = lxnlSectionList.Item(ASectionIndex);
            XmlNode lxaSectionType = lxnSection.Attributes.GetNamedItem(cXML_ATTRIB_NAME_SECTION_TYPE);

            if (lxaSectionType != null) {
                return lxaSectionType.Value;
            } else {
                return "normal";
            }
        }

        /// <summary>
        ///     Liefert die Anzahl der vorhandenen Sektionen in der Datei
        /// </summary>
        /// <returns>Anzahl der Sektionen</returns>
        public int GetSectionCount() {
            XmlNodeList lxnlSectionList = this._xdConfigDoc.DocumentElement.SelectNodes("./" + cXML_ELEMENT_NAME_SECTION);

            return lxnlSectionList.Count;
        }

        /// <summary>
        ///     Lädt eine XML-basierte Konfigurationsdatei aus dem Dateisystem
        /// </summary>
        /// <param name="AConfigFile">
        ///     Informationen über die zu öffnende XML-Konfigurationsdatei
        /// </param>
        public void Load(FileInfo AConfigFile) {
            if (AConfigFile == null) {
                throw new ArgumentNullException("AConfigFile", "Ein übergebenes Argument ist NULL");
            }

            XmlDocument lxdConfigDoc = new XmlDocument();
            // No external DTDs or entities are fetched while loading.
            lxdConfigDoc.XmlResolver = null;

            // Any load failure, such as a missing file or malformed XML, is rethrown as
            // XmlException carrying the path. The root check below also throws XmlException, so
            // callers handle one type.
            try {
                lxdConfigDoc.Load(AConfigFile.FullName);
            } catch (Exception e) {
                throw new XmlException("Fehler [" + e.ToString() + "] beim Laden der Datei [" + AConfigFile.FullName + "]", e);
            }

            ControlConfig(lxdConfigDoc);

            // The document is loaded and checked in a local first, so a failed load leaves the
            // current configuration untouched.
            this._xdConfigDoc = lxdConfigDoc;
        }

        /// <summary>
        ///     Speichert eine XML-basierte Konfigurationsdatei in das Dateisystem
        /// </summary>
        /// <param name="AConfigFile">
        ///     Informationen über die zu speichernde XML-Konfigurationsdatei
        /// </param>
        public void Save(FileInfo AConfigFile) {
            if (AConfigFile == null) {
                throw new ArgumentNullException("AConfigFile", "Ein übergebenes Argument ist NULL");
            }

            try {
                // The whole document is written with its declaration, and XmlDocument takes the
                // file encoding from that declaration.
                this._xdConfigDoc.Save(AConfigFile.FullName);
            } catch (Exception e) {
                throw new XmlException("Fehler beim Speichern der Datei [" + AConfigFile.FullName + "]", e);
            }
        }

        /// <summary>
        ///     Standard-Konstruktor der XML-Konfiguration.
        ///     Bei Argumenten-Exceptionen werden diese als solche gemeldet.
        /// </summary>
        public TXMLConfig() {
            // A new instance holds an empty configuration and throws on missing names.
            this.CreateNewConfig();
        }

        /// <summary>
        ///     Standard-Konstruktor der XML-Konfiguration
        ///     , der die Art des Verhaltens der ArgumentExceptions regelt.
        ///     Sollten bei den Lesen und Testfunktionen
        ///     fehlende Schlüssel asugewählt werden, wird eine
        ///     ArgumentException geworfen wenn der Parameter auf true
        ///     gesetzt wird, ansonsten werden Fehler nur als solche
        ///     gemeldet.
        /// </summary>
        /// <param name="ASendArgumentException">Bestimmt die behandlung von Zugriffen innerhalb der Konfiguration auf nicht vorhandene Werte</param>
        public TXMLConfig(bool ASendArgumentException) {
            this.CreateNewConfig();
            this._bSendArgumentException = ASendArgumentException;
        }
    }
}
