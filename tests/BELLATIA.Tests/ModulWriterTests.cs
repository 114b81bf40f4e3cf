/*
 * Builds a C# source file with TModulWriter, reads the text back, compiles it in memory with
 * CSharpCodeProvider and calls the compiled class through dynamic. Each writer step is an
 * open/close pair (namespace, interface, class, property with get and set, method), issued in
 * nesting order. Close has to run before the file is read or compiled. The generated TRechner
 * implements the IRechner interface declared just before it, and its Addiere adds the Basis
 * property to its argument.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using nsBELLATIA.nsSoftwareFactory.nsCSharp;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class ModulWriterTests
    {
        [Fact]
        public void C1_WrittenModuleCompilesAndRuns()
        {
            // The GUID in the name keeps repeated or parallel runs from sharing one temp file, and
            // the finally block deletes it again.
            string lsFile = Path.Combine(Path.GetTempPath(), "Modul" + Guid.NewGuid().ToString("N") + ".cs");
            try
            {
                TModulWriter lmwWriter = new TModulWriter(lsFile);
                lmwWriter.ImportNamespace("System");
                lmwWriter.OpenNamespace("nsGenerated");
                lmwWriter.InterfaceWriter.OpenInterface("IRechner", null, "");
                lmwWriter.MethodWriter.WriteMethodDefinition("int", "Addiere", new string[] { "int AWert" });
                lmwWriter.InterfaceWriter.CloseInterface();
                lmwWriter.ClassWriter.OpenClass("TRechner", new string[] { "Object", "IRechner" }, "Ein Rechner");
                lmwWriter.FieldWriter.AddField("private", "int", "_iBasis");
                TPropertyWriter lpwProperty = lmwWriter.PropertyWriter;
                lpwProperty.OpenProperty("public", "int", "Basis", "Die Basis");
                lpwProperty.OpenGet();
                lpwProperty.WriteGetSet(0, "return _iBasis;");
                lpwProperty.CloseGetSet();
                lpwProperty.OpenSet();
                lpwProperty.WriteGetSet(0, "_iBasis = value;");
                lpwProperty.CloseGetSet();
                lpwProperty.CloseProperty();
                TMethodWriter lmwMethod = lmwWriter.MethodWriter;
                lmwMethod.MethodComment("Addiert", "Summe", new string[] { "Wert" }, new string[] { "AWert" });
                lmwMethod.OpenMethod("public", "int", "Addiere", new string[] { "int AWert" });
                lmwMethod.WriteMethod(0, "return _iBasis + AWert;");
                lmwMethod.CloseMethod();
                // An empty return type must come out as void, as the Contains check on the source
                // text below confirms.
                lmwMethod.OpenMethod("public", "", "Leer", null);
                lmwMethod.CloseMethod();
                lmwWriter.ClassWriter.CloseClass();
                lmwWriter.CloseNamespace();
                lmwWriter.Close();

                string lsSource = File.ReadAllText(lsFile);
                Assert.Contains("public class TRechner : Object, IRechner", lsSource);
                Assert.Contains("public void Leer() {", lsSource);

                CompilerParameters lcpParameters = new CompilerParameters();
                lcpParameters.GenerateInMemory = true;
                CompilerResults lcrResults = new CSharpCodeProvider().CompileAssemblyFromFile(lcpParameters, lsFile);
                // If compilation fails, the first compiler error becomes the assertion message, so
                // a failing run shows what the generated code got wrong.
                Assert.False(lcrResults.Errors.HasErrors, lcrResults.Errors.Count > 0 ? lcrResults.Errors[0].ToString() : "");
                dynamic ldRechner = Activator.CreateInstance(lcrResults.CompiledAssembly.GetType("nsGenerated.TRechner"));
                ldRechner.Basis = 40;
                // Basis 40 plus argument 2 gives 42, which proves that both the property setter
                // and the method body reached the compiled code.
                Assert.Equal(42, (int)ldRechner.Addiere(2));
            }
            finally
            {
                File.Delete(lsFile);
            }
        }
    }
}
