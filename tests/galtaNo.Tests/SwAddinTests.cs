/*
 * Checks that connecting the add-in registers its seven commands on the host and that
 * disconnecting removes all of them.
 */
using System.Linq;
using SW_API;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace galtaNo.Tests
{
    public class SwAddinTests
    {
        [Fact]
        public void ConnectAddsTheSevenCommandsAndDisconnectRemovesThem()
        {
            var host = new SolidWorksInstance();
            var addin = new SwAddin();

            Assert.True(addin.ConnectToSW(host, 1));
            Assert.Same(host, addin.SWInstance);
            Assert.Equal(new[] { 1, 3, 4, 7, 8, 9, 10 }, host.CommandItems.Select(c => c.Id).OrderBy(i => i));
            Assert.Equal((int)MainItems.DxfToBody, host.CommandItems.Single(c => c.Name == "DXF to body").Id);

            Assert.True(addin.DisconnectFromSW());
            Assert.Empty(host.CommandItems);
        }
    }
}
