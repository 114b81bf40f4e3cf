/*
 * All lookups pass through the private SelectSingleNode. It runs the XPath with or without a
 * namespace manager. A missing node gives null or throws, depending on the mandatory flag, and a
 * node that is not a T throws. The value readers take InnerText from a mandatory node and parse it
 * with invariant rules. The builders add elements to a parent and convert whole documents to and
 * from bytes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace nsBELLATIA.nsFramework.ns20.nsXml {
    /// <summary>
    /// Typed XPath access to xml nodes. T is the node type (XmlElement, XmlAttribute, ...) the query has to return.
    /// A mandatory node that is missing, or a value that doesn't parse, throws a TXmlException.
    /// </summary>
    public static class TXmlHelper {

        #region Select nodes

        /// <summary>
        /// The lookup is not mandatory, but a node of another type still throws, so this is not a
        /// pure existence test.
        /// </summary>
        public static bool ExistsSingleNode<T>(XmlNode AINode, string AIXPath) where T : XmlNode {
            return SelectSingleNode<T>(AINode, AIXPath, null, false) != null;
        }

        /// <summary>
        /// This overload treats the node as mandatory, so a missing node throws instead of
        /// returning null.
        /// </summary>
        public static T SelectSingleNode<T>(XmlNode AINode, string AIXPath) where T : XmlNode {
            return SelectSingleNode<T>(AINode, AIXPath, null, true);
        }

        public static T SelectSingleNode<T>(XmlNode AINode, string AIXPath, bool AIMandatory) where T : XmlNode {
            return SelectSingleNode<T>(AINode, AIXPath, null, AIMandatory);
        }

        private static T SelectSingleNode<T>(XmlNode AINode, string AIXPath, XmlNamespaceManager AINamespaceManager, bool AIMandatory) where T : XmlNode {
            if (AINode == null) { throw new ArgumentNullException("AINode"); }
            // The overloads without a manager pass null here, so their XPath cannot use namespace
            // prefixes.
            XmlNode xNode = AINamespaceManager == null ? AINode.SelectSingleNode(AIXPath) : AINode.SelectSingleNode(AIXPath, AINamespaceManager);
            if (xNode == null) {
                if (!AIMandatory) { return null; }
                throw new TXmlException(TXmlHelperRES.Exception_NoResult, AIXPath);
            }
            // For example, "@id" selects an XmlAttribute; asking for an XmlElement gives null here
            // and the method throws.
            T tResult = xNode as T;
            if (tResult == null) { throw new TXmlException(TXmlHelperRES.Exception_WrongResultType, AIXPath); }
            return tResult;
        }

        /// <summary>
        /// An empty result gives an empty array. A single node of the wrong type makes the whole
        /// call throw.
        /// </summary>
        public static T[] SelectNodes<T>(XmlNode AINode, string AIXPath) where T : XmlNode {
            if (AINode == null) { throw new ArgumentNullException("AINode"); }
            XmlNodeList xlNodes = AINode.SelectNodes(AIXPath);
            T[] a_tResult = new T[xlNodes.Count];
            for (int i = 0; i < a_tResult.Length; i++) {
                a_tResult[i] = xlNodes[i] as T;
                if (a_tResult[i] == null) { throw new TXmlException(TXmlHelperRES.Exception_WrongResultType, AIXPath); }
            }
            return a_tResult;
        }

        #endregion

        #region Select values

        public static string SelectAsString<T>(XmlNode AINode, string AIXPath) where T : XmlNode {
            return SelectSingleNode<T>(AINode, AIXPath, null, true).InnerText;
        }

        public static string SelectAsString<T>(XmlNode AINode, string AIXPath, XmlNamespaceManager AINamespaceManager) where T : XmlNode {
            return SelectSingleNode<T>(AINode, AIXPath, AINamespaceManager, true).InnerText;
        }

        /// <summary>
        /// The default is returned only when no node exists; a node of the wrong type still throws.
        /// </summary>
        public static string SelectAsString<T>(XmlNode AINode, string AIXPath, string AIDefault) where T : XmlNode {
            return SelectAsString<T>(AINode, AIXPath, null, AIDefault);
        }

        public static string SelectAsString<T>(XmlNode AINode, string AIXPath, XmlNamespaceManager AINamespaceManager, string AIDefault) where T : XmlNode {
            T tNode = SelectSingleNode<T>(AINode, AIXPath, AINamespaceManager, false);
            return tNode == null ? AIDefault : tNode.InnerText;
        }

        public static int SelectAsInt32<T>(XmlNode AINode, string AIXPath, XmlNamespaceManager AINamespaceManager) where T : XmlNode {
            string sValue = SelectAsString<T>(AINode, AIXPath, AINamespaceManager);
            int iResult;
            // NumberStyles.Integer allows a sign and surrounding whitespace but no group
            // separators, so "1,000" and values outside the Int32 range fail.
            if (!int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iResult)) {
                throw new TXmlException(TXmlHelperRES.Excepion_ParseInt, sValue);
            }
            return iResult;
        }

        public static Guid SelectAsGuid<T>(XmlNode AINode, string AIXPath, XmlNamespaceManager AINamespaceManager) where T : XmlNode {
            string sValue = SelectAsString<T>(AINode, AIXPath, AINamespaceManager);
            Guid gResult;
            // Guid.TryParse accepts the usual forms, with or without hyphens and braces.
            if (!Guid.TryParse(sValue, out gResult)) {
                throw new TXmlException(TXmlHelperRES.Excepion_ParseGuid, sValue);
            }
            return gResult;
        }

        public static DateTime SelectAsDateTime<T>(XmlNode AINode, string AIXPath, string AIFormat) where T : XmlNode {
            return SelectAsDateTime<T>(AINode, AIXPath, null, AIFormat);
        }

        public static DateTime SelectAsDateTime<T>(XmlNode AINode, string AIXPath, XmlNamespaceManager AINamespaceManager, string AIFormat) where T : XmlNode {
            string sValue = SelectAsString<T>(AINode, AIXPath, AINamespaceManager);
            DateTime dtResult;
            // The text must match AIFormat exactly. DateTimeStyles.None rejects extra whitespace
            // and leaves the Kind unspecified.
            if (!DateTime.TryParseExact(sValue, AIFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtResult)) {
                throw new TXmlException(TXmlHelperRES.Excepion_ParseDateTime, sValue);
            }
            return dtResult;
        }

        /// <summary>
        /// Reads a time span given in whole days; a missing node yields the default.
        /// </summary>
        public static TimeSpan SelectAsTimeSpan<T>(XmlNode AINode, string AIXPath, XmlNamespaceManager AINamespaceManager, TimeSpan AIDefault) where T : XmlNode {
            // A present node whose text is not an integer throws instead of falling back to the
            // default. For example, "30" gives 30 days.
            if (SelectSingleNode<T>(AINode, AIXPath, AINamespaceManager, false) == null) { return AIDefault; }
            return TimeSpan.FromDays(SelectAsInt32<T>(AINode, AIXPath, AINamespaceManager));
        }

        public static bool SelectAsBoolean<T>(XmlNode AINode, string AIXPath) where T : XmlNode {
            string sValue = SelectAsString<T>(AINode, AIXPath);
            bool bResult;
            // bool.TryParse accepts "true" and "false" in any case, but not "1" or "0".
            if (!bool.TryParse(sValue, out bResult)) {
                throw new TXmlException(TXmlHelperRES.Excepion_ParseBoolean, sValue);
            }
            return bResult;
        }

        #endregion

        #region Build documents

        /// <summary>
        /// Adds a child element holding the value; it takes the default namespace in force at the parent.
        /// </summary>
        public static void AddElement(XmlElement AIParent, string AIName, string AIValue) {
            if (AIParent == null) { throw new ArgumentNullException("AIParent"); }
            // Using the default namespace in scope at the parent keeps the child in the parent's
            // namespace; an element created in no namespace would be saved with xmlns="".
            XmlElement xElement = AIParent.OwnerDocument.CreateElement(AIName, AIParent.GetNamespaceOfPrefix(String.Empty));
            xElement.InnerText = AIValue;
            AIParent.AppendChild(xElement);
        }

        public static void AddElement(XmlElement AIParent, string AIName, DateTime AIValue, string AIFormat) {
            // Invariant formatting keeps the text independent of the user's locale, so
            // SelectAsDateTime with the same format reads it back.
            AddElement(AIParent, AIName, AIValue.ToString(AIFormat, CultureInfo.InvariantCulture));
        }

        public static XmlDocument FromByteArray(byte[] AIBytes) {
            try {
                XmlDocument xDocument = new XmlDocument();
                // Load takes the encoding from a byte order mark or the XML declaration. Null
                // bytes and malformed XML both end in the TXmlException below.
                using (MemoryStream msStream = new MemoryStream(AIBytes)) {
                    xDocument.Load(msStream);
                }
                return xDocument;
            }
            catch (Exception e) { throw new TXmlException(TXmlHelperRES.Exception_FromByteArray, e); }
        }

        /// <summary>
        /// This is an extension method. A null document fails on Save, and that failure is wrapped
        /// like any other.
        /// </summary>
        public static byte[] ToByteArray(this XmlDocument AIDocument) {
            try {
                using (MemoryStream msStream = new MemoryStream()) {
                    AIDocument.Save(msStream);
                    return msStream.ToArray();
                }
            }
            catch (Exception e) { throw new TXmlException(TXmlHelperRES.Exception_ToByteArray, e); }
        }

        #endregion
    }
}
