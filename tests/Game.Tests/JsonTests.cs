/*
 * Tests the JSON helper. Objects decode to Hashtable, arrays to ArrayList and every number to
 * double. Malformed text gives null, and a round trip keeps non-ASCII text and escaped quotes
 * intact.
 */
using System.Collections;
using Libraries;
using Xunit;

namespace Game.Tests
{
    public class JsonTests
    {
        [Fact]
        public void DecodesObjectsArraysAndNumbersAsDouble()
        {
            Hashtable table = (Hashtable)JSON.JsonDecode("{\"version\":3,\"list\":[1.5,\"a\",true,null],\"inner\":{\"x\":-2}}");

            Assert.IsType<double>(table["version"]);
            // The number 3 comes back as the double 3.0, so it must be unboxed as double before
            // the cast to int.
            Assert.Equal(3, (int)(double)table["version"]);
            ArrayList list = (ArrayList)table["list"];
            Assert.Equal(new object[] { 1.5, "a", true, null }, list.ToArray());
            Assert.Equal(-2.0, ((Hashtable)table["inner"])["x"]);
        }

        [Fact]
        public void InvalidTextDecodesToNull()
        {
            // An array cut off inside an unfinished object decodes to null, and no exception is
            // raised.
            Assert.Null(JSON.JsonDecode("[{\"version\":1,"));
        }

        [Fact]
        public void EncodeDecodeRoundTrip()
        {
            Hashtable load = new Hashtable();
            load.Add("version", 2.0);
            load.Add("source", "ก/สวัสดี \"q\"");
            ArrayList patch = new ArrayList { load };

            ArrayList back = (ArrayList)JSON.JsonDecode(JSON.JsonEncode(patch));

            Hashtable entry = (Hashtable)back[0];
            Assert.Equal(2.0, entry["version"]);
            Assert.Equal("ก/สวัสดี \"q\"", entry["source"]);
        }
    }
}
