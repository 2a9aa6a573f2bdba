/*
 * Tests for the static helpers of ArgonUtilities: formatting track lengths and numbers, converting
 * milliseconds, shuffling a list, reading a date out of a name, and wrapping a string in a
 * PROPVARIANT. Each test calls the helpers directly with fixed inputs and shares no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArgonLibrary;
using PortableDeviceApiLib;
using Xunit;

namespace Tests
{
    public class ArgonUtilitiesTests
    {
        [Fact]
        public void FormatsTrackLengthsAndNumbers()
        {
            // 3725000 ms is 3725 s, which is 1 h 2 min 5 s, so each part is padded to two digits.
            Assert.Equal("01:02:05", ArgonUtilities.formatTrackLength(3725000));
            // 360059000 ms is 100 h 0 min 59 s, so the hours field grows past two digits.
            Assert.Equal("100:00:59", ArgonUtilities.formatTrackLength(360059000));
            Assert.Equal("07", ArgonUtilities.formatTrackNumber(7));
            Assert.Equal("12", ArgonUtilities.formatTrackNumber(12));
            // 215999 ms gives 215, not 216, so the fraction of a second is dropped rather than
            // rounded.
            Assert.Equal(215, ArgonUtilities.millisecondsToSeconds(215999));
        }

        [Fact]
        public void RandomiseListEmptiesTheListAndKeepsEveryItem()
        {
            List<int> list = Enumerable.Range(1, 20).ToList();
            List<int> shuffled = ArgonUtilities.randomiseList(list);
            // randomiseList takes items out of the list it is given, so the caller's list ends up
            // empty.
            Assert.Empty(list);
            // Sorting the result checks that no item was lost or repeated without depending on the
            // random order.
            Assert.Equal(Enumerable.Range(1, 20), shuffled.OrderBy(i => i));
        }

        [Fact]
        public void ParsesArgonDateStringsAndFallsBackToNow()
        {
            Assert.Equal(new DateTime(2010, 5, 1, 10, 20, 30), ArgonUtilities.parseArgonDateStr("2010_05_01 10X20X30.zhs"));
            // The time is taken before the call, so a fallback to the current time must fall
            // between this and the later read.
            DateTime before = DateTime.Now;
            Assert.InRange(ArgonUtilities.parseArgonDateStr("no date"), before, DateTime.Now);
        }

        [Fact]
        public void StringToPropVariantCarriesTheString()
        {
            tag_inner_PROPVARIANT value;
            ArgonUtilities.StringToPropVariant("o2", out value);
            Assert.Equal("o2", value.pwszVal);
        }
    }
}
