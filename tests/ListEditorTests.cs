/*
 * Drives the four multi-pick list editors on the shared example site the way an editor would. Each
 * test opens a page from a query naming the data type and its settings, and clicks tree nodes to
 * add them to the list box. It presses Up, Down or Remove with an item picked, then saves and
 * checks both the stored text and a freshly loaded page. The SoldaTro types end every id with a
 * comma, while the umbracoControls types join ids without a trailing one.
 */
using Xunit;

namespace SoldaTro.Tests
{
    /// <summary>
    /// The four list editors on the example host page, used as an editor uses them. Tests that
    /// don't save compare before and after, since the page shows what was last saved.
    /// </summary>
    [Collection("Example site")]
    public class ListEditorTests
    {
        private readonly ExampleSite _Site;

        public ListEditorTests(ExampleSite Site)
        {
            _Site = Site;
        }

        [Fact]
        public void ContentTreeViewPicksOrdersAndSavesDocuments()
        {
            string Url = _Site.Url("type=SoldaTro.DataTypes.ContentTreeDataType&id=1060&Location=../..");
            EditorPage Page = new EditorPage(Url);
            Assert.Equal(new[] { "Home", "News", "About", "Archive" }, Page.TreeNodes);

            Assert.Equal(new[] { "First Story", "Second Story" }, Page.Expand("0_0", "1060"));
            // Each click appends that node, so the list follows click order: Second Story, About,
            // Archive.
            Page.Click("0_0_1");
            Page.Click("0_1");
            Page.Click("1");
            Assert.Equal(new[] { "1062:Second Story", "1070:About", "1100:Archive" }, Page.Listed);

            // Up on 1070 gives 1070, 1062, 1100; Down on 1062 gives 1070, 1100, 1062; removing
            // 1100 leaves 1070, 1062.
            Page.Press("Up", "1070");
            Page.Press("Down", "1062");
            Page.Press("Remove", "1100");
            Assert.Equal(new[] { "1070:About", "1062:Second Story" }, Page.Listed);

            Page.Press("Save");
            Assert.Equal("1070,1062,", Page.Stored);
            Assert.Equal(new[] { "1070:About", "1062:Second Story" }, new EditorPage(Url).Listed);
        }

        [Fact]
        public void MediaTreeViewPicksAndSavesMedia()
        {
            string Url = _Site.Url("type=SoldaTro.DataTypes.MediaDataType");
            EditorPage Page = new EditorPage(Url);
            Assert.Equal(new[] { "Photos", "Beach", "Forest", "Logo" }, Page.TreeNodes);

            // "1" adds Logo (2100) and "0_0" adds Beach (2001); Up on 2001 makes the order 2001,
            // 2100.
            Page.Click("1");
            Page.Click("0_0");
            Page.Press("Up", "2001");
            Page.Press("Save");
            Assert.Equal("2001,2100,", Page.Stored);
            Assert.Equal(new[] { "2001:Beach", "2100:Logo" }, new EditorPage(Url).Listed);
        }

        [Fact]
        public void EarlierContentTreeViewSavesWithoutTrailingComma()
        {
            string Url = _Site.Url("type=umbracoControls.DataTypes.ContentTreeDataType&Location=1050");
            EditorPage Page = new EditorPage(Url);
            Assert.Equal(new[] { "Home", "News", "About" }, Page.TreeNodes);

            Assert.Equal(new[] { "First Story", "Second Story" }, Page.Expand("0_0", "1060"));
            // Adds First Story (1061), then Home (1050). Removing 1061 and adding About (1070)
            // leaves 1050, 1070.
            Page.Click("0_0_0");
            Page.Click("0");
            Page.Press("Remove", "1061");
            Page.Click("0_1");
            Page.Press("Save");
            Assert.Equal("1050,1070", Page.Stored);
            Assert.Equal(new[] { "1050:Home", "1070:About" }, new EditorPage(Url).Listed);
        }

        [Fact]
        public void EarlierMediaTreeViewSavesWithoutTrailingComma()
        {
            string Url = _Site.Url("type=umbracoControls.DataTypes.MediaDataType&DocumentType=Image");
            EditorPage Page = new EditorPage(Url);
            // The test expects the click on Photos ("0") to add nothing under DocumentType=Image.
            // That leaves Forest and Logo, and Down on 2002 reverses them.
            Page.Click("0_1");
            Page.Click("0");
            Page.Click("1");
            Page.Press("Down", "2002");
            Page.Press("Save");
            Assert.Equal("2100,2002", Page.Stored);
            Assert.Equal(new[] { "2100:Logo", "2002:Forest" }, new EditorPage(Url).Listed);
        }

        [Fact]
        public void AliasFilterAddsOnlyItemsOfThatType()
        {
            EditorPage Content = new EditorPage(_Site.Url("type=SoldaTro.DataTypes.ContentTreeDataType&Location=/Home&DocumentType=newsItem"));
            // Compared with the list before the click, since the page starts from whatever was
            // last saved; a node of another alias must leave it unchanged.
            string[] Before = Content.Listed;
            Content.Click("0");
            Assert.Equal(Before, Content.Listed);

            EditorPage Media = new EditorPage(_Site.Url("type=SoldaTro.DataTypes.MediaDataType&DocumentType=Image"));
            Before = Media.Listed;
            Media.Click("0");
            Assert.Equal(Before, Media.Listed);
        }

        [Fact]
        public void LocationAndDocumentChildrenShapeTheRoots()
        {
            // Location sets the node the tree starts from, while Document Children=0 with id=1050
            // is expected to give News and About as roots.
            Assert.Equal(new[] { "About", "Team" }, new EditorPage(_Site.Url("type=SoldaTro.DataTypes.ContentTreeDataType&Location=1070")).TreeNodes);
            Assert.Equal(new[] { "Photos", "Beach", "Forest" }, new EditorPage(_Site.Url("type=SoldaTro.DataTypes.MediaDataType&Location=2000")).TreeNodes);
            Assert.Equal(new[] { "News", "About" }, new EditorPage(_Site.Url("type=SoldaTro.DataTypes.ContentTreeDataType&id=1050&Document%20Children=0")).TreeNodes);
        }

        [Fact]
        public void UpOnTheFirstItemAndRemoveWithNothingPickedChangeNothing()
        {
            EditorPage Page = new EditorPage(_Site.Url("type=SoldaTro.DataTypes.ContentTreeDataType&id=1050"));
            Page.Click("0");
            Page.Click("1");
            string[] Before = Page.Listed;
            // Up on the first item has nowhere to go, and Remove posts no list-box value because
            // nothing is picked, so both leave the list as it was.
            Page.Press("Up", Before[0].Split(':')[0]);
            Assert.Equal(Before, Page.Listed);
            Page.Press("Remove");
            Assert.Equal(Before, Page.Listed);
        }
    }
}
