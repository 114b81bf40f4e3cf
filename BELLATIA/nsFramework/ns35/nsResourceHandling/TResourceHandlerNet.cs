/*
 * Imports localizable strings from an assembly's embedded resources into a resource data table,
 * and exports translations from such a table into a culture-specific satellite assembly. When the
 * source assembly carries a public key, the export then runs an external tool on the result with a
 * sign key file. Export and Import each store the table, create a fresh AppDomain, run the
 * matching callback there and unload the domain afterwards. The handler is serialized into that
 * domain, so import passes its filled table back through the domain's data slot and the caller
 * merges it. Inside a callback, an assembly-resolve handler searches the configured base directory
 * for dependencies and is removed afterwards. Import and export build the same hierarchical keys:
 * the assembly key, the neutral resource name, the entry name and, for BAML, the Uid, class and
 * property. Those shared keys are how translated rows are found again on export.
 */
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
using nsBELLATIA.nsFramework.ns35.nsString;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using System.Resources;
using System.Security.Policy;
using System.Text;
using System.Windows.Markup.Localizer;
////////////////////////////////////////////////////////////////////////////////
namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling
{
    /// <summary>
    /// Serializable matters here: DoCallBack on an instance method carries a serialized copy of
    /// this handler into the new domain, so field changes made there never reach the caller's
    /// instance.
    /// </summary>
    [SerializableAttribute, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable", Justification = "The class is already marked as serializable. The deserialization constructor is not necessary.")]
    public class TResourceHandlerNet : IResourceHandler
    {
        /// <summary>
        /// Filled by a type test on the constructor argument; Export needs _exportSetting and
        /// Import needs _importSetting, each throwing InvalidOperationException when its own one is
        /// null.
        /// </summary>
        private TResourceSettingNetExport _exportSetting;
        private TResourceSettingNetImport _importSetting;
        /// <summary>
        /// Table passed to the latest Export or Import; export reads translations from it, while
        /// import adds rows to the domain's copy of it.
        /// </summary>
        private TResourceDataTable _dataTable;
        /// <summary>
        /// Resolver cache keyed by simple assembly name, created by InitAssemblyResolve and set
        /// back to null by DeinitAssemblyResolve, so it only exists while a callback runs.
        /// </summary>
        private Dictionary<string, Assembly> _loadedAssemblys;
        /// <summary>
        /// Root directory that the resolver searches recursively for dependency files.
        /// </summary>
        private string _baseDirectory = string.Empty;
        public TResourceHandlerNet(TResourceSetting AISetting)
        {
            // Null is rejected outright, and a setting of neither the export nor the import type
            // raises ArgumentException, so at least one of the two fields is set afterwards.
            if (AISetting == null)
                throw new ArgumentNullException("AISetting");
            _exportSetting = AISetting as TResourceSettingNetExport;
            _importSetting = AISetting as TResourceSettingNetImport;
            if ((_exportSetting == null) && (_importSetting == null))
                throw new ArgumentException("AISetting");
        }
        /// <summary>
        /// Argument and settings checks run before the try, so those exceptions reach the caller
        /// directly; failures from domain creation or from the callback are handed to the exception
        /// policy instead.
        /// </summary>
        public void Export(TResourceDataTable AITable)
        {
            if (AITable == null)
                throw new ArgumentNullException("AITable");
            if (_exportSetting == null)
                throw new InvalidOperationException(TResourceHandlerNetRES.Exception_ExportSettingIsNull);
            if (string.IsNullOrEmpty(_exportSetting.SourceFile))
                throw new Exception(TResourceHandlerNetRES.Exception_SourceFileNotSpecified);
            try
            {
                _dataTable = AITable;
                AppDomain lDomain = CreateNewAppDomain();
                try
                {
                    lDomain.DoCallBack(new CrossAppDomainDelegate(this.DoExportCallBack));
                }
				finally
				{
					// Unloading in finally discards the domain together with the assemblies the
					// callback loaded into it, including the dynamic satellite assembly, whether
					// or not the callback threw.
					AppDomain.Unload(lDomain);
				}//try
            }
            catch (Exception error)
            {
                TExceptionPolicy.HandleException(error, TResourceHandlerNetRES.Exception_PolicyName);
            }//try
        }
        /// <summary>
        /// Follows the same checks and domain lifecycle as Export; the difference is the result
        /// path, since rows are added to a copy of the table inside the other domain.
        /// </summary>
        public void Import(TResourceDataTable AITable)
        {
            if (AITable == null)
                throw new ArgumentNullException("AITable");
            if (_importSetting == null)
                throw new InvalidOperationException(TResourceHandlerNetRES.Exception_ImportSettingIsNull);
            if (string.IsNullOrEmpty(_importSetting.SourceFile))
                throw new Exception(TResourceHandlerNetRES.Exception_SourceFileNotSpecified);
            try
            {
                _dataTable = AITable;
                AppDomain lDomain = CreateNewAppDomain();
                try
                {
                    lDomain.DoCallBack(new CrossAppDomainDelegate(this.DoImportCallBack));
                    // The copy filled by DoImportCallBack comes back through the domain data slot;
                    // a missing or wrongly typed value leaves AITable unchanged, and the finally
                    // block still unloads the domain.
                    TResourceDataTable lReceivedDataTable = lDomain.GetData(TResourceHandlerNetRES.Value_DomainTableName) as TResourceDataTable;
                    if (lReceivedDataTable == null)
                        return;
                    // Merge brings the imported rows into the caller's table; without it the
                    // import work would vanish with the domain.
                    AITable.Merge(lReceivedDataTable);
                }
                finally
                {
                    AppDomain.Unload(lDomain);
                }//try
            }
            catch (Exception error)
            {
                TExceptionPolicy.HandleException(error, TResourceHandlerNetRES.Exception_PolicyName);
            }//try
        }
        private void DoImportCallBack()
        {
            // The resolver must be in place before ImportInternal loads anything, and the finally
            // block removes it even when the import throws.
            InitAssemblyResolve(_importSetting.BaseDirectory);
            try
            {
                ImportInternal();
                // The table is only published when ImportInternal returns normally; Import reads
                // it back under the same name.
                AppDomain.CurrentDomain.SetData(TResourceHandlerNetRES.Value_DomainTableName, _dataTable);
            }
            finally
            {
                DeinitAssemblyResolve();
            }//try
        }
        private AppDomain CreateNewAppDomain()
        {
            // The new domain gets a copy of the current evidence and the same setup information,
            // so it shares the caller's application base and configuration.
            Evidence lDomainEvidence = new Evidence(AppDomain.CurrentDomain.Evidence);
            AppDomain lResult = AppDomain.CreateDomain(TResourceHandlerNetRES.Value_DomainName, lDomainEvidence, AppDomain.CurrentDomain.SetupInformation);
            if (lResult == null)
                throw new Exception(TResourceHandlerNetRES.Exception_DomainIsNull);
            return lResult;
        }
        private void ImportInternal()
        {
            // A file that is not a valid managed image raises BadImageFormatException, which ends
            // the import quietly with no rows; other exceptions propagate to Import's policy
            // handler.
            try
            {
                // The source file is resolved relative to BaseDirectory, and only the
                // Value_ExtensionDLL or Value_ExtensionEXE extension is accepted, compared in
                // lower case.
                FileInfo lSourceFileInfo = new FileInfo(Path.Combine(_importSetting.BaseDirectory, _importSetting.SourceFile));
                if ((lSourceFileInfo.Extension.ToLower() != TResourceHandlerNetRES.Value_ExtensionDLL) && (lSourceFileInfo.Extension.ToLower() != TResourceHandlerNetRES.Value_ExtensionEXE))
                    throw new Exception(string.Format(TResourceHandlerNetRES.Exception_ImportFileNoAssembly, _importSetting.SourceFile));
                // A reflection-only load is enough to enumerate and read manifest resources
                // without running code from the assembly.
                Assembly lSourceAssembly = Assembly.ReflectionOnlyLoadFrom(lSourceFileInfo.FullName);
                if (lSourceAssembly == null)
                    throw new Exception(string.Format(TResourceHandlerNetRES.Exception_AssemblyIsNull, _importSetting.SourceFile));
                AssemblyName lSourceAssemblyName = lSourceAssembly.GetName();
                string lAssemblyKey = this.GetAssemblyKey(lSourceFileInfo, lSourceAssemblyName, _importSetting.BaseDirectory);
                // Only resources whose extension matches Value_ExtensionResource are read; a
                // failure in one resource goes to the policy and the loop continues with the next.
                foreach (string item in lSourceAssembly.GetManifestResourceNames())
                {
                    try
                    {
                        if (Path.GetExtension(item).ToLower() != TResourceHandlerNetRES.Value_ExtensionResource)
                            continue;
                        // Every row from this assembly is tagged with the culture taken from the
                        // assembly's name.
                        this.ReadAssemblyResource(lSourceAssembly, item, lAssemblyKey, lSourceAssemblyName.CultureInfo);
                    }
                    catch (Exception eError)
                    {
                        TExceptionPolicy.HandleException(eError, TResourceHandlerNetRES.Exception_PolicyName);
                    }//try
                }//for
            }
            catch (BadImageFormatException)
            {
                // Ignore
            }//try
        }
        private string GetAssemblyKey(FileInfo AIFileInfo, AssemblyName AIAssemblyName, string AIBaseDirectory)
        {
            //Create the assembly resource key
            string lAssemblyKey = AIAssemblyName.Name;
            if (lAssemblyKey.EndsWith(TResourceHandlerNetRES.Value_ExtensionResource))
                lAssemblyKey = Path.GetFileNameWithoutExtension(lAssemblyKey);
            if (string.IsNullOrEmpty(AIBaseDirectory))
                return "net://" + lAssemblyKey;
            Uri lBaseDirectoryUri = new Uri(AIBaseDirectory);
            Uri lFileDirectoryUri = new Uri(AIFileInfo.DirectoryName);
            // Example: base C:\app\ and a file in C:\app\lang give the relative path lang; an
            // empty relative path, as when both URIs are the same, is replaced by '.'.
            Uri lFileDirectoryRelativeUri = lBaseDirectoryUri.MakeRelativeUri(lFileDirectoryUri);
            string lFileDirectoryRelativePath = lFileDirectoryRelativeUri.ToString();
            if (string.IsNullOrEmpty(lFileDirectoryRelativePath))
                lFileDirectoryRelativePath = ".";
            string lResult = string.Format(TResourceHandlerNetRES.Value_AssemblyKey, lFileDirectoryRelativePath, lAssemblyKey);
            return lResult;
        }
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        private void ReadAssemblyResource(Assembly AIAssembly, string AIResourceName, string AIAssemblyKey, CultureInfo AIAssemblyCulture)
        {
            // Entry keys are prefixed with the assembly key plus the resource name stripped of its
            // culture segment, so satellite and neutral resources map to the same rows.
            string lNeutralAssemblyKey = AIAssemblyKey + "/" + GetNeutralResourceName(AIResourceName);
            ResourceReader lReader = new ResourceReader(AIAssembly.GetManifestResourceStream(AIResourceName));
            try
            {
                IDictionaryEnumerator lIterator = lReader.GetEnumerator();
                while (lIterator.MoveNext())
                {
                    // Stream values are handed to the BAML reader, which filters them further by
                    // key; every other value is treated as a plain resx entry.
                    if (lIterator.Value is UnmanagedMemoryStream)
                        this.ReadBamlResource(lIterator, lNeutralAssemblyKey, AIAssemblyCulture);
                    else
                        this.ReadResxResource(lIterator, lNeutralAssemblyKey, AIAssemblyCulture);
                }//while
            }
			finally
			{
				lReader.Close();
			}//try
        }
        private void ReadBamlResource(IDictionaryEnumerator AIResource, string AIResourceFileKey, CultureInfo AIResourceCulture)
        {
            string lResourceKey = AIResource.Key.ToString();
            if (string.IsNullOrEmpty(lResourceKey))
                return;
            // Only keys ending in Value_ExtensionBAML, compared in lower case, are parsed; other
            // stream resources add no rows.
            if (!lResourceKey.ToLower().EndsWith(TResourceHandlerNetRES.Value_ExtensionBAML))
                return;
            BamlLocalizer lLocalizer = new BamlLocalizer(AIResource.Value as UnmanagedMemoryStream);
            BamlLocalizationDictionary lLocalizeDictionary = lLocalizer.ExtractResources();
            BamlLocalizationDictionaryEnumerator lIterator = lLocalizeDictionary.GetEnumerator();
            while (lIterator.MoveNext())
            {
                DictionaryEntry lEntry = lIterator.Current;
                BamlLocalizableResourceKey lEntryKey = lEntry.Key as BamlLocalizableResourceKey;
                BamlLocalizableResource lEntryValue = lEntry.Value as BamlLocalizableResource;
                // Each localizable BAML element becomes one row; GenerateExportBamlStream builds
                // the identical key to look the translation up again.
                string lBamlResourceKey = this.BuildBamlResourceEntryKey(AIResourceFileKey, lResourceKey, lEntryKey);
                // The element's Content is stored as the value for the assembly's culture.
                _dataTable.AddRowValueForCulture(lBamlResourceKey, lEntryValue.Content, AIResourceCulture);
            }//while
        }
        private string BuildBamlResourceEntryKey(string AIResourceFileKey, string AIResourceKey, object AIEntryKey) // object: no WPF type in the signature, the handler is serialized into its domain
        {
            BamlLocalizableResourceKey lEntryKey = (BamlLocalizableResourceKey)AIEntryKey;
            // Example: file key K, resource R and an element with Uid U, class C and property P
            // yield K/R/U/C/P.
            StringBuilder lResult = new StringBuilder(AIResourceFileKey);
            lResult.Append("/" + AIResourceKey);
            lResult.Append("/" + lEntryKey.Uid);
            lResult.Append("/" + lEntryKey.ClassName);
            lResult.Append("/" + lEntryKey.PropertyName);
            return lResult.ToString();
        }
        /// <summary>
        /// Stores one row per entry, keyed file key/entry name, with non-string values stored
        /// through ToString. With UseResxPrefixList on, entries whose names start with none of the
        /// listed prefixes are skipped.
        /// </summary>
        private void ReadResxResource(IDictionaryEnumerator AIResource, string AIResourceFileKey, CultureInfo AIResourceCulture)
        {
            string lResourceKey = AIResource.Key.ToString();
            if (string.IsNullOrEmpty(lResourceKey))
                return;
            if ((this._importSetting.UseResxPrefixList == true) && (this.IsValidResxKey(lResourceKey) == false))
                return;
            string lImportResourceKey = AIResourceFileKey + "/" + lResourceKey;
            string lValue = AIResource.Value.ToString();
            _dataTable.AddRowValueForCulture(lImportResourceKey, lValue, AIResourceCulture);
        }
        /// <summary>
        /// Returns true at the first prefix the key starts with; an empty list admits nothing,
        /// while an empty prefix admits every key. StartsWith here uses the current culture's
        /// comparison.
        /// </summary>
        private bool IsValidResxKey(string AIResourceKey)
        {
            foreach(string item in _importSetting.ResxPrefixList)
            {
                if (AIResourceKey.StartsWith(item))
                    return true;
            }//for
            return false;
        }
        private void DoExportCallBack()
        {
            // Same bracketing as the import callback: the resolver is active only while
            // ExportInternal runs.
            this.InitAssemblyResolve(this._exportSetting.BaseDirectory);
            try
            {
                this.ExportInternal();
            }
            finally
            {
                this.DeinitAssemblyResolve();
            }//try
        }
        /// <summary>
        /// A null path from CreateSateliteAssembly means the source was not a valid image, and the
        /// export ends silently. A returned path that does not exist on disk raises an exception.
        /// Signing follows only when the source assembly carries a public key.
        /// </summary>
        private void ExportInternal()
        {
            FileInfo lSourceFileInfo = new FileInfo(Path.Combine(_exportSetting.BaseDirectory, _exportSetting.SourceFile));
            if ((lSourceFileInfo.Extension.ToLower() != TResourceHandlerNetRES.Value_ExtensionDLL) && (lSourceFileInfo.Extension.ToLower() != TResourceHandlerNetRES.Value_ExtensionEXE))
                throw new Exception(string.Format(TResourceHandlerNetRES.Exception_ImportFileNoAssembly, _exportSetting.SourceFile));
            bool lAssemblyIsSigned;
            string lTargetFilePath = CreateSateliteAssembly(lSourceFileInfo, out lAssemblyIsSigned);
            if (string.IsNullOrEmpty(lTargetFilePath))
                return;
            if (!File.Exists(lTargetFilePath))
                throw new Exception(TResourceHandlerNetRES.Exception_TargetAssemblyNotExist);
            //If the target assembly is not signed, there is no need to sign it.
            if (lAssemblyIsSigned == false)
                return;
            this.SignTargetAssembly(lTargetFilePath);
        }
        /// <summary>
        /// Loads the source, then defines a dynamic assembly in TargetDirectory named after the
        /// source, with the resource suffix and the target culture. Every matching manifest
        /// resource is rewritten into one module, the assembly is saved, and the method returns
        /// TargetDirectory combined with the file name. AOAssemblyIsSigned is cleared first so it
        /// has a value on the BadImageFormatException path, which returns null.
        /// </summary>
        private string CreateSateliteAssembly(FileInfo AISourceFile, out bool AOAssemblyIsSigned)
        {
            AOAssemblyIsSigned = false;
            try
            {
                Assembly lSourceAssembly = Assembly.LoadFrom(AISourceFile.FullName);
                if (lSourceAssembly == null)
                    throw new Exception(string.Format(TResourceHandlerNetRES.Exception_AssemblyIsNull, _exportSetting.SourceFile));
                AOAssemblyIsSigned = this.IsAssemblySigned(lSourceAssembly);
                AssemblyName lExportAssemblyName = this.CreateExportAssembylName(lSourceAssembly, _exportSetting);
                // GetAssemblyKey strips the suffix that CreateExportAssembylName appended, so this
                // key equals the one import produced from the main assembly.
                string lAssemblyKey = this.GetAssemblyKey(AISourceFile, lExportAssemblyName, _exportSetting.BaseDirectory);
                AssemblyBuilder lAssemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(lExportAssemblyName, AssemblyBuilderAccess.RunAndSave, _exportSetting.TargetDirectory);
                // CreateModuleBuilder gives its module the same file name, so the module is stored
                // in the file written by Save.
                string lResult = lExportAssemblyName.Name + TResourceHandlerNetRES.Value_ExtensionDLL;
                try
                {
                    ModuleBuilder lModuleBuilder = this.CreateModuleBuilder(lAssemblyBuilder, lExportAssemblyName.Name);
                    foreach (string item in lSourceAssembly.GetManifestResourceNames())
                    {
                        if (Path.GetExtension(item).ToLower() != TResourceHandlerNetRES.Value_ExtensionResource)
                            continue;
                        this.WriteAssemblyResource(lSourceAssembly, item, lModuleBuilder, lAssemblyKey);
                    }//for
                }
                finally
                {
                    // Save runs in finally, so the file is written even when resource copying
                    // throws, before that exception moves on.
                    lAssemblyBuilder.Save(lResult);
                }//try
                string lResultPath = Path.Combine(_exportSetting.TargetDirectory, lResult);
                return lResultPath;
            }
            catch (BadImageFormatException)
            {
                //Do nothing
            }//try
            return null;
        }
        private bool IsAssemblySigned(Assembly AIAssembly)
        {
            AssemblyName lSourceAssemblyName = AIAssembly.GetName();
            // The source counts as signed when its name carries a non-empty public key.
            byte[] lKeyPair = lSourceAssemblyName.GetPublicKey();
            return (lKeyPair.Length > 0);
        }
        private AssemblyName CreateExportAssembylName(Assembly AISource, TResourceSettingNetExport AISetting)
        {
            AssemblyName lSourceAssemblyName = AISource.GetName();
            // The suffix is appended only when it is missing. The culture becomes the export
            // target culture, while version and public key stay as in the source.
            if (Path.GetExtension(lSourceAssemblyName.Name) != TResourceHandlerNetRES.Value_ExtensionResource)
                lSourceAssemblyName.Name += TResourceHandlerNetRES.Value_ExtensionResource;
            lSourceAssemblyName.CultureInfo = AISetting.TargetCulture;
            return lSourceAssemblyName;
        }
        private ModuleBuilder CreateModuleBuilder(AssemblyBuilder AIAssemblyBuilder, string AIAssemblyName)
        {
            //Create satellite assembly module
            string lModuleName = string.Format(CultureInfo.InvariantCulture, TResourceHandlerNetRES.Value_ModuleLocalName, Path.GetFileNameWithoutExtension(AIAssemblyName), _exportSetting.TargetCulture.Name);
            ModuleBuilder lResult = AIAssemblyBuilder.DefineDynamicModule(lModuleName, AIAssemblyName + TResourceHandlerNetRES.Value_ExtensionDLL);
            return lResult;
        }
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        private void WriteAssemblyResource(Assembly AISourceAssembly, string AIResourceName, ModuleBuilder AIModuleBuilder, string AIAssemblyKey)
        {
            // Uses the same neutral key prefix as ReadAssemblyResource, so translations imported
            // from this resource are found again.
            string lNeutralAssemblyKey = AIAssemblyKey + "/" + this.GetNeutralResourceName(AIResourceName);
            ResourceReader lReader = new ResourceReader(AISourceAssembly.GetManifestResourceStream(AIResourceName));
            try
            {
                string lExportResourceName = this.GetCultureSpecificExportResourceName(AIResourceName);
                // The resource is public and named for the target culture, with the original
                // resource name passed as its description.
                IResourceWriter lWriter = AIModuleBuilder.DefineResource(lExportResourceName, AIResourceName, ResourceAttributes.Public);
                IDictionaryEnumerator lIterator = lReader.GetEnumerator();
                while (lIterator.MoveNext())
                { 
                    try
                    {
                        // Stream values are regenerated as BAML into a fresh memory stream, and
                        // other values go through WriteResxResource; a failure in one entry goes
                        // to the policy and the loop continues.
                        if (lIterator.Value is UnmanagedMemoryStream)
                        {
                            Stream lTargetStream = new MemoryStream();
                            this.GenerateExportBamlStream(lIterator, lNeutralAssemblyKey, lTargetStream);
                            // Stream resources whose key lacks the BAML extension also leave the
                            // stream empty, since GenerateExportBamlStream returns early, so they
                            // are left out of the satellite.
                            if (lTargetStream.Length < 1)
                                continue; //Somehow UpdateBaml() was not able to export resources so this stream is invalid.
                            lWriter.AddResource(lIterator.Key.ToString(), lTargetStream);
                        }
                        else
                            this.WriteResxResource(lIterator, lNeutralAssemblyKey, lWriter);
                    }
                    catch (Exception eError)
                    {
                        TExceptionPolicy.HandleException(eError, TResourceHandlerNetRES.Exception_PolicyName);
                    }//try
                }//while
            }
			finally
			{
				lReader.Close();
			}//try
        }
        /// <summary>
        /// Removes a culture segment that sits just before the resource extension. For A.B.de
        /// followed by the extension, the text between the previous dot and the extension is de; if
        /// that builds a CultureInfo, the .de segment is removed, giving A.B plus the extension. A
        /// name without the extension, without an earlier dot, or whose segment fails to build a
        /// culture comes back unchanged.
        /// </summary>
        private string GetNeutralResourceName(string AIOriginalResourceName)
        {
            int lExtensionSeparatorIndex = AIOriginalResourceName.LastIndexOf(TResourceHandlerNetRES.Value_ExtensionResource);
            if (lExtensionSeparatorIndex < 0)
                return AIOriginalResourceName;
            int lCultureNameStart = AIOriginalResourceName.LastIndexOf('.', lExtensionSeparatorIndex - 1);
            if (lCultureNameStart < 0)
                return AIOriginalResourceName;
            if ((lExtensionSeparatorIndex - lCultureNameStart) < 0)
                return AIOriginalResourceName;
            string lCultureName = AIOriginalResourceName.Substring(lCultureNameStart + 1, lExtensionSeparatorIndex - lCultureNameStart - 1);
            if (!this.IsCultureNameValid(lCultureName))
                return AIOriginalResourceName;
            string lNeutralResourceName = AIOriginalResourceName.Remove(lCultureNameStart, lExtensionSeparatorIndex - lCultureNameStart);
            return lNeutralResourceName;
        }
        /// <summary>
        /// Any name the CultureInfo constructor accepts counts as valid, and the ArgumentException
        /// it raises is turned into false. An empty segment builds the invariant culture and so
        /// also counts as valid.
        /// </summary>
        private bool IsCultureNameValid(string AICultureName)
        {
            try
            {
                CultureInfo lResult = new CultureInfo(AICultureName);
                if (lResult == null)
                    return false;
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }//try
        }
        /// <summary>
        /// Inserts the target culture name before the extension. Example: A.B.x with target fr-FR
        /// becomes A.B.fr-FR.x, because ChangeExtension replaces .x with fr-FR and the extension is
        /// appended again.
        /// </summary>
        private string GetCultureSpecificExportResourceName(string AINeutralResourceName)
        {
            string lExtension = Path.GetExtension(AINeutralResourceName);
            string lCultureName = _exportSetting.TargetCulture.Name;
            string lCultureSpecificName = Path.ChangeExtension(AINeutralResourceName, lCultureName);
            string lResult = lCultureSpecificName + lExtension;
            return lResult;
        }
        /// <summary>
        /// Rewrites a BAML resource for the target culture: each localizable element gets the
        /// exported value for its key and is collected into a new dictionary, which UpdateBaml
        /// writes into AITargetStream. Keys not ending in the BAML extension return before anything
        /// is written, leaving the stream empty. An element whose lookup or validation throws goes
        /// to the policy and is left out of the dictionary.
        /// </summary>
        private void GenerateExportBamlStream(IDictionaryEnumerator AIResource, string AIResourceFileKey, Stream AITargetStream)
        {
            string lResourceKey = AIResource.Key.ToString();
            if (string.IsNullOrEmpty(lResourceKey))
                return;
            if (!lResourceKey.ToLower().EndsWith(TResourceHandlerNetRES.Value_ExtensionBAML))
                return;
            BamlLocalizer lLocalizer = new BamlLocalizer(AIResource.Value as UnmanagedMemoryStream);
            BamlLocalizationDictionary lCurrentLocalizeDictionary = lLocalizer.ExtractResources();
            BamlLocalizationDictionary lCultureSpecificLocalizeDictionary = new BamlLocalizationDictionary();
            BamlLocalizationDictionaryEnumerator lIterator = lCurrentLocalizeDictionary.GetEnumerator();
            while (lIterator.MoveNext())
            {
                DictionaryEntry lEntry = lIterator.Current;
                try
                {
                    BamlLocalizableResourceKey lEntryKey = lEntry.Key as BamlLocalizableResourceKey;
                    BamlLocalizableResource lEntryValue = lEntry.Value as BamlLocalizableResource;
                    string lBamlResourceKey = this.BuildBamlResourceEntryKey(AIResourceFileKey, lResourceKey, lEntryKey);
                    // The translation is looked up for the export target culture under the same
                    // key shape that import stored.
                    string lTranslatedValue = _dataTable.GetRowValueForCulture(lBamlResourceKey, _exportSetting.TargetCulture);
                    string lExportedValue = this.GetExportValue(lEntryValue.Content, lTranslatedValue, lBamlResourceKey);
                    lEntryValue.Content = lExportedValue;
                    lCultureSpecificLocalizeDictionary.Add(lEntryKey, lEntryValue);
                }
                catch (Exception eError)
                {
                    TExceptionPolicy.HandleException(eError, TResourceHandlerNetRES.Exception_PolicyName);
                }//try
            }//while
            lLocalizer.UpdateBaml(AITargetStream, lCultureSpecificLocalizeDictionary);
        }
        /// <summary>
        /// Only string values are translated; any other value is written back unchanged. The lookup
        /// key is file key/entry name, matching ReadResxResource, while the plain entry name is the
        /// written key and appears in error messages.
        /// </summary>
        private void WriteResxResource(IDictionaryEnumerator AIResource, string AIResourceFileKey, IResourceWriter AIWriter)
        {
            string lResourceKey = AIResource.Key.ToString();
            if (string.IsNullOrEmpty(lResourceKey))
                return;
            string lKeyToCompare = AIResourceFileKey + "/" + lResourceKey;
            string lTranslatedValue = _dataTable.GetRowValueForCulture(lKeyToCompare, _exportSetting.TargetCulture);
            string lExportedValue = this.GetExportValue(AIResource.Value as string, lTranslatedValue, lResourceKey);
            AIWriter.AddResource(lResourceKey, (AIResource.Value is string) ? lExportedValue : AIResource.Value);
        }
        /// <summary>
        /// Signing is skipped without error when either the key file or the tool path setting is
        /// empty. When both are set, a missing file throws outside the try below, so Export's
        /// policy handler receives it. The tool runs in the target's directory with
        /// Value_SNArguments formatted from the target path and key file, and a non-zero exit code
        /// is reported through the policy.
        /// </summary>
        private void SignTargetAssembly(string AITargetAssemblyPath)
        {
            if (string.IsNullOrEmpty(_exportSetting.SignKeyFile))
                return;
            if (string.IsNullOrEmpty(_exportSetting.PathToSN))
                return;
            if (!File.Exists(_exportSetting.SignKeyFile))
                throw new Exception(string.Format(TResourceHandlerNetRES.Exception_SignKeyNotFound, _exportSetting.SignKeyFile.NullAsEmpty()));
            if (!File.Exists(_exportSetting.PathToSN))
                throw new Exception(string.Format(TResourceHandlerNetRES.Exception_SNToolNotFound, _exportSetting.PathToSN.NullAsEmpty()));
            try
            {
                ProcessStartInfo lStartInfo = new ProcessStartInfo(_exportSetting.PathToSN);
                lStartInfo.Arguments = string.Format(TResourceHandlerNetRES.Value_SNArguments, AITargetAssemblyPath, _exportSetting.SignKeyFile);
                lStartInfo.WorkingDirectory = Path.GetDirectoryName(AITargetAssemblyPath);
                using (Process lResult = Process.Start(lStartInfo))
                {
                    // Waiting is needed so the exit code can be checked before returning.
                    lResult.WaitForExit();
                    if (lResult.ExitCode != 0)
                        throw new Exception(string.Format(TResourceHandlerNetRES.Exception_SNFailed, lResult.ExitCode, AITargetAssemblyPath));
                }
            }
            catch (Exception eError)
            {
                TExceptionPolicy.HandleException(eError, TResourceHandlerNetRES.Exception_PolicyName);
            }//try
        }
        /// <summary>
        /// Each callback starts with an empty cache and its own base directory.
        /// </summary>
        private void InitAssemblyResolve(string AIBaseDirectory)
        {
            this._loadedAssemblys = new Dictionary<string, Assembly>();
            this._baseDirectory = AIBaseDirectory;
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        private void DeinitAssemblyResolve()
        {
            // Removing a new delegate for the same instance and method unsubscribes the handler
            // added in InitAssemblyResolve, because delegates compare by target and method.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            this._loadedAssemblys = null;
        }
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                string lAssemblyName = this.GetAssemblyName(args.Name);
                if (this._loadedAssemblys.ContainsKey(lAssemblyName))
                    return this._loadedAssemblys[lAssemblyName];
                List<string> lFileCollection = new List<string>();
                lFileCollection.AddRange(Directory.GetFiles(this._baseDirectory, "*" + lAssemblyName + "*", SearchOption.AllDirectories));
                foreach (string file in lFileCollection)
                {
                    try
                    {
                        Assembly lAssembly = Assembly.LoadFile(file);
                        if (lAssembly == null)
                            continue;
                        AssemblyName lCurrentAssemblyName = lAssembly.GetName();
                        if (lCurrentAssemblyName == null)
                            continue;
                        // The first assembly cached under a simple name is kept; later files with
                        // the same simple name are skipped after loading.
                        if (this._loadedAssemblys.ContainsKey(lCurrentAssemblyName.Name))
                            continue;
                        this._loadedAssemblys.Add(lCurrentAssemblyName.Name, lAssembly);
                        if (this._loadedAssemblys.ContainsKey(lAssemblyName))
                            return this._loadedAssemblys[lAssemblyName];
                    }
                    catch (Exception eError)
                    {
                        TExceptionPolicy.HandleException(eError, TResourceHandlerNetRES.Exception_PolicyName);
                    }//try
                }//for
            }
            catch (Exception eError)
            {
                TExceptionPolicy.HandleException(eError, TResourceHandlerNetRES.Exception_PolicyName);
            }//try
            return null;
        }
        private string GetAssemblyName(string AIAssemblyQualifiedName)
        {
            if (!AIAssemblyQualifiedName.Contains(","))
                return AIAssemblyQualifiedName;
            string[] lAttributes = AIAssemblyQualifiedName.Split(',');
            if (lAttributes == null || lAttributes.Length < 1)
                return AIAssemblyQualifiedName;
            if (string.IsNullOrEmpty(lAttributes[0]))
                return AIAssemblyQualifiedName;
            return lAttributes[0];
        }
        /// <summary>
        /// Picks the value to write. An empty translation keeps the original unless
        /// ExportEmptyStrings is set, and an empty original takes the translation. Otherwise the
        /// translation is used unless it references more consecutive placeholders than the
        /// original, in which case an exception names the key. Example: original Hi {0} and
        /// translation Hallo {0} {1} count 1 and 2, so it throws.
        /// </summary>
        private string GetExportValue(string AIOriginal, string AITraslated, string AIResourceKey)
        {
            if (string.IsNullOrEmpty(AITraslated) && (!_exportSetting.ExportEmptyStrings))
                return AIOriginal;
            if (string.IsNullOrEmpty(AIOriginal))
                return AITraslated;
            if (this.GetStringFormatParameterCount(AIOriginal) < this.GetStringFormatParameterCount(AITraslated))
                throw new Exception(string.Format(TResourceHandlerNetRES.Exception_InvalidStringFormat, AIResourceKey));
            return AITraslated;
        }
        private bool ShouldValueExported(string AIOriginal, string AITraslated, string AIResourceKey)
        {
            if (string.IsNullOrEmpty(AITraslated) && (!_exportSetting.ExportEmptyStrings))
                return false;
            if (string.IsNullOrEmpty(AIOriginal))
                return true;
            if (AIOriginal.Equals(AITraslated))
                return false;
            if (this.GetStringFormatParameterCount(AIOriginal) < this.GetStringFormatParameterCount(AITraslated))
                throw new Exception(string.Format(TResourceHandlerNetRES.Exception_InvalidStringFormat, AIResourceKey));
            return true;
        }
        /// <summary>
        /// Counts placeholders {0}, {1} and onward only while they appear consecutively from {0}: a
        /// {0} b {1} gives 2, but a string containing only {1} gives 0. Forms with a format
        /// specifier such as {0:N2} are not matched.
        /// </summary>
        private int GetStringFormatParameterCount(string AIString)
        {
            if (string.IsNullOrEmpty(AIString))
                return 0;
            int lResult = 0;
            while (true)
            {
                if (!(AIString.Contains("{" + lResult + "}")))
                    return lResult;
                ++lResult;
            }//while
        }
    }//TResourceHandlerNet
//------------------------------------------------------------------------------
}//nsBELLATIA.nsFramework.ns35.nsResourceHandling
