using System;
using System.Configuration;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence
{
	/// <summary>
	/// Base of the model reader and writer factories. The class for an extension is taken from the appSettings
	/// of the application's settings file: key "base type name.extension", value the assembly qualified name of the class,
	/// e.g. &lt;add key="TModelReader.xmod" value="nsMy.TXmodReader, MyAssembly" /&gt;.
	/// </summary>
	public abstract class TModelFactory
	{
		private Type _tBaseType;

		/// <summary>
		/// Creates a factory for sub classes of the given base type.
		/// </summary>
		protected TModelFactory(Type AIBaseType)
		{
			if (AIBaseType == null)
				throw new ArgumentNullException("AIBaseType");
			_tBaseType = AIBaseType;
		}

		/// <summary>
		/// Creates an instance of the class mapped to the extension.
		/// </summary>
		protected T CreateInstanceForExtension<T>(string AIExtension)
		{
			if (String.IsNullOrEmpty(AIExtension))
				throw new ArgumentNullException("AIExtension");
			// Leading dots are dropped, so ".xmod" and "xmod" give the same key. The key uses the
			// simple type name, not the namespace.
			string sKey = _tBaseType.Name + "." + AIExtension.TrimStart('.');
			string sTypeName = ConfigurationManager.AppSettings[sKey];
			if (String.IsNullOrEmpty(sTypeName))
				throw new TPersistenceException("No class is mapped to the extension {0} (appSettings key {1}).", AIExtension, sKey);
			// throwOnError is true, so a type name that cannot be resolved throws instead of
			// returning null.
			Type tType = Type.GetType(sTypeName, true);
			// IsSubclassOf is false for the base type itself, so mapping an extension to the base
			// type is rejected.
			if (!tType.IsSubclassOf(_tBaseType))
				throw new TPersistenceException("The class {0} mapped to the extension {1} is no {2}.", sTypeName, AIExtension, _tBaseType.Name);
			// The class needs a public parameterless constructor. If it cannot be cast to T,
			// InvalidCastException is thrown.
			return (T)Activator.CreateInstance(tType);
		}
	}
}
