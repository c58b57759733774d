/*
 * Single-choice media picker: the chosen item is shown by name in a text box and kept as one id in
 * the base Selected value. On the first load, the roots come from GetInitalMediaItems, each with
 * its direct children, and deeper levels are filled on demand through PopulateTreeView. A tree
 * click and an assigned Selected value both go through AddMedia. AddMedia clears the choice for id
 * "0", and otherwise replaces it with a media item that passes the MediaType filter.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using umbraco;
using umbraco.cms.businesslogic.media;

namespace SoldaTro.DataTypes
{
    [ToolboxData("<{0}:MediaTreeviewDropDownList runat=server></{0}:MediaTreeviewDropDownList>")]
    public class MediaTreeviewDropDownList : BaseTreeviewDropDownListControl
    {
        /// <summary>
        /// Hides the base property so that assigning a value looks up the media item instead of
        /// storing the raw string.
        /// </summary>
        public new string Selected {
            get {
                return base.Selected;
            }
            set {
                // Child controls must exist before the text box is written.
                EnsureChildControls();
                // Takes one id, not a comma list; for example, "1100" shows that item's name and
                // keeps "1100".
                this.AddMedia(value);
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

                // Only a numeric Location selects a single root; anything else falls through to
                // the library roots.
                if (Location.Length > 0 && umbraco.helper.IsNumeric(Location)) {
                    Media = new Media(Convert.ToInt32(Location));

                    // The item must carry the requested id to be used as the sole root.
                    if (Media != null && Media.Id == Convert.ToInt32(Location))
                        return new Media[] { Media };
                }
            } catch (Exception ex) {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

            // Used when Location is empty, non-numeric or unmatched, or when the lookup throws.
            return umbraco.cms.businesslogic.media.Media.GetRootMedias();
        }

        private void AddMedia(string MediaId)
        {
            // Any failure in the lookup is swallowed and the current choice stays.
            try {
                Media Media;

                // A non-numeric id changes nothing, so the previous choice stays.
                if (umbraco.helper.IsNumeric(MediaId)) {
                    // "0" means no media: both the shown name and the kept id are cleared.
                    if (MediaId == "0") {
                        this.TextBox.Text = string.Empty;
                        base.Selected = string.Empty;
                    } else {
                        Media = new Media(Convert.ToInt32(MediaId));

                        // An empty MediaType accepts any item; otherwise the alias must match,
                        // case included. An item that fails this leaves the previous choice in
                        // place.
                        if (Media != null && Media.Id != 0 && (MediaType == string.Empty || string.Compare(MediaType, Media.ContentType.Alias) == 0)) {
                            this.TextBox.Text = Media.Text;
                            base.Selected = Media.Id.ToString();
                        }
                    }
                }
            } catch {
            }
        }

        protected override void PopulateTreeView(TreeNodeEventArgs e)
        {
            // The node's value is the media id set when the node was created.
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

                // Items with children are marked so their children load on demand when expanded.
                if (Child.ChildCount != 0)
                    NewTreeNode.PopulateOnDemand = true;
                else
                    NewTreeNode.PopulateOnDemand = false;

                // Icon values starting with "." are replaced by the generic folder image.
                if (Child.ContentType.IconUrl.StartsWith("."))
                    NewTreeNode.ImageUrl = ImagePath + "folder.gif";
                else
                    NewTreeNode.ImageUrl = ImagePath + Child.ContentType.IconUrl;

                TreeNode.ChildNodes.Add(NewTreeNode);
            }
        }

        protected override void ChildControlsCreated()
        {
            // Subscribed on every request, so a click made on a postback is handled.
            this.SelectionChanged += new SelectionChangedDelegate(this.MediaTreeviewDropDownList_SelectionChanged);

            // Roots are built only on the first load.
            if (!base.Page.IsPostBack) {
                Media[] Medias = GetInitalMediaItems();

                foreach (Media Media in Medias) {
                    TreeNode NewTreeNode = new TreeNode();

                    // Roots without a usable name, meaning empty or "-1", are labelled "Media
                    // Library".
                    NewTreeNode.Text = (Media.Text != string.Empty && Media.Text != "-1") ? Media.Text : "Media Library";
                    NewTreeNode.Value = Media.Id.ToString();
                    NewTreeNode.ImageUrl = ImagePath + "folder.gif";
                    NewTreeNode.Expanded = false;

                    this.PopulateTreeviewFromMedia(NewTreeNode, Media);

                    TreeView.Nodes.Add(NewTreeNode);
                }
            }
        }

        private void MediaTreeviewDropDownList_SelectionChanged(object sender, EventArgs e)
        {
            // Clicking a node replaces the current choice with that item if it passes the
            // MediaType filter.
            this.AddMedia(TreeView.SelectedValue);
        }
    }
}
