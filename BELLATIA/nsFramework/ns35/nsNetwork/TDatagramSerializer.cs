/*
 * Converts datagrams of one type to XAML bytes and back so they can be carried over the network.
 * Serialize writes the object with XamlWriter into a memory buffer. Deserialize first scans the
 * markup node by node and loads it with XamlReader only if the scan passes. Neither method throws
 * on bad input: each logs a warning and returns null or the type default instead, except that a
 * thread abort is passed on.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Threading;
using nsBELLATIA.nsFramework.ns35.nsLogging;

namespace nsBELLATIA.nsFramework.ns35.nsNetwork
{
    public class TDatagramSerializer<TypeDatagram> where TypeDatagram : TDatagram
    {
        #region Constructors

        public TDatagramSerializer()
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null for a null datagram and also when XamlWriter fails, for example on a member
        /// it cannot write, so callers must treat null as "nothing to send".
        /// </summary>
        public Byte[] Serialize(TypeDatagram AIDatagram)
        {
            try
            {
                if (AIDatagram == null)
                {
                    return null;
                }

                using (System.IO.MemoryStream lMemoryStream = new System.IO.MemoryStream())
                {
                    XamlWriter.Save(AIDatagram, lMemoryStream);

                    lMemoryStream.Flush();

                    return lMemoryStream.ToArray();
                }
            }
            catch (ThreadAbortException)
            {
                // Rethrown ahead of the general catch so that aborting the thread is neither
                // logged nor turned into a null result.
                throw;
            }
            catch (Exception exc)
            {
                TLogger.Write(String.Format(nsBELLATIA.nsFramework.ns35.nsNetwork.TDatagramSerializerRES.Logger_Warning_SerializationFailed, exc, typeof(TypeDatagram)), System.Diagnostics.TraceEventType.Warning);
                return null;
            }
        }

        public TypeDatagram Deserialize(Byte[] AIData)
        {
            try
            {
                if (AIData == null)
                {
                    // A null or empty buffer gives default(TypeDatagram), which is null for this
                    // class-constrained type, the same result as a failed parse.
                    return default(TypeDatagram);
                }

                if (AIData.Length <= 0)
                {
                    return default(TypeDatagram);
                }

                // the received markup may create nothing but the datagram itself (and x:Null) and set only its own members (and xml:base): check before loading it
                using (System.Xaml.XamlXmlReader lXamlReader = new System.Xaml.XamlXmlReader(new System.IO.MemoryStream(AIData), XamlReader.GetWpfSchemaContext()))
                {
                    // Any nested object of another type, such as a control placed in a datagram
                    // property, ends the scan and rejects the whole buffer. Members given as
                    // attribute text produce value nodes rather than object nodes, so they pass.
                    while (lXamlReader.Read())
                    {
                        if ((lXamlReader.NodeType == System.Xaml.XamlNodeType.StartObject && lXamlReader.Type != System.Xaml.XamlLanguage.Null && !typeof(TypeDatagram).IsAssignableFrom(lXamlReader.Type.UnderlyingType))
                            || (lXamlReader.NodeType == System.Xaml.XamlNodeType.StartMember && ((lXamlReader.Member.IsDirective && lXamlReader.Member != System.Xaml.XamlLanguage.Base) || lXamlReader.Member.IsAttachable)))
                        {
                            return default(TypeDatagram);
                        }
                    }
                }

                // Reading the scan's stream used it up, so the same bytes are loaded again from a
                // new stream. The 'as' cast returns null if the loaded root is not a TypeDatagram.
                using (System.IO.MemoryStream lMemoryStream = new System.IO.MemoryStream(AIData))
                {
                    return
                        XamlReader.Load(lMemoryStream)
                        as
                        TypeDatagram;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception exc)
            {
                TLogger.Write(String.Format(nsBELLATIA.nsFramework.ns35.nsNetwork.TDatagramSerializerRES.Logger_Warning_DeserializationFailed, exc, typeof(TypeDatagram)), System.Diagnostics.TraceEventType.Warning);
                return default(TypeDatagram);
            }
        }

        #endregion
    }
}
