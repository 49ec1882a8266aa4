/*
 * Tests the storage layer and one math helper. BinaryStorage values of each kind are written,
 * turned into bytes and loaded into a fresh instance to prove the round trip. Other cases cover a
 * short BinaryReader string read, a dictionary that falls back to its defaults when one stored
 * entry is gone, StorageData containers whose defaults survive edits made through Value, and a
 * point placed along a segment.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class StorageTests
    {
        [Fact]
        public void BinaryStorageBytesReadBackEveryKindOfValue()
        {
            var written = new BinaryStorage();
            written.SetSimpleValue("lives", 7);
            written.SetSimpleValue("volume", 0.25f);
            written.SetSimpleValue("name", "default_boys_character");
            written.SetSimpleValue("muted", true);
            written.SetList(new List<string> { "a", "b" }, "opened");

            var read = new BinaryStorage();
            // Reading from a second instance means every value asserted below has passed through
            // the byte array, not through the writer's memory.
            read.LoadFromBytes(written.GetAsByteArray());

            Assert.Equal(7, read.GetSimpleValueException<int>("lives"));
            Assert.Equal(0.25f, read.GetSimpleValueException<float>("volume"));
            Assert.Equal("default_boys_character", read.GetSimpleValueException<string>("name"));
            Assert.True(read.GetSimpleValueException<bool>("muted"));
            List<string> opened;
            // GetList returns true because the key exists; the empty list passed is used only when
            // nothing is stored.
            Assert.True(read.GetList(out opened, "opened", new List<string>()));
            Assert.Equal(new[] { "a", "b" }, opened);
        }

        [Fact]
        public void AShortReadOfAStringDropsItsOddByte()
        {
            // The requested length 4 exceeds the 3 bytes available: the pair 97, 0 yields "a" and
            // the lone trailing byte is dropped instead of throwing.
            Assert.Equal("a", new BinaryReader(new MemoryStream(new byte[] { 97, 0, 98 })).GetString(4));
        }

        [Fact]
        public void ADictionaryMissingAValueFallsBackToTheDefaultPairs()
        {
            var storage = new BinaryStorage();
            storage.SetDictionary(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }, "d");
            // Removes one of the keys SetDictionary wrote under the "d" prefix, leaving the stored
            // dictionary incomplete.
            storage.DeleteKey("d_dvs_l_1");
            Dictionary<string, int> read;
            // With an entry missing, GetDictionary returns false and hands back the default pairs
            // whole, never a partial dictionary.
            Assert.False(storage.GetDictionary(out read, "d", new Dictionary<string, int> { { "x", 9 } }));
            Assert.Equal(new Dictionary<string, int> { { "x", 9 } }, read);
        }

        [Fact]
        public void EditsThroughValueLeaveTheDefaultsForTheNextReset()
        {
            var list = new StorageDataMultyValueList<LivesIAPInfo>("l", new List<LivesIAPInfo>());
            list.Value.Add(new LivesIAPInfo());
            // Adding through Value must not change the stored default, so this reset brings back
            // an empty list.
            list.ResetToDefault();
            Assert.Empty(list.Value);
            var dictionary = new StorageDataSimpleDictionary<string, int>("d", new Dictionary<string, int>());
            // Resetting before the edit makes the check cover a Value produced by a reset, not
            // only the one set up by the constructor.
            dictionary.ResetToDefault();
            dictionary.Value.Add("a", 1);
            dictionary.ResetToDefault();
            Assert.Empty(dictionary.Value);
        }

        [Fact]
        public void HalfTheLengthOfASegmentIsItsMidpoint()
        {
            // The point follows the ratio of the two lengths passed, 1 to 2, not the true segment
            // length of about 4.47, so it lands halfway at (1, 2).
            Assert.Equal(new Vector2(1f, 2f), CzMathUtils.GetSegmentPartPointByLenght(Vector2.zero, new Vector2(2f, 4f), 1f, 2f));
        }
    }
}
