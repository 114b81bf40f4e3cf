/*
 * Checks the reflective loader in nsRuntime.nsAssemblyLoader against TLoaderTarget, a class in
 * this same test assembly. The loader loads the assembly, constructs the class through a chosen
 * constructor, reads and writes fields and the Doppelt property, and runs methods with plain,
 * array and optional arguments. The log from NetworkTests.NewLog counts failures, and the
 * assertions fix how many each wrong step adds, so any change in what the loader logs shows up as
 * a changed count. Strong-name checking is covered with an assembly from the framework and its
 * real public key.
 */
using System;
using System.IO;
using nsBELLATIA.nsRuntime.nsAssemblyLoader;
using nsXMLLogServer.nsTypes;
using Xunit;

namespace nsBELLATIA.nsTests
{
    /// <summary>
    /// Klasse, die der Assembly Loader aus der Test-Assembly lädt.
    /// </summary>
    public class TLoaderTarget
    {
        /// <summary>
        /// Name, Count and Tag, together with the Doppelt property, are the four entries the loader
        /// lists in FieldList.
        /// </summary>
        public string Name;
        public int Count;
        public object Tag;

        /// <summary>
        /// The two constructors differ in argument count, which is what ConstructorWith selects by.
        /// </summary>
        public TLoaderTarget() { }

        /// <summary>
        /// A negative count throws; R1_ErrorsGoToTheLog relies on this to make constructor
        /// execution fail.
        /// </summary>
        public TLoaderTarget(string AName, int ACount)
        {
            if (ACount < 0) throw new ArgumentOutOfRangeException("ACount");
            Name = AName;
            Count = ACount;
        }

        /// <summary>
        /// A read-only property that the loader lists among the fields; with Count 10 it yields 20.
        /// </summary>
        public int Doppelt { get { return Count * 2; } }

        /// <summary>
        /// Adds to Count and returns the new total, so the first fact gets 7 + 3 = 10 both as the
        /// result and in the field.
        /// </summary>
        public int Add(int AValue)
        {
            Count += AValue;
            return Count;
        }

        public int Summe(int[] AValues)
        {
            int iSumme = 0;
            foreach (int iValue in AValues) iSumme += iValue;
            return iSumme;
        }

        /// <summary>
        /// With the default null prefix the result is just Name, since concatenating null adds
        /// nothing.
        /// </summary>
        public string Beschreibe(string APrefix = null)
        {
            return APrefix + Name;
        }
    }

    public class AssemblyLoaderTests
    {
        /// <summary>
        /// Returns the first constructor whose argument list has exactly AArgumentCount entries, or
        /// null if none does.
        /// </summary>
        private static TConstructor ConstructorWith(TClass AClass, int AArgumentCount)
        {
            for (int i = 0; i < AClass.ConstructorList.Count; i++)
                if (AClass.ConstructorList[i].ArgumentList.Count == AArgumentCount)
                    return AClass.ConstructorList[i];
            return null;
        }

        [Fact]
        public void R1_LoadsAssemblyConstructsClassAndRunsFieldsAndMethods()
        {
            ILogServer lsLog = NetworkTests.NewLog();
            TAssembly asLoader = new TAssembly(lsLog);
            Assert.True(asLoader.LoadAssembly(typeof(TLoaderTarget).Assembly.Location, null));
            bool bListed = false;
            for (int i = 0; i < asLoader.ClassNameList.Count; i++) bListed |= asLoader.ClassNameList[i] == "TLoaderTarget";
            Assert.True(bListed);

            TClass clTarget = asLoader.GetNewClass("TLoaderTarget");
            TConstructor coTarget = ConstructorWith(clTarget, 2);
            // An argument can be found by name or by index; SetValueWithCast turns the text "5"
            // into the int parameter, whereas a plain Value assignment of a string is refused in
            // the other fact.
            coTarget.ArgumentList.GetArgumentByName("AName").Value = "Zähler";
            coTarget.ArgumentList[1].SetValueWithCast("5");
            Assert.True(coTarget.Execute());
            Assert.True(clTarget.IsConstructed);

            TField fiCount = clTarget.FieldList.getFieldByName("Count");
            Assert.Equal(5, fiCount.Value);
            Assert.Equal("Zähler", clTarget.FieldList.getFieldByName("Name").Value);
            // Writing the string "7" to the int field is accepted, and Add below reads 7 + 3 = 10.
            fiCount.Value = "7";

            TMethod meAdd = clTarget.MethodList.getMethodByName("Add");
            meAdd.ArgumentList[0].Value = 3;
            Assert.True(meAdd.Execute());
            Assert.Equal(10, meAdd.Result);
            Assert.Equal(10, fiCount.Value);
            Assert.Equal(4, clTarget.FieldList.Count);                                            // drei Felder und die Eigenschaft
            Assert.Equal(20, clTarget.FieldList.getFieldByName("Doppelt").Value);
            TMethod meSumme = clTarget.MethodList.getMethodByName("Summe");
            meSumme.ArgumentList[0].Value = new int[] { 1, 2, 3 };                                 // Array-Argument
            Assert.True(meSumme.Execute());
            Assert.Equal(6, meSumme.Result);
            System.Collections.ArrayList alTag = new System.Collections.ArrayList();
            clTarget.FieldList.getFieldByName("Tag").Value = alTag;                               // abgeleiteter Typ in ein object-Feld
            Assert.Same(alTag, clTarget.FieldList.getFieldByName("Tag").Value);
            TMethod meBeschreibe = clTarget.MethodList.getMethodByName("Beschreibe");
            Assert.True(meBeschreibe.Execute());                                                  // Argument bleibt null
            Assert.Equal("Zähler", meBeschreibe.Result);
            // Every step so far succeeded, so no failure has been logged.
            Assert.Equal(0, lsLog.GetLogFailureCounter());

            // Strong-Name-Prüfung: passender Public-Key lädt, fremder wird abgewiesen
            string sSigned = typeof(System.Xml.XmlDocument).Assembly.Location;
            // The XML assembly is signed, so its own public key serves as the matching key and
            // three arbitrary bytes as a foreign one.
            byte[] baKey = typeof(System.Xml.XmlDocument).Assembly.GetName().GetPublicKey();
            Assert.True(new TAssembly(lsLog).LoadAssembly(sSigned, baKey, null));
            // The mismatched key is refused and adds exactly one logged failure, taking the count
            // from 0 to 1.
            Assert.False(new TAssembly(lsLog).LoadAssembly(sSigned, new byte[] { 1, 2, 3 }, null));
            Assert.Equal(1, lsLog.GetLogFailureCounter());
        }

        [Fact]
        public void R1_ErrorsGoToTheLog()
        {
            ILogServer lsLog = NetworkTests.NewLog();
            TAssembly asLoader = new TAssembly(lsLog);
            Assert.Null(asLoader.GetNewClass("TLoaderTarget"));                                   // kein Assembly geladen
            Assert.False(asLoader.LoadAssembly(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dll"), null));
            Assert.Equal(3, lsLog.GetLogFailureCounter());                                        // Datei fehlt + unbekannter Grund

            Assert.True(asLoader.LoadAssembly(typeof(TLoaderTarget).Assembly.Location, null));
            Assert.Null(asLoader.GetNewClass("TUnbekannt"));
            TClass clTarget = asLoader.GetNewClass("TLoaderTarget");
            Assert.Null(clTarget.MethodList.getMethodByName("Fehlt"));
            Assert.Null(clTarget.FieldList.getFieldByName("Fehlt"));
            // The unknown class, method and field each add one failure: 3 + 3 = 6.
            Assert.Equal(6, lsLog.GetLogFailureCounter());

            TMethod meAdd = clTarget.MethodList.getMethodByName("Add");
            // Before any constructor has run, method calls and field writes throw
            // TNoObjectConstructedException instead of logging, so the count stays at 6.
            Assert.Throws<TNoObjectConstructedException>(() => meAdd.Execute());
            Assert.Throws<TNoObjectConstructedException>(() => clTarget.FieldList.getFieldByName("Count").Value = 1);
            Assert.Throws<TValueTypeConvertErrorException>(() => meAdd.ArgumentList[0].Value = "3");  // ohne Cast keine Umwandlung

            TConstructor coTarget = ConstructorWith(clTarget, 2);
            coTarget.ArgumentList[1].Value = -1;                                                  // Konstruktor wirft
            Assert.False(coTarget.Execute());
            Assert.False(clTarget.IsConstructed);
            // The throwing constructor adds the seventh failure and leaves the class
            // unconstructed.
            Assert.Equal(7, lsLog.GetLogFailureCounter());
        }
    }
}
