using System;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence
{
	/// <summary>
	/// TModelReaderFactory is a class factory pattern
	/// creates a instance of a TModelReader class
	/// of the passed extension
	/// </summary>
	public class TModelReaderFactory : TModelFactory
	{
		/// <summary>
		/// Constructor, registers TModelReader as the base type
		/// </summary>
		public TModelReaderFactory() : base(typeof(TModelReader))
		{
		}

		/// <summary>
		/// creates a new instance of a TModelReader class
		/// </summary>
		/// <param name="AIExtension">the extension to create the class for</param>
		/// <returns>an instance of a TModelReader</returns>
		public TModelReader Create(string AIExtension)
		{
			try
			{
				// Any exception from creation is wrapped in a TPersistenceException. It carries
				// the extension as its format argument and the original exception as the inner
				// one, so callers need to catch only this type.
				return CreateInstanceForExtension<TModelReader>(AIExtension);
			}
			catch (Exception E)
			{
				throw new TPersistenceException(TModelReaderFactoryRES.Exception_CreateReader, E, AIExtension);
			}
		}
	}
}
