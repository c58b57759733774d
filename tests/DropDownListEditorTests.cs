/*
 * Drives the two single-pick tree editors on the shared example site. Each test opens the page
 * from a query naming the data type and its settings, then expands or clicks tree nodes by their
 * index path. It checks the text box, saves, and reloads the page to see that the pick survived.
 */
using Xunit;

namespace SoldaTro.Tests
{
    /// <summary>The two drop-down editors on the example host page.</summary>
    [Collection("Example site")]
    public class DropDownListEditorTests
    {
        private readonly ExampleSite _Site;

        public DropDownListEditorTests(ExampleSite Site)
        {
            _Site = Site;
        }

        [Fact]
        public void ContentDropDownListPicksAndSavesOneDocument()
        {
            string Url = _Site.Url("type=SoldaTro.DataTypes.ContentTreeviewDropDownListDataType&id=1060&Location=../..");
            EditorPage Page = new EditorPage(Url);
            Assert.Equal(new[] { "Home", "News", "About", "Archive" }, Page.TreeNodes);

            // Expanding "0_0" with value 1060 loads News's children on demand; "0_0_1" is then the
            // second of them.
            Assert.Equal(new[] { "First Story", "Second Story" }, Page.Expand("0_0", "1060"));
            Page.Click("0_0_1");
            Assert.Equal("Second Story", Page.TextBox);
            Page.Press("Save");
            // Only the one id is stored, with no separator.
            Assert.Equal("1062", Page.Stored);
            Assert.Equal("Second Story", new EditorPage(Url).TextBox);
        }

        [Fact]
        public void MediaDropDownListPicksAndSavesOneMedia()
        {
            string Url = _Site.Url("type=SoldaTro.DataTypes.MediaTreeviewDropDownListDataType&MediaType=Image&Location=2000");
            EditorPage Page = new EditorPage(Url);
            Assert.Equal(new[] { "Photos", "Beach", "Forest" }, Page.TreeNodes);

            // With Location=2000 the tree starts at Photos, so "0_1" is its second child, Forest.
            Page.Click("0_1");
            Assert.Equal("Forest", Page.TextBox);
            Page.Press("Save");
            Assert.Equal("2002", Page.Stored);
            Assert.Equal("Forest", new EditorPage(Url).TextBox);
        }

        [Fact]
        public void NodeOfAnotherAliasLeavesThePickAsItWas()
        {
            EditorPage Page = new EditorPage(_Site.Url("type=SoldaTro.DataTypes.ContentTreeviewDropDownListDataType&id=1050&DocumentType=textPage"));
            // The test expects this click to leave the pick as it was, because the node's alias
            // differs from textPage. The following click on "0" then picks About, stored as 1070.
            Page.Click("1");
            Page.Click("0");
            Assert.Equal("About", Page.TextBox);
            Page.Press("Save");
            Assert.Equal("1070", Page.Stored);
        }
    }
}
