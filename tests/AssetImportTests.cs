using System.IO;
using System.Text;
using WorldBuilder.AssetManagment;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class AssetImportTests
    {
        private readonly AssetImport m_Importer = new AssetImport();

        [Fact]
        public void ImportsText()
        {
            Assert.Equal("Hallo, Welt – ü", m_Importer.ImportText(new MemoryStream(Encoding.UTF8.GetBytes("Hallo, Welt – ü"))));
        }

        [Fact]
        public void ImportsVideoAsItsUrl()
        {
            Assert.Equal("/videos/intro.mp4", m_Importer.ImportVideoFileUrl("/videos/intro.mp4"));
        }
    }
}
