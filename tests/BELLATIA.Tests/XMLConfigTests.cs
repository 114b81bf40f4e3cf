/*
 * Checks TXMLConfig, a store of keyed values grouped in named sections. Typed values must survive
 * a save and load through a temporary file. Double values must read back the same whatever the
 * thread culture. Missing entries must throw in strict mode and fall back to defaults in lenient
 * mode. Index, comment, type and delete queries are checked against a hand-written file. Temporary
 * files are deleted, and the thread culture is restored, in finally blocks.
 */
using System;
using System.IO;
using nsXMLLayer.nsConfig;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class XMLConfigTests
    {
        [Fact]
        public void X5_TypedValuesSurviveSaveAndLoad()
        {
            // Path.GetTempFileName creates an empty file, so the path already exists when Save
            // writes to it.
            FileInfo lfiFile = new FileInfo(Path.GetTempFileName());
            try
            {
                TXMLConfig lxcConfig = new TXMLConfig();
                lxcConfig.AddSectionValue("Server", "Port", 8080);
                // 5000000000 exceeds int.MaxValue (2147483647), so the L suffix is needed and the
                // long overload is exercised.
                lxcConfig.AddSectionValue("Server", "Big", 5000000000L);
                lxcConfig.AddSectionValue("Server", "Active", true);
                lxcConfig.AddSectionValue("Server", "Factor", 0.5);
                lxcConfig.AddSectionValue("Client", "Name", "Alpha");
                lxcConfig.Save(lfiFile);

                TXMLConfig lxcLoaded = new TXMLConfig();
                lxcLoaded.Load(lfiFile);
                // Both sections, Server and Client, were created by their first AddSectionValue
                // call.
                Assert.Equal(2, lxcLoaded.GetSectionCount());
                // The type of the default argument selects the typed getter: 0 reads an int, 0L a
                // long, false a bool, 0.0 a double.
                Assert.Equal(8080, lxcLoaded.GetSectionValue("Server", "Port", 0));
                Assert.Equal(5000000000L, lxcLoaded.GetSectionValue("Server", "Big", 0L));
                Assert.True(lxcLoaded.GetSectionValue("Server", "Active", false));
                Assert.Equal(0.5, lxcLoaded.GetSectionValue("Server", "Factor", 0.0));
                Assert.Equal("Alpha", lxcLoaded.GetSectionValue("Client", "Name", ""));
            }
            finally
            {
                lfiFile.Delete();
            }
        }

        [Fact]
        public void X5_DoubleWrittenUnderOneRegionalSettingReadsTheSameUnderAnother()
        {
            System.Globalization.CultureInfo lciCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as its decimal separator, so a culture-bound write of 0.5
                // would give "0,5".
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                TXMLConfig lxcConfig = new TXMLConfig();
                lxcConfig.AddSectionValue("S", "Factor", 0.5);
                lxcConfig.AddSectionValue("S", "Alt", "0,25");                  // ältere Datei im deutschen Format
                Assert.Equal(0.25, lxcConfig.GetSectionValue("S", "Alt", 0.0));
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                // The value 0.5 was written while de-DE was active. It must still read as 0.5
                // under en-US, where a comma is not the decimal separator.
                Assert.Equal(0.5, lxcConfig.GetSectionValue("S", "Factor", 0.0));
            }
            finally
            {
                // Restores the thread's culture so later tests on the same thread are unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = lciCulture;
            }
        }

        [Fact]
        public void X5_MissingEntries_ThrowOrGiveDefault()
        {
            // A parameterless TXMLConfig is strict. A missing section throws ArgumentException and
            // a null string value throws ArgumentNullException.
            TXMLConfig lxcStrict = new TXMLConfig();
            Assert.Throws<ArgumentException>(() => lxcStrict.GetSectionValue("None", "Key", "d"));
            Assert.Throws<ArgumentNullException>(() => lxcStrict.AddSectionValue("S", "K", (string)null));

            // Passing false makes the lenient mode. Missing sections, missing keys and unparsable
            // values all yield the supplied default.
            TXMLConfig lxcLenient = new TXMLConfig(false);
            lxcLenient.AddSectionValue("S", "Flag", "kein bool");
            Assert.Equal("d", lxcLenient.GetSectionValue("None", "Key", "d"));
            Assert.Equal("d", lxcLenient.GetSectionValue("S", "Missing", "d"));
            // "kein bool" does not parse as a bool, so the default true comes back.
            Assert.True(lxcLenient.GetSectionValue("S", "Flag", true));
            Assert.False(lxcLenient.ExistsSection("None"));
            Assert.False(lxcLenient.ExistsSectionKey("S", "Missing"));
        }

        [Fact]
        public void X5_IndexCommentTypeAndDelete()
        {
            string lsFile = Path.GetTempFileName();
            try
            {
                // Section A has Type "special", key k1 typed int followed by a comment node, and
                // an untyped k2. Section B is empty and untyped.
                File.WriteAllText(lsFile, "<Configuration><Section Name=\"A\" Type=\"special\"><Key Name=\"k1\" Type=\"int\">1</Key><!--erster--><Key Name=\"k2\">zwei</Key></Section><Section Name=\"B\"/></Configuration>");
                TXMLConfig lxcConfig = new TXMLConfig();
                lxcConfig.Load(new FileInfo(lsFile));

                Assert.Equal("A", lxcConfig.GetSectionNameByIndex(0));
                Assert.Equal("special", lxcConfig.GetSectionTypeByIndex(0));
                // B has no Type attribute and is reported as "normal". Likewise k2, which has no
                // Type, is reported as "string".
                Assert.Equal("normal", lxcConfig.GetSectionTypeByIndex(1));
                Assert.Equal(2, lxcConfig.GetSectionValueCount("A"));
                Assert.Equal("k2", lxcConfig.GetSectionKeyByIndex("A", 1));
                Assert.Equal("zwei", lxcConfig.GetSectionValueByIndex("A", 1));
                // The comment node after k1 counts as k1's comment. k2 has no comment after it, so
                // it gives "".
                Assert.Equal("erster", lxcConfig.GetSectionKeyComment("A", "k1"));
                Assert.Equal("", lxcConfig.GetSectionKeyComment("A", "k2"));
                Assert.Equal("int", lxcConfig.GetSectionKeyType("A", "k1"));
                Assert.Equal("string", lxcConfig.GetSectionKeyType("A", "k2"));

                lxcConfig.DeleteSectionKey("A", "k1");
                Assert.False(lxcConfig.ExistsSectionKey("A", "k1"));
                lxcConfig.DeleteSection("B");
                // With B deleted, only section A remains.
                Assert.Equal(1, lxcConfig.GetSectionCount());

                File.WriteAllText(lsFile, "<Other/>");
                // A root element other than Configuration makes Load throw XmlException.
                Assert.Throws<System.Xml.XmlException>(() => lxcConfig.Load(new FileInfo(lsFile)));
            }
            finally
            {
                File.Delete(lsFile);
            }
        }
    }
}
