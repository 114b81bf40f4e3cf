using System;
using System.Xml;
using nsBELLATIA.nsFramework.ns20.nsCryptography;
using nsBELLATIA.nsFramework.ns20.nsHardware;
using Xunit;

namespace BELLATIA.Tests
{
    public class HardwareIDTests
    {
        /// <summary>
        /// A single V2 ID with one Processor context, used as the first ID wherever Validate is
        /// expected to throw rather than return a failed result.
        /// </summary>
        private const string V2A = "<HardwareID Version=\"1.0\"><V2><Context Type=\"Processor\"><Component><Property Name=\"ProcessorId\" Value=\"A\" /></Component></Context></V2></HardwareID>";

        // A leading "~" passes the ID raw (an old, uncompressed V1 ID); every other ID is compressed as CreateID does.
        private static string ID(string AText)
        {
            // Without "~" the text is compressed, so a row needs that prefix to hand Validate an
            // ID that is not compressed.
            return AText.StartsWith("~") ? AText.Substring(1) : TCryptographyCompress.CompressString(AText);
        }

        // L8: on this machine V3 (system drive) fails, so the ID is V1, built from its devices through the setupapi stand-in.
        [Fact]
        public void CreateID_OnThisMachine_IsV1FromDevicesAndValidatesAgainstItself()
        {
            string sID = THardwareID.CreateID(DateTime.Now);
            XmlDocument xDocument = new XmlDocument();
            // The ID is compressed XML, so it has to be decompressed before the V1 element can be
            // read.
            xDocument.LoadXml(TCryptographyCompress.DecompressString(sID));
            string sHash = xDocument.SelectSingleNode("HardwareID/V1").InnerText;
            // 40 uppercase hex digits is the length of a SHA-1 digest written as hex.
            Assert.Matches("^[0-9A-F]{40}$", sHash);
            Assert.NotEqual("DA39A3EE5E6B4B0D3255BFEF95601890AFD80709", sHash); // SHA-1 of no devices at all
            // An ID created with a date one day later still validates, so the date given to
            // CreateID takes no part in the comparison.
            Assert.True(THardwareID.Validate(sID, THardwareID.CreateID(DateTime.Now.AddDays(1))).Success);
        }

        [Theory]
        [InlineData("<HardwareID><V1>AB12</V1></HardwareID>", "AB12", true)]       // V1 element vs decompressed non-XML ID
        [InlineData("~AB12", "<HardwareID><V1>AB12</V1></HardwareID>", true)]      // raw ID
        [InlineData("<HardwareID><V1>AB12</V1></HardwareID>", "~CD34", false)]
        [InlineData("<HardwareID><V3>1234</V3></HardwareID>", "<HardwareID><V3>1234</V3></HardwareID>", true)]
        [InlineData("<HardwareID><V3>1234</V3></HardwareID>", "<HardwareID><V3>5678</V3></HardwareID>", false)]
        [InlineData("<HardwareID><V3>1234</V3></HardwareID>", "<HardwareID><V1>1234</V1></HardwareID>", false)] // types differ
        public void Validate_ParsesEachVersionAndComparesIDs(string AID1, string AID2, bool AExpected)
        {
            // Both arguments go through ID, so each row is compressed unless it starts with "~".
            TValidationResult vrResult = THardwareID.Validate(ID(AID1), ID(AID2));
            Assert.Equal(AExpected, vrResult.Success);
            // A success must come with an empty message and a failure with a non-empty one.
            Assert.Equal(AExpected, vrResult.GetMessage() == string.Empty);
        }

        [Theory]
        [InlineData("<HardwareID><V4>1</V4></HardwareID>")]                  // no known version
        [InlineData("<HardwareID Version=\"1.0\"><V2><Context Type=\"BIOS\" /></V2></HardwareID>")] // V2 context type missing in the other ID
        public void Validate_UnknownVersionOrMissingContext_Throws(string AID)
        {
            Assert.Throws<THardwareIDException>(() => THardwareID.Validate(ID(V2A), ID(AID)));
        }
    }
}
