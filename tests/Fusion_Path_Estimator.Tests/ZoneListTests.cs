/*
 * Checks the zone list, whose zones are read through static members, so each test first builds a
 * new `ZoneList` to reset that shared state. The tests cover which zone IDs exist and which are
 * offered, default and trimmed names, the XML round trip, and the upper bound on the number of
 * zones.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using CaldaTia;
using Fusion_Path_Estimator.Properties;
using TELLERA_System.TELLERA_System_Structure;
using Xunit;

namespace Fusion_Path_Estimator.Tests
{
    public class ZoneListTests
    {
        [Fact]
        public void ZonesRunFromZeroAndOnlyThoseWithinTheSystemLimitAreOffered()
        {
            // With arguments 8 and 4, zones 0 to 8 exist, but only 0 to 4 are offered, and zone 0
            // is left out of the editable list.
            new ZoneList(8, 4);

            Assert.Equal(new uint[] { 0, 1, 2, 3, 4 }, ZoneList.AvailableZones.Select(z => z.ID));
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, ZoneList.ListOnlyEditable().Select(z => z.ID));
            Assert.Equal(8u, ZoneList.ParticularZone(8).ID);
            Assert.Null(ZoneList.ParticularZone(9));
            // "F8" gives null even though zone 8 exists, so lookup by this text form only finds
            // zones within the offered limit.
            Assert.Null(Zone.GetZone("F8"));
            Assert.Equal(3u, Zone.GetZone("F3").ID);
        }

        [Fact]
        public void ZoneZeroIsNotZonedAndTheOthersAreNumbered()
        {
            new ZoneList(2, 2);

            Assert.Equal(Resources.Zone_NotZoned, ZoneList.ParticularZone(0).ZoneName);
            Assert.Equal(Resources.Zone_Zone + " 2", ZoneList.ParticularZone(2).ToString());

            var zone = ZoneList.ParticularZone(1);
            zone.ZoneName = "Stairwell and lift lobby  ";
            // Names are cut to 16 characters: "Stairwell and lift lobby  " keeps "Stairwell and
            // li".
            Assert.Equal("Stairwell and li", zone.ZoneName);
        }

        [Fact]
        public void ANameIsWrittenAndReadBack()
        {
            new ZoneList(2, 2);
            var text = new StringWriter();
            using (var writer = new XmlTextWriter(text))
            {
                ZoneList.ParticularZone(1).WriteXMLDetails(writer);
            }
            // The default name is the zone resource word, a space and the ID, written as a
            // self-closing element with ID and Name attributes.
            Assert.Equal("<Zone ID=\"1\" Name=\"" + Resources.Zone_Zone + " 1\" />", text.ToString());

            var reader = new XmlTextReader(new StringReader("<Zone ID=\"1\" Name=\"Plant room\" />"));
            // `Read` moves the reader onto the element before its attributes are imported.
            reader.Read();
            ZoneList.ParticularZone(1).ImportDetailsFromXML(reader);
            Assert.Equal("Plant room", ZoneList.ParticularZone(1).ZoneName);
        }

        [Fact]
        public void AnIdAboveTheMaximumIsOutOfRange()
        {
            // The range error arrives wrapped in a `TargetInvocationException`, so the test
            // unwraps it to check the code; `MAXIMUM_POSSIBLE_ZONES` itself is accepted, so the
            // bound is inclusive.
            var error = Assert.Throws<TargetInvocationException>(() => new ZoneList(Zone.MAXIMUM_POSSIBLE_ZONES + 1, 8));
            Assert.Equal(ResultCode.ERROR_RANGE, Assert.IsType<TELLERAException>(error.InnerException).ErrorCode);
            new ZoneList(Zone.MAXIMUM_POSSIBLE_ZONES, 8);
            Assert.NotNull(ZoneList.ParticularZone(Zone.MAXIMUM_POSSIBLE_ZONES));
        }
    }
}
