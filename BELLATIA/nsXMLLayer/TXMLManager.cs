/*
 * Builds and loads XML documents, compressed documents, schemas, schema managers and stylesheets
 * for callers that only see the interfaces. Each method first checks its required arguments and
 * throws ArgumentNullException for a missing one, then constructs the concrete object with the
 * caller's ILog. The Load methods then call the object's own Load or SetXML and hand back the
 * object only if that call returns true. A false result becomes null, so callers must test for
 * null and cannot read the failure from the return value.
 */
using System;
using System.Xml.Xsl;
using System.IO;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;

namespace nsXMLLayer 
{
	/// <summary>
	/// Stateless holder of static methods; nothing is cached between calls, so every call creates a
	/// fresh object bound to the ILog passed in.
	/// </summary>
	public class TXMLManager
	{
		/// <summary>
		/// Returns an empty TXMLDocument with no content loaded; the log is required because the
		/// object is built with it.
		/// </summary>
		public static IXMLDoc CreateNewDocument(ILog ALog)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			return new TXMLDocument(ALog);
		}

		/// <summary>
		/// Same as CreateNewDocument but yields a TXMLCompressed behind the same IXMLDoc interface,
		/// so callers cannot tell the two apart by type.
		/// </summary>
		public static IXMLDoc CreateNewCompressedDocument(ILog ALog)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			return new TXMLCompressed(ALog);
		}

		/// <summary>
		/// Only the log is needed; the manager is returned without any schema loaded.
		/// </summary>
		public static IXMLSchemaManager CreateSchemaManager(ILog ALog)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			return new TXMLSchemaManager(ALog);
		}

		/// <summary>
		/// A null file name throws, but an empty or missing file is left to TXMLDocument.Load,
		/// whose false result turns into a null return.
		/// </summary>
		public static IXMLDoc LoadDocument(ILog ALog, string AFileName)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AFileName == null)
				throw new System.ArgumentNullException("AFileName", "Parameter für Log-FileName wurde nicht übergeben");

			IXMLDoc LRetVal = new TXMLDocument(ALog);
			// The partly built document is dropped when Load fails, so callers never receive an
			// object whose load did not succeed.
			if (LRetVal.Load(AFileName))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// Same pattern as LoadDocument but for a schema: construct with the log, load from the
		/// file, return null if Load reports false.
		/// </summary>
		public static IXMLSchema LoadSchema(ILog ALog, string AFileName)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AFileName == null)
				throw new System.ArgumentNullException("AFileName", "Parameter für Log-FileName wurde nicht übergeben");

			IXMLSchema LRetVal = new TXMLSchema(ALog);
			if (LRetVal.Load(AFileName))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// Stylesheet counterpart of LoadSchema; on a false Load result the caller gets null.
		/// </summary>
		public static IXMLStylesheet LoadStylesheet(ILog ALog, string AFileName)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AFileName == null)
				throw new System.ArgumentNullException("AFileName", "Parameter für Log-FileName wurde nicht übergeben");

			IXMLStylesheet LRetVal = new TXMLStylesheet(ALog);
			if (LRetVal.Load(AFileName))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// Despite the parameter name this takes XML text as a string and feeds it to SetXML rather
		/// than Load.
		/// </summary>
		public static IXMLDoc LoadStream(ILog ALog, string AXMLStream)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für Log-Stream wurde nicht übergeben");

			IXMLDoc LRetVal = new TXMLDocument(ALog);
			if (LRetVal.SetXML(AXMLStream))
				return LRetVal;
			else
				return null;

		}

		/// <summary>
		/// Reads from an open stream; the base URI string is required and is passed to Load
		/// together with the stream.
		/// </summary>
		public static IXMLDoc LoadStream(ILog ALog, Stream AXMLStream, string ABaseUri)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für Log-Stream wurde nicht übergeben");
			if (ABaseUri == null)
				throw new System.ArgumentNullException("ABaseUri", "Parameter für Base-Uri wurde nicht übergeben");

			IXMLDoc LRetVal = new TXMLDocument(ALog);
			if (LRetVal.Load(AXMLStream, ABaseUri))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// Overload taking a TXMLBaseUriResolver instead of a URI string; the resolver must not be
		/// null and goes to Load unchanged.
		/// </summary>
		public static IXMLDoc LoadStream(ILog ALog, Stream AXMLStream, TXMLBaseUriResolver ABaseUri)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für Log-Stream wurde nicht übergeben");
			if (ABaseUri == null)
				throw new System.ArgumentNullException("ABaseUri", "Parameter für Base-Uri wurde nicht übergeben");

			IXMLDoc LRetVal = new TXMLDocument(ALog);
			if (LRetVal.Load(AXMLStream, ABaseUri))
				return LRetVal;
			else
				return null;
		}

		public static IXMLDoc LoadCompressedStream(ILog ALog, Stream AXMLStream)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für Log-Stream wurde nicht übergeben");

			IXMLDoc LRetVal = new TXMLCompressed(ALog);
			// The compressed loader takes no base URI from the caller and always passes an empty
			// string.
			if (LRetVal.Load(AXMLStream, ""))
				return LRetVal;
			else
				return null;

		}

		/// <summary>
		/// Schema from a stream with no base URI from the caller; an empty string is passed to Load
		/// instead.
		/// </summary>
		public static IXMLSchema LoadSchemaStream(ILog ALog, Stream AXMLStream)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für AXMLStream wurde nicht übergeben");

			IXMLSchema LRetVal = new TXMLSchema(ALog);
			if (LRetVal.Load(AXMLStream, ""))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// ABaseUri is not checked here and goes to Load as given.
		/// </summary>
		public static IXMLSchema LoadSchemaStream(ILog ALog, Stream AXMLStream, string ABaseUri)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für AXMLStream wurde nicht übergeben");

			IXMLSchema LRetVal = new TXMLSchema(ALog);
			if (LRetVal.Load(AXMLStream, ABaseUri))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// Resolver-based schema load; only the log and the stream are checked before Load is
		/// called.
		/// </summary>
		public static IXMLSchema LoadSchemaStream(ILog ALog, Stream AXMLStream, TXMLBaseUriResolver ABaseUri)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für AXMLStream wurde nicht übergeben");

			IXMLSchema LRetVal = new TXMLSchema(ALog);
			if (LRetVal.Load(AXMLStream, ABaseUri))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// For stylesheet streams all three arguments, including the base URI string, must be
		/// non-null.
		/// </summary>
		public static IXMLStylesheet LoadStylesheetStream(ILog ALog, Stream AXMLStream, string ABaseUri)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für AXMLStream wurde nicht übergeben");
			if (ABaseUri == null)
				throw new System.ArgumentNullException("ABaseUri", "Parameter für ABaseUri wurde nicht übergeben");

			IXMLStylesheet LRetVal = new TXMLStylesheet(ALog);
			if (LRetVal.Load(AXMLStream, ABaseUri))
				return LRetVal;
			else
				return null;
		}

		/// <summary>
		/// Resolver variant of LoadStylesheetStream with the same three null checks and the same
		/// null return on a failed Load.
		/// </summary>
		public static IXMLStylesheet LoadStylesheetStream(ILog ALog, Stream AXMLStream, TXMLBaseUriResolver ABaseUri)
		{
			if (ALog == null)
				throw new System.ArgumentNullException("ALog", "Parameter für Log-Interface wurde nicht übergeben");
			if (AXMLStream == null)
				throw new System.ArgumentNullException("AXMLStream", "Parameter für AXMLStream wurde nicht übergeben");
			if (ABaseUri == null)
				throw new System.ArgumentNullException("ABaseUri", "Parameter für ABaseUri wurde nicht übergeben");

			IXMLStylesheet LRetVal = new TXMLStylesheet(ALog);
			if (LRetVal.Load(AXMLStream, ABaseUri))
				return LRetVal;
			else
				return null;
		}
	}
}
