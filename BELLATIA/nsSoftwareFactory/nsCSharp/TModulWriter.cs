using System;
using System.IO;
namespace nsBELLATIA.nsSoftwareFactory.nsCSharp
{
	/// <summary>
	/// Provides methods to write method definitions
	/// </summary>
	public class TMethodWriter {
		/// <summary>
		/// Indentation levels used here: 2 for members, 3 and deeper for method bodies.
		/// </summary>
		TModulWriter _mwWriter;

		/// <summary>
		/// Creates a TMethodWriter to write a method
		/// </summary>
		/// <param name="AModulWriter">Assigned Modul</param>
		public TMethodWriter(TModulWriter AModulWriter) {
			_mwWriter=AModulWriter;
		}

		/// <summary>
		/// Generates a C#-'summary'-tag.
		/// </summary>
		/// <param name="AComment">Comment for the method</param>
		/// <param name="AResultComment">Comment of the return value</param>
		/// <param name="AArgumentComment">Comments of the arguments</param>
		/// <param name="AArgumentNames">Names of the arguments</param>
		public void MethodComment(String AComment, String AResultComment, String[] AArgumentComment, String[] AArgumentNames) {
			_mwWriter.WriteLine(2, "/// <summary>");
			_mwWriter.WriteLine(2, "/// "+AComment);
			_mwWriter.WriteLine(2, "/// </summary>");
			// AArgumentComment needs at least as many entries as AArgumentNames, otherwise
			// indexing throws.
			if (AArgumentNames!=null) {
				for (int intCounter0=0;intCounter0<AArgumentNames.Length; intCounter0++) {
					_mwWriter.WriteLine(2, "/// <param name=\""+AArgumentNames[intCounter0]+"\">"+AArgumentComment[intCounter0]+"</param>");
				}
			}
			if (AResultComment!=null && AResultComment.Length>0) {
				_mwWriter.WriteLine(2, "/// <returns>"+AResultComment+"</returns>");
			}
		}
		
		/// <summary>
		/// Generates a C# method definition line and opens a method at the same time. Create the content of the method and close the method with <see cref="CloseMethod"/>.
		/// </summary>
		/// <param name="AAccessMod">Access-Modifier</param>
		/// <param name="AResultTypeName">Type of the return value</param>
		/// <param name="AMemberName">Name of the property</param>
		/// <param name="AArguments">Types and names of the arguments. Example: int Wert1, int Wert2</param>
		public void OpenMethod(String AAccessMod, String AResultTypeName, String AMemberName, String[] AArguments) {
			// Joins the entries with ", ", e.g. {"int a","int b"} gives "(int a, int b)"; null
			// gives "()".
			String strArguments="(";
			if (AArguments!=null) {
				for (int intCounter1=0; intCounter1<AArguments.Length; intCounter1++ ) {
					if (intCounter1==0)
                        strArguments+=AArguments[intCounter1];
					else
						strArguments+=", "+AArguments[intCounter1];
				}
			}
			strArguments+=")";

			// null writes no type, e.g. "public  TFoo() {" for a constructor; an empty string
			// writes "void".
			if (AResultTypeName==null) {
				AResultTypeName=String.Empty;
			}
			else if (AResultTypeName.Length==0) {
				AResultTypeName="void";
			}	
			// The opening brace stays on this line; CloseMethod must follow the body.
			_mwWriter.WriteLine(2, AAccessMod+" "+AResultTypeName+" "+AMemberName+strArguments+" {");
		}

		/// <summary>
		/// Generates a C# method definition line. 
		/// </summary>
		/// <param name="AResultTypeName">Type of the return value</param>
		/// <param name="AMemberName">Name of the property</param>
		/// <param name="AArguments">Types and names of the arguments. Example: int Wert1, int Wert2</param>
		public void WriteMethodDefinition(String AResultTypeName, String AMemberName, String[] AArguments) {
			String strArguments="(";
			if (AArguments!=null) {
				for (int intCounter2=0; intCounter2<AArguments.Length; intCounter2++ ) {
					if (intCounter2==0)
						strArguments+=AArguments[intCounter2];
					else
						strArguments+=", "+AArguments[intCounter2];
				}
			}
			strArguments+=")";

			if (AResultTypeName==null) {
				AResultTypeName=String.Empty;
			}
			else if (AResultTypeName.Length==0) {
				AResultTypeName="void";
			}	
			// No access modifier and a closing ';', the form used for interface members.
			_mwWriter.WriteLine(2, AResultTypeName+" "+AMemberName+strArguments+";");
		}
		
		/// <summary>
		/// Generates method closing tag '}'.
		/// </summary>
		public void CloseMethod() {
			_mwWriter.WriteLine(2, "}");
			// A blank line follows every method.
			_mwWriter.WriteLine();
		}
		/// <summary>
		/// Writes a line
		/// </summary>
		/// <param name="ALevel">Level of the line within the method</param>
		/// <param name="ALine">Content of the line</param>
		public void WriteMethod(int ALevel, String ALine) {
			// Level 0 places the line directly inside the method body.
			_mwWriter.WriteLine(3+ALevel, ALine);
		}
	}

	/// <summary>
	/// C#-Code generator for classes and files
	/// </summary>
	public class TModulWriter {
		/// <summary>
		/// Owned by this writer; after Close it is null and every further write throws.
		/// </summary>
		System.IO.StreamWriter _swModul;

		/// <summary>
		/// Creates a TModulWriter for the file in Argument1
		/// </summary>
		/// <param name="AFileName">Path to the module</param>
		public TModulWriter(String AFileName) {
			// FileMode.Create overwrites an existing file.
			System.IO.FileStream fsModulDatei=new System.IO.FileStream(AFileName, System.IO.FileMode.Create);
			_swModul=new System.IO.StreamWriter(fsModulDatei);
			// Each line reaches the file at once, so what was written so far is kept even if Close
			// is never called.
			_swModul.AutoFlush=true;
		}

		/// <summary>
		/// Closed the stream.
		/// </summary>
		public void Close() {
			_swModul.Close();
			_swModul=null;
		}
		
		/// <summary>
		/// Generates a C#-namespace import.
		/// </summary>
		/// <param name="ANamespace">Name of the namespace</param>
		public void ImportNamespace(String ANamespace) {
			_swModul.WriteLine("using "+ANamespace+";");
		}

		/// <summary>
		/// Generates a C#-namespace declaration
		/// </summary>
		/// <param name="ANamespace">Name of the namespace</param>
		public void OpenNamespace(String ANamespace) {
			_swModul.WriteLine();
			_swModul.WriteLine("namespace "+ANamespace);
			_swModul.WriteLine("{");
		}

		/// <summary>
		/// Generates a C#-namespace closing tag.
		/// </summary>
		public void CloseNamespace() {
			_swModul.WriteLine("}");
			_swModul.WriteLine();
		}
		/// <summary>
		/// Writes a line
		/// </summary>
		/// <param name="ALine">Content of the line</param>
		public void WriteLine(int ALevel, String ALine) {
			_swModul.WriteLine(CreateLevelString(ALevel)+ALine);
		}

		/// <summary>
		/// Writes an empty line
		/// </summary>
		public void WriteLine() {
			_swModul.WriteLine();
		}

		/// <summary>
		/// Creates a intention-string in the correct length for the correspondend level
		/// </summary>
		/// <param name="ALevel">Level</param>
		public String CreateLevelString(int ALevel) {
			// Four spaces per level, e.g. level 3 gives 12 spaces; 0 or less gives an empty
			// string.
			String result=String.Empty;
			for (int intCounter0=0; intCounter0<ALevel; intCounter0++) {
				result+="    ";
			}
			return result;
		}

		/// <summary>
		/// Gets a ClassWriter
		/// </summary>
		public TClassWriter ClassWriter {
			get {
				// Returns a new writer every time; the writers hold only the module reference, so
				// separate instances write to the same file.
				return new TClassWriter(this);
			}
		}
		/// <summary>
		/// Gets a FieldWriter
		/// </summary>
		public TFieldWriter FieldWriter {
			get {
				return new TFieldWriter(this);
			}
		}
			
		/// <summary>
		/// Gets an INterfaceWriter
		/// </summary>
		public TInterfaceWriter InterfaceWriter {
			get {
				return new TInterfaceWriter(this);
			}
		}

		/// <summary>
		/// Gets an MethodWriter for the current Modul
		/// </summary>
		public TMethodWriter MethodWriter {
			get {
				return new TMethodWriter(this);
			}
		}

		/// <summary>
		/// Gets an PropertyWriter for the current Modul
		/// </summary>
		public TPropertyWriter PropertyWriter {
			get {
				return new TPropertyWriter(this);
			}
		}
	}
	
	/// <summary>
	/// Provides a method to write property definitions
	/// </summary>
	public class TPropertyWriter {
		TModulWriter _mwWriter;

		/// <summary>
		/// Creates a TPropertyWriter to write a property
		/// </summary>
		public TPropertyWriter(TModulWriter AModulWriter) {
			_mwWriter=AModulWriter;
		}
		/// <summary>
		/// Generates a C# property definition line and opens a property at the same time. Create the content with <see cref="OpenGet"/>, <see cref="WriteGetDefinition"/>, <see cref="OpenSet"/>, <see cref="WriteSetDefinition"/> etc.. and close the method with <see cref="CloseProperty"/>.
		/// </summary>
		/// <param name="AAccessMod">Access-Modifier</param>
		/// <param name="ATypeName">Type of the property</param>
		/// <param name="AMemberName">Name of the property</param>
		/// <param name="AComment">Comment of the property</param>
		public void OpenProperty(String AAccessMod, String ATypeName, String AMemberName, String AComment) {
			_mwWriter.WriteLine(2, "/// <summary>");
			_mwWriter.WriteLine(2, "/// "+AComment);
			_mwWriter.WriteLine(2, "/// </summary>");
			_mwWriter.WriteLine(2, AAccessMod+" "+ATypeName+" "+AMemberName+" {");
		}

		/// <summary>
		/// Generates a 'get'-opening-tag
		/// </summary>
		public void OpenGet() {
			// Accessor lines sit at level 3; their bodies go through WriteGetSet at level 4 and
			// deeper.
			_mwWriter.WriteLine(3, "get {");
		}

		/// <summary>
		/// Generates a 'get'-line. 
		/// </summary>
		public void WriteGetDefinition() {
			_mwWriter.WriteLine(3, "get;");
		}

		/// <summary>
		/// Generates a 'set'-opening-tag
		/// </summary>
		public void OpenSet() {
			_mwWriter.WriteLine(3, "set {");
		}

		/// <summary>
		/// Generates a 'set'-line. 
		/// </summary>
		public void WriteSetDefinition() {
			_mwWriter.WriteLine(3, "set;");
		}

		/// <summary>
		/// Generates rget- oder set-closed-tage.
		/// </summary>
		public void CloseGetSet() {
			_mwWriter.WriteLine(3, "}");
		}
		/// <summary>
		/// Generates property closing tag '}'.
		/// </summary>
		public void CloseProperty() {
			_mwWriter.WriteLine(2, "}");
			_mwWriter.WriteLine();
		}

		/// <summary>
		/// Writes a line
		/// </summary>
		/// <param name="APropertyLevel">Level of the 'get'/'set'</param>
		/// <param name="ALine">Content of the line</param>
		public void WriteGetSet(int APropertyLevel, String ALine) {
			_mwWriter.WriteLine(4+APropertyLevel, ALine);
		}
	}
	
	/// <summary>
	/// Writes class headers at level 1, inside the namespace braces.
	/// </summary>
	public class TClassWriter {
		private TModulWriter _mwWriter;
		
		public TClassWriter(TModulWriter AModulWriter) {
			_mwWriter=AModulWriter;
		}
		/// <summary>
		/// Generates a C#-class - header.
		/// </summary>
		/// <param name="AClassName">Name of the Class</param>
		/// <param name="AInheritedElements">Parenting elements</param>
		/// <param name="AClassComment">Class comment</param>
		public void OpenClass(String AClassName, String[] AInheritedElements, String AClassComment) {
			OpenClass("public", AClassName, AInheritedElements, AClassComment);
		}

		/// <summary>
		/// Generates a C#-class - header.
		/// </summary>
		/// <param name="AAccessMod">Access modifier</param>
		/// <param name="AClassName">Name of the Class</param>
		/// <param name="AInheritedElements">Parenting elements</param>
		/// <param name="AClassComment">Comments of the class</param>
		public void OpenClass(String AAccessMod, String AClassName, String[] AInheritedElements, String AClassComment) {
			_mwWriter.WriteLine(1, "/// <summary>");
			// AClassComment must not be null; an empty comment is replaced by a default text.
			if (AClassComment.Length==0) {
				_mwWriter.WriteLine(1, "/// Repräsentiert die Klasse "+AClassName);
			}
			else {
				_mwWriter.WriteLine(1, "/// "+AClassComment);
			}
			_mwWriter.WriteLine(1, "/// </summary>");
			// Builds the base list, e.g. "TFoo" with {"TBase","IBar"} gives "TFoo : TBase, IBar".
			if (AInheritedElements!=null) {
				for (int intCounter1=0;intCounter1<AInheritedElements.Length;intCounter1++) {
					if (intCounter1==0)
                        AClassName+=" : "+AInheritedElements[intCounter1];
					else
						AClassName+=", "+AInheritedElements[intCounter1];
				}
			}
			_mwWriter.WriteLine(1, AAccessMod+" class "+AClassName); 
			// Unlike methods, the class brace goes on its own line.
			_mwWriter.WriteLine(1, "{");
		}
		/// <summary>
		/// Generates C#-class - closing tag
		/// </summary>
		public void CloseClass() {
			_mwWriter.WriteLine(1, "}");
		}
	}

	/// <summary>
	/// Provides methods to write field
	/// </summary>
	public class TFieldWriter {
		private TModulWriter _mwWriter;

		/// <summary>
		/// Generates a Field-Writer
		/// </summary>
		/// <param name="AModulWriter">Assigned modul</param>
		public TFieldWriter(TModulWriter AModulWriter) {
			_mwWriter=AModulWriter;
		}
		/// <summary>
		/// Generates a C# field definition.
		/// </summary>
		/// <param name="AAccessMod">Access modifierr</param>
		/// <param name="ATypeName">Type of the field</param>
		/// <param name="AMemberName">Name of the field</param>
		public void AddField(String AAccessMod, String ATypeName, String AMemberName) {
			// Written at member level 2 without an initializer.
			_mwWriter.WriteLine(2, AAccessMod+" "+ATypeName+" "+AMemberName+";");
		}
	}
	/// <summary>
	/// Provides methods to write interface definition
	/// </summary>
	public class TInterfaceWriter {
		TModulWriter _mwWriter;
		/// <summary>
		/// Creates an InterfaceWriter to write a Interface
		/// </summary>
		/// <param name="AModulWriter">Assigned Modul</param>
		public TInterfaceWriter(TModulWriter AModulWriter) {
			_mwWriter=AModulWriter;
		}
		/// <summary>
		/// Generates a C#-interface - header.
		/// </summary>
		/// <param name="AInterfaceName">Name of the interface</param>
		/// <param name="AInheritedElements">Inherited classes or interfaces</param>
		/// <param name="AInterfaceComment">Interface comment</param>
		public void OpenInterface(String AInterfaceName, String[] AInheritedElements, String AInterfaceComment) {
			_mwWriter.WriteLine(1, "/// <summary>");
			// AInterfaceComment must not be null; an empty comment is replaced by a default text.
			if (AInterfaceComment.Length==0) {
				_mwWriter.WriteLine(1, "/// Repräsentiert das Interface "+AInterfaceName);
			}
			else {
				_mwWriter.WriteLine(1, "/// "+AInterfaceComment);
			}
			_mwWriter.WriteLine(1, "/// </summary>");
			if (AInheritedElements!=null) {
				for (int intCounter0=0;intCounter0<AInheritedElements.Length;intCounter0++) {
					if (intCounter0==0)
                        AInterfaceName+=" : "+AInheritedElements[intCounter0];
					else
						AInterfaceName+=", "+AInheritedElements[intCounter0];
				}
			}
			_mwWriter.WriteLine(1, "public interface "+AInterfaceName); 
			_mwWriter.WriteLine(1, "{");
		}

		/// <summary>
		/// Generates C#-interface - closing tag
		/// </summary>
		public void CloseInterface() {
			_mwWriter.WriteLine(1, "}");
		}
	}
}
