using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace GravityPong.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRunsSignInAndStorageSelectionToTheTitle()
        {
            using (Harness h = new Harness(start: false))
            {
                Assert.Equal("INITIAL", h.State);
                h.Press(0, Pads.Start);
                h.Until(() => h.State == "TITLE");
                Assert.Equal("", Utility.message);
                Assert.NotNull(Utility.storageDevice);
            }
        }

        [Fact]
        public void StartAgainInASecondGame()
        {
            using (Harness h = new Harness())
            {
                Assert.Equal("TITLE", h.State);
            }
        }
    }
}
