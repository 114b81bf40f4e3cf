/*
 * Reflection wrapper that loads an assembly file, lists its classes by name and exposes a chosen
 * class as lists of constructors, fields, properties and methods that can be read, set and
 * invoked. TAssembly loads the file, optionally compares its public key, and hands out TClass
 * objects built from a type found by name. Each TClass creates one TObjectRef and passes it to its
 * TConstructorList, TFieldList and TMethodList, so every TField, TArgument and TMethod of that
 * class works against the same target instance. Field access and method calls need that instance
 * to be set; static methods do not. Failures are mostly logged through ILog and reported as false
 * or null, while conversion and missing-instance errors are thrown as
 * TValueTypeConvertErrorException and TNoObjectConstructedException.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using nsBELLATIA.nsRuntime.nsAssemblyLoader;
using nsXMLLogServer.nsLogEntrys;
using nsXMLLogServer.nsTypes;


namespace nsBELLATIA
{
	namespace nsRuntime
	{
		namespace nsAssemblyLoader
		{
            /// <summary>
            /// Fixed-size, indexable collection of TField wrappers covering both the public fields
            /// and the public properties of one type, all bound to the same TObjectRef.
            /// </summary>
            public class TFieldList
            {
                /// <summary>
                /// Fields first, then properties, in the order the reflection arrays supplied them;
                /// the length never changes after construction.
                /// </summary>
                private TField[] _a_fFields;
                private ILog _i_lLog;

                /// <summary>
                /// All four arguments are required; each null check throws before any wrapper is
                /// built, so a half-filled list never exists.
                /// </summary>
                public TFieldList(FieldInfo[] AFieldsInfo, PropertyInfo[] APropertiesInfo, TObjectRef AObjectRef, ILog ALog)
                {
                    if(AFieldsInfo == null)
                    {
                        throw new TExtArgumentNullException("AFieldsInfo");
                    }

                    if(APropertiesInfo == null)
                    {
                        throw new TExtArgumentNullException("APropertiesInfo");
                    }

                    if(AObjectRef == null)
                    {
                        throw new TExtArgumentNullException("AObjectRef");
                    }

                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }

                    _i_lLog = ALog;
                    // One slot per field plus one per property; for example 2 fields and 3
                    // properties give 5 slots, indices 0 to 4.
                    _a_fFields = new TField[AFieldsInfo.Length + APropertiesInfo.Length];
                    foreach(FieldInfo FieldInfo_Actually in AFieldsInfo)
                    {
                        // The slot is the element's own position in the source array, so field
                        // order matches the order of AFieldsInfo.
                        _a_fFields[Array.IndexOf(AFieldsInfo, FieldInfo_Actually)] = new TField(FieldInfo_Actually, AObjectRef, ALog);
                    }
                    foreach(PropertyInfo PropertyInfo_Actually in APropertiesInfo)
                    {
                        // Properties are offset by the field count; with 2 fields, the property at
                        // index 1 lands in slot 3.
                        _a_fFields[AFieldsInfo.Length + Array.IndexOf(APropertiesInfo, PropertyInfo_Actually)] = new TField(PropertyInfo_Actually, AObjectRef, ALog);
                    }
                }

                /// <summary>
                /// Checks the range explicitly so a bad index raises IndexOutOfRangeException
                /// before the array is touched.
                /// </summary>
                public TField this[Int32 Index]
                {
                    get
                    {
                        if(Index < 0 || Index >= _a_fFields.Length)
                        {
                            throw new IndexOutOfRangeException();
                        }

                        return _a_fFields[Index];
                    }
                }

                public Int32 Count
                {
                    get
                    {
                        return _a_fFields.Length;
                    }
                }

                /// <summary>
                /// Linear search by member name that returns the first match in field-then-property
                /// order, or null after logging an error.
                /// </summary>
                public TField getFieldByName(String AName)
                {
                    // An empty name skips the search and falls through to the error log; a null
                    // name runs the search, matches nothing and ends there as well.
                    if(AName != "")
                    {
                        foreach(TField Field_Actually in _a_fFields)
                        {
                            if(Field_Actually.Name == AName)
                            {
                                return Field_Actually;
                            }
                        }
                    }

                    // Reached only when nothing matched, so a null result always comes with one
                    // logged error entry.
                    _i_lLog.AddLog(new TLogEntry_Internal("Das Feld mit dem Namen [" + AName + "] konnte nicht gefunden werden", TLogTypes.eError));

                    return null;
                }
            }

            /// <summary>
            /// Common base for anything that has a name, a type and a settable value tied to a
            /// target object, shared by fields and method arguments.
            /// </summary>
            public abstract class TBaseAttribute
            {
                /// <summary>
                /// Shared holder of the target instance; derived classes read the object through it
                /// on every access, so a later assignment to Obj is seen at once.
                /// </summary>
                private TObjectRef _orObjectRef;
                private ILog _i_lLog;

                public TBaseAttribute(TObjectRef AObjectRef, ILog ALog)
                {
                    if(AObjectRef == null)
                    {
                        throw new TExtArgumentNullException("AObjectRef");
                    }

                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }

                    _orObjectRef = AObjectRef;
                    _i_lLog = ALog;
                }

                public abstract String Name
                {
                    get;
                }

                /// <summary>
                /// Derived classes decide where the value lives: TField reads and writes the target
                /// object, TArgument keeps its own copy.
                /// </summary>
                public abstract Object Value
                {
                    get;
                    set;
                }

                public abstract Type Type
                {
                    get;
                }

                /// <summary>
                /// Exposed only to derived classes, which check Obj for null before touching the
                /// instance.
                /// </summary>
                protected TObjectRef ObjectRef
                {
                    get
                    {
                        return _orObjectRef;
                    }
                }

                protected ILog lLog
                {
                    get
                    {
                        return _i_lLog;
                    }
                }
            }

            /// <summary>
            /// Wraps either one FieldInfo or one PropertyInfo; exactly one of the two private
            /// members is set, and every accessor picks the field branch first when it is present.
            /// </summary>
            public class TField : TBaseAttribute
            {
                /// <summary>
                /// Set only by the FieldInfo constructor; when it is null, the property branch is
                /// used.
                /// </summary>
                private FieldInfo _fiFieldInfo;
                private PropertyInfo _piPropertyInfo;

                /// <summary>
                /// Field variant; a null FieldInfo throws before the member is stored.
                /// </summary>
                public TField(FieldInfo AFieldInfo, TObjectRef AObjectRef, ILog ALog) : base(AObjectRef, ALog)
                {
                    if(AFieldInfo == null)
                    {
                        throw new TExtArgumentNullException("AFieldInfo");
                    }

                    _fiFieldInfo = AFieldInfo;
                }

                /// <summary>
                /// Property variant; the field member stays null, which is what routes Name, Value
                /// and Type to the property branch.
                /// </summary>
                public TField(PropertyInfo APropertyInfo, TObjectRef AObjectRef, ILog ALog) : base(AObjectRef, ALog)
                {
                    if(APropertyInfo == null)
                    {
                        throw new ArgumentNullException("APropertyInfo");
                    }

                    _piPropertyInfo = APropertyInfo;
                }

                /// <summary>
                /// Returns the declared member name, which is what TFieldList.getFieldByName
                /// compares against.
                /// </summary>
                public override String Name
                {
                    get
                    {
                        if(_fiFieldInfo != null)
                        {
                            return _fiFieldInfo.Name;
                        }
                        return _piPropertyInfo.Name;
                    }
                }

                /// <summary>
                /// Reads go straight to the live instance through reflection, so the returned value
                /// is whatever the object holds at that moment.
                /// </summary>
                public override Object Value
                {
                    get
                    {
                        // Without a constructed object the getter returns null rather than
                        // throwing, which cannot be told apart from a member that really holds
                        // null.
                        if(ObjectRef.Obj == null)
                        {
                            return null;
                        }

                        if(_fiFieldInfo != null)
                        {
                            return _fiFieldInfo.GetValue(ObjectRef.Obj);
                        }

                        // The null index argument means only non-indexed properties can be read
                        // this way.
                        return _piPropertyInfo.GetValue(ObjectRef.Obj, null);
                    }
                    set
                    {
                        // Writing needs a target, so an unset instance throws instead of silently
                        // dropping the value.
                        if(ObjectRef.Obj == null)
                        {
                            throw new TNoObjectConstructedException();
                        }

                        try
                        {
                            if(_fiFieldInfo != null)
                            {
                                // A value already of the field's type is stored as is; anything
                                // else goes through Convert.ChangeType, so the string "42"
                                // assigned to an Int32 field becomes 42.
                                Object OConverted = _fiFieldInfo.FieldType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, _fiFieldInfo.FieldType);
                                _fiFieldInfo.SetValue(ObjectRef.Obj, OConverted);

                            }
                            else
                            {
                                // Same rule as for fields, applied to the property type; the null
                                // index argument again limits this to non-indexed properties.
                                _piPropertyInfo.SetValue(ObjectRef.Obj,_piPropertyInfo.PropertyType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, _piPropertyInfo.PropertyType),null);
                            }
                        }
                        catch(InvalidCastException Exception_Thrown)
                        {
                            // A null assigned to a value-type member, or a value with no
                            // IConvertible route to the target type, ends up here wrapped with the
                            // original as inner exception.
                            throw new TValueTypeConvertErrorException("Der als \"Value\" zugewiesene Wert konnte nicht in den gefordeten Typen(Type) konvertiert werden", Exception_Thrown);
                        }
                        catch(FormatException Exception_Thrown)
                        {
                            // Raised by ChangeType when a string does not parse, for example "abc"
                            // assigned to an Int32 member; it is wrapped the same way as a cast
                            // failure.
                            throw new TValueTypeConvertErrorException("Der als \"Value\" zugewiesene Wert konnte nicht in den gefordeten Typen(Type) konvertiert werden", Exception_Thrown);
                        }
                    }
                }

                /// <summary>
                /// The declared field or property type, used by the setter as the conversion
                /// target.
                /// </summary>
                public override Type Type
                {
                    get
                    {
                        if(_fiFieldInfo != null)
                        {
                            return _fiFieldInfo.FieldType;
                        }
                        return _piPropertyInfo.PropertyType;
                    }
                }
            }

            /// <summary>
            /// Mutable box for the target instance shared by all wrappers of one TClass; null means
            /// no object has been assigned yet.
            /// </summary>
            public class TObjectRef
            {
                private Object _oObj;

                public Object Obj
                {
                    get
                    {
                        return _oObj;
                    }
                    set
                    {
                        _oObj = value;
                    }
                }
            }

            /// <summary>
            /// Fixed-size, indexable collection of TConstructor wrappers, one per ConstructorInfo,
            /// all bound to the shared TObjectRef.
            /// </summary>
            public class TConstructorList
            {
                private TConstructor[] _a_cConstructors;
                private ILog _i_lLog;

                /// <summary>
                /// Null checks run before allocation, so a failed argument leaves nothing partly
                /// built.
                /// </summary>
                public TConstructorList(ConstructorInfo[] AConstructorsInfo, TObjectRef AObjectRef, ILog ALog)
                {
                    if(AConstructorsInfo == null)
                    {
                        throw new TExtArgumentNullException("AConstructorsInfo");
                    }

                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }

                    if(AObjectRef == null)
                    {
                        throw new TExtArgumentNullException("AObjectRef");
                    }

                    _i_lLog = ALog;
                    _a_cConstructors = new TConstructor[AConstructorsInfo.Length];

                    foreach(ConstructorInfo CI_Actually in AConstructorsInfo)
                    {
                        // Position in the source array becomes the list index, keeping the
                        // reflection order.
                        _a_cConstructors[Array.IndexOf(AConstructorsInfo, CI_Actually)] = new TConstructor(CI_Actually, AObjectRef, ALog);
                    }
                }

                public TConstructor this[Int32 Index]
                {
                    get
                    {
                        if(Index < 0 || Index >= _a_cConstructors.Length)
                        {
                            throw new IndexOutOfRangeException();
                        }

                        return _a_cConstructors[Index];
                    }
                }

                public Int32 Count
                {
                    get
                    {
                        return _a_cConstructors.Length;
                    }
                }
            }

            /// <summary>
            /// Thrown when a field write or an instance method call happens while the shared
            /// TObjectRef still holds null.
            /// </summary>
            public class TNoObjectConstructedException : Exception
            {
                public TNoObjectConstructedException() : base("Es wurde noch kein Object erstellt")
                {
                }
            }

            /// <summary>
            /// Fixed-size, indexable collection of TArgument wrappers in declared parameter order,
            /// as used by TMethod when it builds the Invoke argument array.
            /// </summary>
            public class TArgumentList
            {
                private ILog _i_lLog;
                private TArgument[] _a_aArguments;

                /// <summary>
                /// A method with no parameters passes an empty array and yields an empty list; a
                /// null array throws.
                /// </summary>
                public TArgumentList(ParameterInfo[] AParametersInfo, TObjectRef AObjectRef, ILog ALog)
                {
                    if(AParametersInfo == null)
                    {
                        throw new TExtArgumentNullException("AParametersInfo");
                    }

                    if(AObjectRef == null)
                    {
                        throw new TExtArgumentNullException("AObjectRef");
                    }

                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }

                    _i_lLog = ALog;
                    _a_aArguments = new TArgument[AParametersInfo.Length];

                    foreach(ParameterInfo Parameter_Actually in AParametersInfo)
                    {
                        // Slot index equals parameter position, which TMethod.Execute relies on
                        // when it copies values into and back out of the call array.
                        _a_aArguments[Array.IndexOf(AParametersInfo, Parameter_Actually)] = new TArgument(Parameter_Actually, AObjectRef, ALog);
                    }
                }

                public TArgument this[Int32 Index]
                {
                    get
                    {
                        if(Index < 0 || Index >= _a_aArguments.Length)
                        {
                            throw new IndexOutOfRangeException();
                        }
                        return _a_aArguments[Index];
                    }
                }

                public Int32 Count
                {
                    get
                    {
                        return _a_aArguments.Length;
                    }
                }
                /// <summary>
                /// Returns the first argument whose parameter name equals AName, or null after
                /// logging.
                /// </summary>
                public TArgument GetArgumentByName(String AName)
                {
                    // An empty name is never searched; like a failed search it falls through to
                    // the error log and the null result.
                    if(AName != "")
                    {
                        foreach(TArgument Argument_Actually in _a_aArguments)
                        {
                            if(Argument_Actually.Name == AName)
                            {
                                return Argument_Actually;
                            }
                        }
                    }
                    // Logged only when no argument matched.
                    _i_lLog.AddLog(new TLogEntry_Internal("Das Argument mit dem Namen [" + AName + "] konnte nicht gefunden werden", TLogTypes.eError));

                    return null;
                }

            }

            /// <summary>
            /// Base for invocable members: owns the argument list built from the parameter metadata
            /// and shares the target holder and log with derived classes.
            /// </summary>
            public abstract class TBaseMethod
            {
                private TArgumentList _alArgumentList;
                private ILog _i_lLog;
                private TObjectRef _orObjectRef;

                /// <summary>
                /// Derived classes run the member and report success as true; logged failures
                /// return false.
                /// </summary>
                public abstract bool Execute();

                protected ILog Log
                {
                    get
                    {
                        return _i_lLog;
                    }
                }

                protected TObjectRef ObjectRef
                {
                    get
                    {
                        return _orObjectRef;
                    }
                }

                /// <summary>
                /// The parameter array itself is checked by TArgumentList, which throws on null
                /// when the argument list is built at the end.
                /// </summary>
                public TBaseMethod(ParameterInfo[] AParameterInfo, TObjectRef AObjectRef, ILog ALog)
                {
                    if(AObjectRef == null)
                    {
                        throw new TExtArgumentNullException("AObjectRef");
                    }

                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }

                    _i_lLog = ALog;
                    _orObjectRef = AObjectRef;
                    // Arguments get the same TObjectRef and log, although TArgument itself keeps
                    // its value locally.
                    _alArgumentList = new TArgumentList(AParameterInfo, AObjectRef, ALog);
                }

                public TArgumentList ArgumentList
                {
                    get
                    {
                        return _alArgumentList;
                    }
                }
            }

            /// <summary>
            /// Signals that a value could not be cast or converted to a field, property or
            /// parameter type; the inner exception, when given, holds the conversion error.
            /// </summary>
            public class TValueTypeConvertErrorException : Exception
            {
                public TValueTypeConvertErrorException()
                    : base()
                {
                }

                public TValueTypeConvertErrorException(String AMessage)
                    : base(AMessage)
                {
                }

                public TValueTypeConvertErrorException(String AMessage, Exception AInnerException)
                    : base(AMessage, AInnerException)
                {
                }
            }

            /// <summary>
            /// ArgumentNullException subtype used by most null checks here; callers catching
            /// ArgumentNullException also catch it.
            /// </summary>
            public class TExtArgumentNullException : ArgumentNullException
            {
                public TExtArgumentNullException()
                    : base()
                {
                }

                public TExtArgumentNullException(String AParamName)
                    : base(AParamName)
                {
                }

                public TExtArgumentNullException(String AParamName, String AMessage)
                    : base(AParamName, AMessage)
                {
                }
            }

            /// <summary>
            /// Read-only view over an array of types that exposes only their short names by index.
            /// </summary>
            public class TClassNameList
            {
                private ILog _i_lLog;
                private Type[] _tClassTypes;

                /// <summary>
                /// Keeps the given array as is; TAssembly passes a fresh array of class types only.
                /// </summary>
                public TClassNameList(Type[] ATypes, ILog ALog)
                {
                    if(ATypes == null)
                    {
                        throw new TExtArgumentNullException("ATypes");
                    }

                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }

                    _tClassTypes = ATypes;
                    _i_lLog = ALog;
                }

                /// <summary>
                /// Returns Type.Name without namespace, so two classes of the same name in
                /// different namespaces show up as equal strings.
                /// </summary>
                public String this[Int32 Index]
                {
                    get
                    {
                        if(Index < 0 || Index >= _tClassTypes.Length)
                        {
                            throw new IndexOutOfRangeException();
                        }

                        return _tClassTypes[Index].Name;
                    }
                }

                public Int32 Count
                {
                    get
                    {
                        return _tClassTypes.Length;
                    }
                }
            }

            /// <summary>
            /// Loads one assembly file, keeps it as the current assembly and creates TClass
            /// wrappers for its types by short name.
            /// </summary>
            public class TAssembly
            {
                private ILog _i_lLog;
                /// <summary>
                /// Null until a load reaches FillClassNameList; after that it holds either the
                /// class list or an empty list if type loading failed.
                /// </summary>
                private TClassNameList _clClassNameList;
                /// <summary>
                /// The currently loaded assembly; null before any load and reset to null when the
                /// public key check fails.
                /// </summary>
                private Assembly _aLoadedAssembly;
                /// <summary>
                /// Holds the path of the last file that LoadAssemblyInternal opened successfully.
                /// </summary>
                private String _sFileName = string.Empty;

                /// <summary>
                /// Builds the class name list from the loaded assembly and returns true; on any
                /// failure it logs, installs an empty list and returns false.
                /// </summary>
                private bool FillClassNameList()
                {
                    Type[] ArrayOfTypes;
                    ArrayList ClassList;
                    Type[] TypeArray;

                    try
                    {
                        // GetTypes can throw, for example ReflectionTypeLoadException when a
                        // dependency cannot be resolved; the catch below covers that.
                        ArrayOfTypes = _aLoadedAssembly.GetTypes();
                        ClassList = new ArrayList();
                        foreach(Type Type_Actually in ArrayOfTypes)
                        {
                            // Only classes are kept, so interfaces, structs and enums are left out
                            // of the name list; GetNewClass still searches all types.
                            if(Type_Actually.IsClass)
                            {
                                ClassList.Add(Type_Actually);
                            }
                        }

                        // ArrayList.ToArray with an element type gives a typed array that can be
                        // cast to Type[].
                        TypeArray = (Type[])ClassList.ToArray(typeof(Type));
                        _clClassNameList = new TClassNameList(TypeArray, _i_lLog);
                        return true;
                    }
                    catch(Exception Exception_Thrown)
                    {
                        // The entry is built with format arguments: the exception text and the
                        // assembly full name fill the two placeholders.
                        _i_lLog.AddLog(new TLogEntry_Internal("Fehler [{0}] bei laden der Typen von Assembly [{1}]", TLogTypes.eError, Exception_Thrown.ToString(), _aLoadedAssembly.FullName));
                    }
                    // Reached only from the catch, so ClassNameList is never null after a load
                    // that got this far.
                    _clClassNameList = new TClassNameList(new Type[]{}, _i_lLog);
                    return false;
                }

                /// <summary>
                /// Loads the file into _aLoadedAssembly and records its path; every expected load
                /// error is logged and turned into false.
                /// </summary>
                private bool LoadAssemblyInternal(string AAssemblyNamePath, Evidence AEvidence)
                {
                    try
                    {
                        // Assembly.LoadFile with an Evidence argument loads the file at the given
                        // path; the path and evidence are passed through unchanged.
                        _aLoadedAssembly = Assembly.LoadFile(AAssemblyNamePath, AEvidence);
                        // Stored only after a successful load, so a failed load keeps the previous
                        // file name.
                        _sFileName = AAssemblyNamePath;      
                        return true;

                    }
                    catch(ArgumentNullException Exception_Thrown)
                    {
                        // ArgumentNullException has to be caught before ArgumentException further
                        // down, since it derives from it and would otherwise be handled by that
                        // later block.
                        _i_lLog.AddLog(new TLogEntry_Internal("Der übergebene Parameter (AAssemblyNamePath) darf nicht null sein [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                    catch(FileNotFoundException Exception_Thrown)
                    {
                        // A missing file ends up here; the path and the framework message are both
                        // logged.
                        _i_lLog.AddLog(new TLogEntry_Internal("Die Datei des Assemblies [" + AAssemblyNamePath.ToString() + "] konnte nicht gefunden werden [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                    catch(BadImageFormatException Exception_Thrown)
                    {
                        // Raised when the file exists but is not a valid assembly image.
                        _i_lLog.AddLog(new TLogEntry_Internal("Die Datei [" + AAssemblyNamePath.ToString() + "] ist kein gültiges Assembly [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                    catch(System.Security.SecurityException Exception_Thrown)
                    {
                        // Lack of permission for the file is logged and turned into false like the
                        // other load errors.
                        _i_lLog.AddLog(new TLogEntry_Internal("Für die Datei des Assemblies [" + AAssemblyNamePath.ToString() + "] besteht keine Zugriffsberechtigung [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    } 
                    catch(PathTooLongException Exception_Thrown)
                    {
                        // PathTooLongException derives from IOException and gets its own catch so
                        // its message is kept apart from other IO errors.
                        _i_lLog.AddLog(new TLogEntry_Internal("Die Assemblie [" + AAssemblyNamePath.ToString() + "] wurde zweimal mit zwei unterschiedlichen Beweisen geladen, oder der Assemblyname ist länger als MAX_PATH-Zeichen [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                    catch(ArgumentException Exception_Thrown)
                    {
                        // Catches the remaining ArgumentException cases after the more specific
                        // null case above; other exception types are not caught and propagate to
                        // the caller.
                        _i_lLog.AddLog(new TLogEntry_Internal("Das Argument (AAssemblyNamePath) ist eine leere Zeichenfolge [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                }

                /// <summary>
                /// Compares the expected public key byte by byte with the one in the loaded
                /// assembly's name.
                /// </summary>
                private bool CheckPublicKey(byte[] APublicKey)
                {
                    // A null expected key turns the check off and accepts any assembly.
                    if(APublicKey == null)
                    {
                        return true;
                    }

                    byte[] BPublicKeyActually = null;

                    try
                    {
                        // Any exception while reading the key leaves the actual key null, which
                        // the next check treats as a mismatch.
                        BPublicKeyActually = _aLoadedAssembly.GetName().GetPublicKey();
                    }
                    catch(Exception)
                    {
                        //Do nothing
                    }

                    // An expected key against an assembly with no readable key is a mismatch.
                    if(BPublicKeyActually == null)
                    {
                        return false;
                    }

                    // Different lengths cannot match, so this returns before the byte loop and the
                    // loop never indexes past the shorter array.
                    if(APublicKey.Length != BPublicKeyActually.Length)
                    {
                        return false;
                    }

                    // Stops at the first differing byte; true is reached only when all bytes are
                    // equal.
                    for(int ICounter = 0; ICounter < APublicKey.Length; ++ICounter)
                    {
                        if(APublicKey[ICounter] != BPublicKeyActually[ICounter])
                        {
                            return false;
                        }
                    }

                    return true;
                }

                /// <summary>
                /// The log is the only dependency; nothing is loaded until LoadAssembly is called.
                /// </summary>
                public TAssembly(ILog ALog)
                {
                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }
                    _i_lLog = ALog;
                }

                /// <summary>
                /// Loads, then checks the key, then builds the class list; each step runs only if
                /// the previous one succeeded.
                /// </summary>
                public bool LoadAssembly(string AAssemblyNamePath, byte[] APublicKey, Evidence AEvidence)
                {
                    // A failure already logged its cause inside LoadAssemblyInternal; this adds a
                    // second, general entry.
                    if(LoadAssemblyInternal(AAssemblyNamePath, AEvidence) == false)
                    {
                        _i_lLog.AddLog(new TLogEntry_Internal("Assembly [" + AAssemblyNamePath + "] konnte aus unbekannten Gründen nicht geladen werden", TLogTypes.eError));
                        return false;
                    }

                    // A null APublicKey always passes here.
                    if(CheckPublicKey(APublicKey) == false)
                    {
                        _i_lLog.AddLog(new TLogEntry_Internal("Assembly [" + AAssemblyNamePath + "] konnte wegen ungültigen Public-Key nicht geladen werden", TLogTypes.eError));
                        // Drops the assembly so GetNewClass refuses to work with it, while
                        // FileName still holds the path stored during loading.
                        _aLoadedAssembly = null;
                        return false;
                    }

                    // The result of loading the types decides the return value, so a loaded
                    // assembly whose types cannot be read still gives false.
                    return FillClassNameList();

                }

                /// <summary>
                /// Same sequence without the public key step.
                /// </summary>
                public bool LoadAssembly(string AAssemblyNamePath, Evidence AEvidence)
                {
                    if(LoadAssemblyInternal(AAssemblyNamePath, AEvidence) == false)
                    {
                        _i_lLog.AddLog(new TLogEntry_Internal("Assembly [" + AAssemblyNamePath.ToString() + "] konnte aus unbekannten Gründen nicht geladen werden", TLogTypes.eError));
                        return false;
                    }

                    return FillClassNameList();
                }

                /// <summary>
                /// Finds a type in the loaded assembly by short name and wraps it in a new TClass,
                /// or returns null after logging.
                /// </summary>
                public TClass GetNewClass(String AClassName)
                {
                    // Covers both the never-loaded case and an assembly dropped by a failed key
                    // check.
                    if(_aLoadedAssembly == null)
                    {
                        _i_lLog.AddLog(new TLogEntry_Internal("Es ist kein Assembly geladen", TLogTypes.eError));
                        return null;
                    }

                    Type tTypeToLoad = null;

                    // Reads the types again instead of using the class name list, so this also
                    // finds non-class types.
                    Type[] tTypes = _aLoadedAssembly.GetTypes();

                    // The loop never breaks, so when several types share a short name the last one
                    // in GetTypes order is used.
                    foreach(Type tType_Actually in tTypes)
                    {
                        if(tType_Actually.Name == AClassName)
                        {
                            tTypeToLoad = tType_Actually;
                        }
                    }
                
                    // A name with no matching type, including null, ends with a log entry and a
                    // null result.
                    if(tTypeToLoad == null)
                    {
                        _i_lLog.AddLog(new TLogEntry_Internal("Es wurde keine Klasse mit dem übergebenen Namen [" + AClassName + "] in dem gerade geladenen Assembly [" + _aLoadedAssembly.ToString() + "] gefunden", TLogTypes.eError));
                        return null;
                    }

                    try
                    {
                        // The new TClass gets its own TObjectRef, so every call returns an
                        // independent wrapper with no instance yet.
                        return new TClass(tTypeToLoad, _i_lLog);
                    }
                    catch(Exception Exception_Thrown)
                    {
                        // Logged as a warning and then thrown again, so the caller still sees the
                        // exception.
                        _i_lLog.AddLog(new TLogEntry_Internal("Beim Laden der Klasse mit dem übergebenen Namen [" + AClassName + "] ist folgende Ausnahme aufgetreten [" + Exception_Thrown.ToString() + "]", TLogTypes.eWarn));
                        throw Exception_Thrown;
                    }
                }

                /// <summary>
                /// Null before any load reaches FillClassNameList.
                /// </summary>
                public TClassNameList ClassNameList
                {
                    get
                    {
                        return _clClassNameList;
                    }
                }

                /// <summary>
                /// Needs a loaded assembly, since it reads FullName straight from the current
                /// assembly.
                /// </summary>
                public String Name
                {
                    get
                    {
                        return _aLoadedAssembly.FullName;
                    }
                }

                /// <summary>
                /// Empty until the first successful load.
                /// </summary>
                public String FileName 
                {
                    get
                    {
                        return _sFileName;
                    }
                }
            }

            /// <summary>
            /// Wraps one method parameter and holds the value to pass on the next call, checked
            /// against the parameter type on assignment.
            /// </summary>
            public class TArgument : TBaseAttribute
            {
                private ParameterInfo _piParaInfo;
                /// <summary>
                /// Kept locally rather than on the target object; TMethod.Execute reads it before
                /// the call and writes by-ref results back into it afterwards.
                /// </summary>
                private Object _oValue;

                /// <summary>
                /// Stores AValue when it already fits the parameter type; otherwise converts it if
                /// AValueConvert is true, or throws.
                /// </summary>
                private void SetValue(Object AValue, Boolean AValueConvert)
                {
                    Type typeMustValue = _piParaInfo.ParameterType;

                    // For ref and out parameters ParameterType is the by-reference form such as
                    // Int32&, so the element type Int32 is used for the checks.
                    if(typeMustValue.IsByRef)
                    {
                        typeMustValue = _piParaInfo.ParameterType.GetElementType(); 
                    }

                    // Accepts an instance of the type, or null when the type is a reference type
                    // or a Nullable<T>; null for a plain Int32 goes to the conversion branch.
                    if(typeMustValue.IsInstanceOfType(AValue) || (AValue == null && (!typeMustValue.IsValueType || Nullable.GetUnderlyingType(typeMustValue) != null)))
                    {
                        _oValue = AValue;
                    }
                    else
                    {
                        // Only SetValueWithCast takes this branch; the Value setter passes false
                        // and never converts.
                        if(AValueConvert)
                        {
                            Object OConverted = null;

                            try
                            {
                                // For example the string "7" becomes Int32 7; a FormatException or
                                // OverflowException from ChangeType is not caught here and reaches
                                // the caller.
                                OConverted = Convert.ChangeType(AValue, typeMustValue);
                            }
                            catch(InvalidCastException)
                            {
                                //Do nothing
                            }

                            // A null result means the cast failed above, since a non-null input
                            // never converts to null.
                            if(OConverted != null)
                            {
                                _oValue = OConverted;
                            }
                            else
                            {
                                throw new TValueTypeConvertErrorException("Der Type des Values konnte nicht in den gefordeten Typen(Type) [" + _piParaInfo.ParameterType.ToString() + "] konvertiert werden");
                            }
                        }
                        else
                        {
                            // Plain assignment through Value refuses anything that is not already
                            // of the parameter type.
                            throw new TValueTypeConvertErrorException("Der Type des Values konnte nicht in den gefordeten Typen(Type) [" + _piParaInfo.ParameterType.ToString() + "] gecastet werden");
                        }
                    }
                }

                public TArgument(ParameterInfo AParameterInfo, TObjectRef AObjectRef, ILog ALog) : base(AObjectRef, ALog)
                {
                    if(AParameterInfo == null)
                    {
                        throw new TExtArgumentNullException("AParameterInfo");
                    }

                    // DefaultValue is DBNull.Value for parameters without a default, so such
                    // arguments hold DBNull until set and Invoke then gets DBNull.
                    _piParaInfo = AParameterInfo;

                    //Wird im ausgehenden Fall überschrieben
                    _oValue = AParameterInfo.DefaultValue;
                }

                /// <summary>
                /// Conversion-enabled assignment, for example passing the string "42" for an Int32
                /// parameter.
                /// </summary>
                public void SetValueWithCast(Object AValue)
                {
                    SetValue(AValue, true);
                }

                public override String Name
                {
                    get
                    {
                        return _piParaInfo.Name;
                    }
                }

                /// <summary>
                /// Returns the stored value, which after Execute holds any by-ref result.
                /// </summary>
                public override Object Value
                {
                    get
                    {
                        return _oValue;
                    }
                    // Strict assignment: mismatched types throw instead of being converted.
                    set
                    {
                        SetValue(value, false);
                    }
                }

                /// <summary>
                /// Returns the declared type as is, including the by-reference form for ref and out
                /// parameters.
                /// </summary>
                public override Type Type
                {
                    get
                    {
                        return _piParaInfo.ParameterType;
                    }
                }

                /// <summary>
                /// Reports the metadata In flag; ordinary C# parameters without attributes usually
                /// have it false.
                /// </summary>
                public Boolean IsModifier_In
                {
                    get
                    {
                        return _piParaInfo.IsIn;
                    }
                }

                public Boolean IsModifier_Out
                {
                    get
                    {
                        return _piParaInfo.IsOut;
                    }
                }
            }

            /// <summary>
            /// Wraps one MethodInfo and invokes it against the shared target, passing the current
            /// argument values and keeping the return value.
            /// </summary>
            public class TMethod : TBaseMethod
            {
                /// <summary>
                /// Holds the return value of the last successful Execute, null for void methods or
                /// before any call.
                /// </summary>
                private Object _oResult;
                private MethodInfo _miMethodInfo;

                /// <summary>
                /// The base constructor receives this method's parameters, so the argument list
                /// mirrors the signature in declared order.
                /// </summary>
                public TMethod(MethodInfo AMethodInfo, TObjectRef AObjectRef, ILog ALog) : base(AMethodInfo.GetParameters(), AObjectRef, ALog)
                {
                    if(AMethodInfo == null)
                    {
                        throw new TExtArgumentNullException("AMethodInfo");
                    }

                    _miMethodInfo = AMethodInfo;
                }

                public Object Result
                {
                    get
                    {
                        return _oResult;
                    }
                }

                public String Name
                {
                    get
                    {
                        return _miMethodInfo.Name;
                    }
                }

                /// <summary>
                /// Builds the argument array from the argument list, invokes the method and copies
                /// the possibly changed array entries back into the list.
                /// </summary>
                public override bool Execute()
                {
                    Int32 IParameterCount = ArgumentList.Count;
                    Object[] AParameters = new Object[IParameterCount];

                    // Index order equals parameter order because TArgumentList keeps the
                    // reflection order.
                    for(Int32 ICounter = 0; ICounter < IParameterCount; ++ICounter)
                    {
                        AParameters[ICounter] = ArgumentList[ICounter].Value;
                    }

                    // Only instance methods need the target; a static method is invoked with
                    // whatever Obj holds, which reflection ignores.
                    if(!_miMethodInfo.IsStatic)
                    {
                        if(ObjectRef.Obj == null)
                        {
                            throw new TNoObjectConstructedException();
                        }
                    }

                    try
                    {
                        // An exception thrown inside the called method arrives as
                        // TargetInvocationException, which none of the catches below handle, so it
                        // propagates.
                        _oResult = _miMethodInfo.Invoke(ObjectRef.Obj, AParameters);

                        // Invoke writes ref and out results into the array, so copying back makes
                        // them readable through ArgumentList; the values are already of the
                        // element type and pass the strict setter.
                        for(Int32 ICounter = 0; ICounter < IParameterCount; ++ICounter)
                        {
                            ArgumentList[ICounter].Value = AParameters[ICounter];
                        }

                        return true;
                    }
                    catch(MethodAccessException Exception_Thrown)
                    {
                        Log.AddLog(new TLogEntry_Internal("Der Aufrufer verfügt über keine Berechtigung zum Ausführen dieser Methode [" + Name + "] [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                    catch(ArgumentException Exception_Thrown)
                    {
                        // Raised for arguments that do not match the parameter types, including
                        // DBNull left in an argument without a default.
                        Log.AddLog(new TLogEntry_Internal("Die der Methode [" + Name + "] übergebenen Argumente sind fehlerhaft! [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                    catch(TargetParameterCountException Exception_Thrown)
                    {
                        // Logged as a count mismatch; the array length always equals the argument
                        // count here, but the case is still reported without throwing.
                        Log.AddLog(new TLogEntry_Internal("Es wurde eine falsche Anzahl von Parametern an die Methode [" + Name + "] übergeben! [" + Exception_Thrown.Message + "]", TLogTypes.eError));
                        return false;
                    }
                }
            }

            /// <summary>
            /// Reflection view of one type with its own target instance: constructors, public
            /// fields and properties, and public methods, all sharing one TObjectRef.
            /// </summary>
            public class TClass
            {
                private Type _tClassType;
                /// <summary>
                /// Created here and handed to all three lists, so an instance stored into it is
                /// seen by every field and method wrapper of this TClass.
                /// </summary>
                private TObjectRef _orObjectRef;
                private ILog _i_lLog;

                private TConstructorList _clConstructorList;
                private TFieldList _flFieldList;
                private TMethodList _mlMethodList;

                /// <summary>
                /// Builds all member wrappers at once from the public members that reflection
                /// returns for the type.
                /// </summary>
                public TClass(Type AType, ILog ALog)
                {
                    if(AType == null)
                    {
                        throw new ArgumentNullException("AType");
                    }

                    if(ALog == null)
                    {
                        throw new ArgumentNullException("ALog");
                    }

                    _tClassType = AType;
                    _i_lLog = ALog; 
                    // A new holder means a fresh TClass starts with no instance, so IsConstructed
                    // is false.
                    _orObjectRef = new TObjectRef();

                    _clConstructorList = new TConstructorList(AType.GetConstructors(), _orObjectRef, _i_lLog);
                    _flFieldList = new TFieldList(AType.GetFields(), AType.GetProperties(), _orObjectRef, _i_lLog);
                    // GetMethods also returns inherited public methods and property accessors, so
                    // the list holds more than the type declares.
                    _mlMethodList = new TMethodList(AType.GetMethods(), _orObjectRef, _i_lLog);
                }

                /// <summary>
                /// Creates a second wrapper for the same type with its own empty TObjectRef and
                /// fresh argument values; no instance or state is shared with AClass.
                /// </summary>
                public TClass(TClass AClass)
                {
                    if(AClass == null)
                    {
                        throw new ArgumentNullException("AClass");
                    }

                    _tClassType = AClass._tClassType;
                    _i_lLog = AClass._i_lLog; 
                    _orObjectRef = new TObjectRef();

                    _clConstructorList = new TConstructorList(_tClassType.GetConstructors(), _orObjectRef, _i_lLog);
                    _flFieldList = new TFieldList(_tClassType.GetFields(), _tClassType.GetProperties(), _orObjectRef, _i_lLog);
                    _mlMethodList = new TMethodList(_tClassType.GetMethods(), _orObjectRef, _i_lLog);

                }

                /// <summary>
                /// True only for real base classes up the chain; it is false for the type itself
                /// and for interfaces it implements.
                /// </summary>
                public Boolean InheritedFrom(Type AType)
                {
                    return _tClassType.IsSubclassOf(AType);
                }

                public Object ObjectReferenz
                {
                    get
                    {
                        return _orObjectRef.Obj;
                    }
                }

                /// <summary>
                /// Depends only on whether the shared holder is non-null.
                /// </summary>
                public Boolean IsConstructed
                {
                    get
                    {
                        if(_orObjectRef.Obj == null)
                        {
                            return false;
                        }
                        return true;
                    }
                }

                public String Name
                {
                    get
                    {
                        return _tClassType.Name;
                    }
                }

                public TConstructorList ConstructorList
                {
                    get
                    {
                        return _clConstructorList;
                    }
                }

                public TFieldList FieldList
                {
                    get
                    {
                        return _flFieldList;
                    }
                }

                public TMethodList MethodList
                {
                    get
                    {
                        return _mlMethodList;
                    }
                }
            }

            /// <summary>
            /// Fixed-size, indexable collection of TMethod wrappers in reflection order, all bound
            /// to the shared TObjectRef.
            /// </summary>
            public class TMethodList
            {
                private TMethod[] _a_mMethods;
                private ILog _i_lLog;

                /// <summary>
                /// Null checks run before any wrapper is created; each TMethod builds its own
                /// argument list during construction.
                /// </summary>
                public TMethodList(MethodInfo[] AMethodsInfo, TObjectRef AObjectRef, ILog ALog)
                {
                    if(AMethodsInfo == null)
                    {
                        throw new TExtArgumentNullException("AMethodsInfo");
                    }

                    if(AObjectRef == null)
                    {
                        throw new TExtArgumentNullException("AObjectRef");
                    }

                    if(ALog == null)
                    {
                        throw new TExtArgumentNullException("ALog");
                    }

                    _i_lLog = ALog;
                    _a_mMethods = new TMethod[AMethodsInfo.Length];

                    foreach(MethodInfo MethodInfo_Actually in AMethodsInfo)
                    {
                        // Slot index equals position in the source array.
                        _a_mMethods[Array.IndexOf(AMethodsInfo, MethodInfo_Actually)] = new TMethod(MethodInfo_Actually, AObjectRef, ALog);
                    }
                }

                public TMethod this[Int32 Index]
                {
                    get
                    {
                        if(Index < 0 || Index >= _a_mMethods.Length)
                        {
                            throw new IndexOutOfRangeException();
                        }

                        return _a_mMethods[Index];
                    }
                }

                public Int32 Count
                {
                    get
                    {
                        return _a_mMethods.Length;
                    }
                }

                /// <summary>
                /// Returns the first method with the given name, so for overloads the one earliest
                /// in GetMethods order wins; null input or no match is logged and returns null.
                /// </summary>
                public TMethod getMethodByName(String AName)
                {
                    if(AName == null)
                    {
                        _i_lLog.AddLog(new TLogEntry_Internal("Argument AName darf nicht null sein", TLogTypes.eError));
                        return null;
                    }

                    // Unlike the field and argument searches, an empty name is searched like any
                    // other value.
                    foreach(TMethod Method_Actually in _a_mMethods)
                    {
                        if(Method_Actually.Name == AName)
                        {
                            return Method_Actually;
                        }
                    }

                    _i_lLog.AddLog(new TLogEntry_Internal("Die Methode mit dem Namen [" + AName + "] konnte nicht gefunden werden", TLogTypes.eError));

                    return null;
                }
            }
        }
	}
}
