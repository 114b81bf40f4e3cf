using System;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence
{
	/// <summary>
	/// The factory is used for creating instances of tool specific model writers.
	/// </summary>
	public class TModelWriterFactory : TModelFactory
	{
		/// <summary>
		/// Creates a new instance of a TModelWriter class.
		/// </summary>
		public TModelWriterFactory()
			: base(typeof(TModelWriter))
		{
		}

		/// <summary>
		/// Creates a writer specific for the given extension. The standard extensions are supported.
		/// Additional extensions will be optionally supported for specific models, whereas the mapping of the extension to the corresponding writer class is stored in the INI file.
		/// </summary>
		/// <param name="AIExtension">Extension to open.</param>
		/// <returns>The concrete writer instance.</returns>
		public TModelWriter Create(string AIExtension)
		{
			try
			{
				// Every failure, including a missing mapping, an unresolvable class or a wrong
				// base type, is wrapped again. The extension is the format argument.
				return CreateInstanceForExtension<TModelWriter>(AIExtension);
			}
			catch (System.Exception Exception)
			{
				throw new TPersistenceException(TModelWriterFactoryRES.Exception_CreateReader, Exception, AIExtension);
			}
		}
	}
}
