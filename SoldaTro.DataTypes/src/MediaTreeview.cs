/*
 * Media version of the document picker: a tree of media items beside a list box that collects the
 * picked items as comma-separated ids. On the first load, GetInitalMediaItems chooses the roots:
 * either the single item named by a numeric Location, or the media library roots. Each root gets
 * its direct children at once, and deeper levels are filled on demand through PopulateTreeView.
 * Tree selections and ids assigned to Selected both go through AddMediaToListBox, which drops
 * duplicates, unknown ids and items whose type alias differs from MediaType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using umbraco;
using umbraco.cms.businesslogic.media;

namespace SoldaTro.DataTypes
{
    [ToolboxData("<{0}:MediaTreeview runat=server></{0}:MediaTreeview>")]
    public class MediaTreeview : BaseTreeviewControl
    {
        private const string ImagePath = "/umbraco/images/umbraco/";
        private Unit _ButtonWidth = new Unit("60px");

        public string Selected {
            get {
                List<string> Entries = new List<string>();

                foreach (ListItem Item in ListBox.Items)
                    Entries.Add(Item.Value);

                // Comma-joined ids with a trailing comma, for example "1100,1102,"; an empty list
                // gives ",".
                return string.Join(",", Entries.ToArray()) + ",";
            }
            set {
                // The list box must exist before items are added to it.
                EnsureChildControls();
                // Ids are added one at a time, so earlier entries stay and repeats are skipped.
                foreach (string MediaId in value.Split(",".ToArray()))
                    this.AddMediaToListBox(MediaId);
            }
        }

        public string MediaType {
            get {
                return ToStr(ViewState["MediaType"]);
            }
            set {
                ViewState["MediaType"] = value;
            }
        }

        public string Location {
            get {
                return ToStr(ViewState["Location"]);
            }
            set {
                ViewState["Location"] = value;
            }
        }

        private Media[] GetInitalMediaItems()
        {
            try {
                Media Media;

                // Only a numeric Location is used here; text paths and empty values fall through
                // to the library roots.
                if (Location.Length > 0 && umbraco.helper.IsNumeric(Location)) {
                    Media = new Media(Convert.ToInt32(Location));

                    // The loaded item must carry the requested id; for example, Location "1100"
                    // gives just that item as the single root.
                    if (Media != null && Media.Id == Convert.ToInt32(Location))
                        return new Media[] { Media };
                }
            } catch (Exception ex) {
                // A failed lookup is written to debug output and the library roots are used
                // instead.
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

            // Reached when Location is empty, non-numeric or unmatched, or when the lookup throws.
            return umbraco.cms.businesslogic.media.Media.GetRootMedias();
        }

        private void AddMediaToListBox(string MediaId)
        {
            // Any failure while loading the item just leaves the list unchanged.
            try {
                Media Media;

                // Non-numeric ids and ids already in the list are skipped before any lookup.
                if (umbraco.helper.IsNumeric(MediaId) && ListBox.Items.FindByValue(MediaId) == null) {
                    Media = new Media(Convert.ToInt32(MediaId));

                    // An empty MediaType accepts every item; otherwise the content type alias must
                    // match, case included.
                    if (Media != null && Media.Id != 0 && (MediaType == string.Empty || string.Compare(MediaType, Media.ContentType.Alias) == 0))
                        ListBox.Items.Add(new ListItem(Media.Text, Media.Id.ToString()));
                }
            } catch {
            }
        }

        protected override void PopulateTreeView(TreeNodeEventArgs e)
        {
            // The node's value holds the media id set when the node was built.
            Media Media = new Media(Convert.ToInt32(e.Node.Value));

            if (Media != null && Media.Id != 0 && Media.ChildCount != 0)
                this.PopulateTreeviewFromMedia(e.Node, Media);
        }

        private void PopulateTreeviewFromMedia(TreeNode TreeNode, Media Media)
        {
            foreach (Media Child in Media.Children) {
                TreeNode NewTreeNode = new TreeNode();

                NewTreeNode.Text = Child.Text;
                NewTreeNode.Value = Child.Id.ToString();
                NewTreeNode.Expanded = false;

                // Items with children are marked to load them on demand when expanded.
                if (Child.ChildCount != 0)
                    NewTreeNode.PopulateOnDemand = true;
                else
                    NewTreeNode.PopulateOnDemand = false;

                // Icon values starting with "." are replaced by the generic folder image.
                if (Child.ContentType.IconUrl.StartsWith("."))
                    NewTreeNode.ImageUrl = MediaTreeview.ImagePath + "folder.gif";
                else
                    NewTreeNode.ImageUrl = MediaTreeview.ImagePath + Child.ContentType.IconUrl;

                TreeNode.ChildNodes.Add(NewTreeNode);
            }
        }

        protected override void ChildControlsCreated()
        {
            // Subscribed on every request, so selections made on postbacks are handled.
            this.SelectionChanged += new SelectionChangedDelegate(this.MediaTreeview_SelectionChanged);

            // Roots are built only on the first load.
            if (!base.Page.IsPostBack) {
                Media[] Medias = GetInitalMediaItems();

                foreach (Media Media in Medias) {
                    TreeNode NewTreeNode = new TreeNode();

                    // Roots without a usable name, meaning empty or "-1", show as "Media Library".
                    NewTreeNode.Text = (Media.Text != string.Empty && Media.Text != "-1") ? Media.Text : "Media Library";
                    NewTreeNode.Value = Media.Id.ToString();
                    NewTreeNode.ImageUrl = MediaTreeview.ImagePath + "folder.gif";
                    NewTreeNode.Expanded = false;

                    // Root children are always preloaded here; there is no setting to turn this
                    // off.
                    this.PopulateTreeviewFromMedia(NewTreeNode, Media);

                    TreeView.Nodes.Add(NewTreeNode);
                }
            }
        }

        private void MediaTreeview_SelectionChanged(object sender, EventArgs e)
        {
            // Adds the clicked item if it passes the same checks as ids set through Selected.
            this.AddMediaToListBox(TreeView.SelectedValue);
        }
    }
}
