using System.Collections.Generic;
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
            read.LoadFromBytes(written.GetAsByteArray());

            Assert.Equal(7, read.GetSimpleValueException<int>("lives"));
            Assert.Equal(0.25f, read.GetSimpleValueException<float>("volume"));
            Assert.Equal("default_boys_character", read.GetSimpleValueException<string>("name"));
            Assert.True(read.GetSimpleValueException<bool>("muted"));
            List<string> opened;
            Assert.True(read.GetList(out opened, "opened", new List<string>()));
            Assert.Equal(new[] { "a", "b" }, opened);
        }
    }
}
