/*
 * Fills the base tree with media items and keeps the chosen media ids in the list. On the first
 * request it adds one root node for each starting item, either the one given by Location or the
 * root media, and loads each root's children at once. Deeper children load on expand through
 * PopulateTreeView. Selecting a node adds the item to the list if it passes the MediaType filter,
 * and Selected turns the list into and out of a comma-separated id string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using umbraco;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic.media;
using umbraco.cms.businesslogic;

namespace umbracoControls.DataTypes {
    [ToolboxData("<{0}:MediaTreeview runat=server></{0}:MediaTreeview>")]
    public class MediaTreeview : BaseTreeviewControl {
        private const string ImagePath = "/umbraco/images/umbraco/";

        public string Selected {
            // List values are joined in order, for example "2001,2010". No items gives an empty
            // string.
            get {
                List<string> Items = new List<string>();
                foreach (ListItem Val in ListBox.Items)
                    Items.Add(Val.Value);
                return string.Join(",", Items.ToArray());
            }
            set {
                // EnsureChildControls makes sure the list exists. New ids are appended to what is
                // already there.
                EnsureChildControls();
                foreach(string MediaId in value.Split(",".ToArray()))
                    AddMediaToListBox(MediaId);
            }
        }
        public string MediaType {
            get { return ToStr(ViewState["MediaType"]); }
            set { ViewState["MediaType"] = value; }
        }
        public string Location {
            get { return ToStr(ViewState["Location"]); }
            set { ViewState["Location"] = value; }
        }
        /// <summary>
        /// A numeric Location that loads an item with the same id becomes the single root. Anything
        /// else, including an exception that is only written to debug output, gives all root media.
        /// </summary>
        private Media[] GetInitalMediaItems() {
            try {
                if (Location.Length != 0) {
                    if (helper.IsNumeric(Location)) {
                        Media Root = new Media(Convert.ToInt32(Location));
                        if(Root != null && Root.Id == Convert.ToInt32(Location)){
                            return new Media[] { Root };
                        }
                    }
                }
            }
            catch (Exception ex) {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
            return Media.GetRootMedias();
        }
        private void AddMediaToListBox(string MediaId) {
            try {
                // Non-numeric ids and ids already listed are skipped.
                if (helper.IsNumeric(MediaId) && ListBox.Items.FindByValue(MediaId) == null) {
                    Media TMedia = new Media(Convert.ToInt32(MediaId));
                    // An id that loads as 0 is dropped. When MediaType is set, it must match the
                    // item's type alias exactly. Failures are swallowed.
                    if (TMedia != null && TMedia.Id != 0 && (this.MediaType == string.Empty || string.Compare(MediaType, TMedia.ContentType.Alias) == 0 ))
                        ListBox.Items.Add(new ListItem(TMedia.Text, TMedia.Id.ToString()));
                }
            }
            catch {

            }
        }
        protected override void PopulateTreeView(System.Web.UI.WebControls.TreeNodeEventArgs e) {
            Media Media = new Media(Convert.ToInt32(e.Node.Value));
            // Leaf items add no nodes.
            if (Media != null && Media.Id != 0 && Media.ChildCount != 0) {
                PopulateTreeviewFromMedia (e.Node, Media);
            }
        }
        private void PopulateTreeviewFromMedia(TreeNode TreeNode, Media Media) {
            Media[] Children = Media.Children;
            for (int i = 0; i < Children.Length; i++) {
                Media Child = Children[i];
                
                TreeNode Node = new TreeNode();
                Node.Text = Child.Text;    
                Node.Value = Child.Id.ToString();                
                Node.Expanded = false;
                if (Child.ChildCount != 0) 
                    Node.PopulateOnDemand = true; 
                else 
                    Node.PopulateOnDemand = false;
                // An icon starting with "." becomes the folder image. Otherwise the icon name is
                // appended to ImagePath.
                if(Child.ContentType.IconUrl.StartsWith("."))
                    Node.ImageUrl = ImagePath + "folder.gif";
                else
                    Node.ImageUrl = ImagePath + Child.ContentType.IconUrl;
                TreeNode.ChildNodes.Add(Node);
            }
        }
        protected override void ChildControlsCreated() {
            SelectionChanged += new SelectionChangedDelegate(MediaTreeview_SelectionChanged);

            // Roots are built only on the first request, because on postbacks the tree restores
            // its nodes from view state.
            if (!this.Page.IsPostBack) {
                Media[] Medias = GetInitalMediaItems();
                for (int i = 0; i < Medias.Length; i++) {
                    Media OpenMedia = Medias[i];
                    TreeNode NewTreeNode = new TreeNode();
                    // A root with empty or "-1" text is labelled "Media Library".
                    NewTreeNode.Text = OpenMedia.Text != string.Empty && OpenMedia.Text != "-1" ? OpenMedia.Text : "Media Library";
                    NewTreeNode.Value = OpenMedia.Id.ToString();
                    NewTreeNode.ImageUrl = ImagePath + "folder.gif";
                    NewTreeNode.Expanded = false;
                    PopulateTreeviewFromMedia(NewTreeNode, OpenMedia);
                    TreeView.Nodes.Add(NewTreeNode);
                }
            }
        }
        private void MediaTreeview_SelectionChanged(object sender, EventArgs e) {
            AddMediaToListBox(TreeView.SelectedValue);
        }
    }
}
