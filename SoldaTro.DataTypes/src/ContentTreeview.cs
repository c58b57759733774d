/*
 * Shows a document tree beside a list box, and the list box collects the documents picked from the
 * tree. The roots come from Functions.GetDocumentFromPath, using the Location setting and the
 * page's "id" query value, and are built only on the first load. Children are added one level at a
 * time: for roots they are added up front when DocumentChildren is on, and for deeper nodes on
 * demand through PopulateTreeView. Each tree selection, and each id in an assigned Selected
 * string, goes through AddDocumentToListBox. That method skips duplicates, unknown ids and
 * documents whose type alias differs from DocumentType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using umbraco;
using umbraco.cms.businesslogic.web;

namespace SoldaTro.DataTypes
{
    [ToolboxData("<{0}:ContentTreeview runat=server></{0}:ContentTreeview>")]
    public class ContentTreeview : BaseTreeviewControl
    {
        private const string ImagePath = "/umbraco/images/umbraco/";
        private Unit _ButtonWidth = new Unit("60px");

        public string Selected {
            get {
                List<string> Entries = new List<string>();

                foreach (ListItem Item in ListBox.Items) {
                    Entries.Add(Item.Value);
                }

                // Always ends in a comma: items 1051 and 1062 give "1051,1062,", and an empty list
                // gives ",".
                return string.Join(",", Entries.ToArray()) + ",";
            }
            set {
                // The list box must exist before items are added to it.
                EnsureChildControls();
                // Ids are added one by one, so existing items stay and repeats are dropped by
                // AddDocumentToListBox.
                foreach (string DocumentId in value.Split(",".ToArray()))
                    this.AddDocumentToListBox(DocumentId);
            }
        }

        public string DocumentType {
            get {
                return ToStr(ViewState["DocumentType"]);
            }
            set {
                ViewState["DocumentType"] = value;
            }
        }

        public int DocumentId {
            get {
                // The current page's document id; a relative Location is resolved from this
                // document.
                return ToInt(this.Page.Request.QueryString["id"]);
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

        public string DocumentChildren {
            get {
                // Gives "1" when children are shown and "0" otherwise.
                return Math.Abs(Convert.ToInt32(this._DocumentChildren)).ToString();
            }
            set {
                // Any nonzero number becomes true: "1" or "-3" turn children on, and "0" turns
                // them off.
                this._DocumentChildren = Convert.ToBoolean(Math.Abs(ToInt(value)));
            }
        }
        /// <summary>
        /// A plain field rather than view state; it is read only while the first-load tree is
        /// built, and it defaults to showing children.
        /// </summary>
        private bool _DocumentChildren = true;

        private void AddDocumentToListBox(string DocumentId)
        {
            // The whole lookup is wrapped, so any failure while loading a document just leaves the
            // list unchanged.
            try {
                Document Document;

                // Non-numeric ids and ids already listed are skipped before any document is
                // loaded.
                if (umbraco.helper.IsNumeric(DocumentId) && ListBox.Items.FindByValue(DocumentId) == null) {
                    Document = new Document(Convert.ToInt32(DocumentId));

                    // An empty DocumentType admits every document; otherwise the content type
                    // alias must match, case included.
                    if (Document != null &&
                        Document.Id != 0 &&
                        (DocumentType == string.Empty || string.Compare(this.DocumentType, Document.ContentType.Alias) == 0))
                        ListBox.Items.Add(new ListItem(Document.Text, Document.Id.ToString()));
                }
            } catch {
            }
        }

        protected override void PopulateTreeView(TreeNodeEventArgs e)
        {
            // The node's value holds the document id set when the node was created.
            Document Document = new Document(Convert.ToInt32(e.Node.Value));

            // Documents without children add nothing, so the node simply stays empty.
            if (Document != null && Document.Id != 0 && Document.ChildCount != 0)
                this.PopulateTreeviewFromDocument(e.Node, Document);
        }

        private void PopulateTreeviewFromDocument(TreeNode TreeNode, Document Document)
        {
            foreach (Document Child in Document.Children) {
                TreeNode NewTreeNode = new TreeNode();

                NewTreeNode.Text = Child.Text;
                NewTreeNode.Value = Child.Id.ToString();
                NewTreeNode.Expanded = false;

                // Nodes with children get an expand marker and are filled later through
                // PopulateTreeView, which keeps each load to one level.
                if (Child.ChildCount != 0)
                    NewTreeNode.PopulateOnDemand = true;
                else
                    NewTreeNode.PopulateOnDemand = false;

                // Icon values starting with "." are not used as file names; the generic folder
                // image is shown instead.
                if (Child.ContentType.IconUrl.StartsWith("."))
                    NewTreeNode.ImageUrl = ContentTreeview.ImagePath + "folder.gif";
                else
                    NewTreeNode.ImageUrl = ContentTreeview.ImagePath + Child.ContentType.IconUrl;

                TreeNode.ChildNodes.Add(NewTreeNode);
            }
        }

        protected override void ChildControlsCreated()
        {
            // Hooked on every request, postbacks included, so a selection made on the tree reaches
            // the list box.
            this.SelectionChanged += new SelectionChangedDelegate(this.ContentTreeview_SelectionChanged);

            // On postbacks the roots are not rebuilt here.
            if (!base.Page.IsPostBack) {
                foreach (Document Document in Functions.GetDocumentFromPath(this.DocumentId, this.Location)) {
                    TreeNode NewTreeNode = new TreeNode();

                    // A root without a usable name, meaning empty or "-1", is labelled "Content".
                    NewTreeNode.Text = (Document.Text != string.Empty && Document.Text != "-1" ? Document.Text : "Content");
                    NewTreeNode.Value = Document.Id.ToString();
                    NewTreeNode.ImageUrl = ContentTreeview.ImagePath + "folder.gif";
                    NewTreeNode.Expanded = false;

                    // Root children are loaded up front only when DocumentChildren is on;
                    // otherwise the roots show without children.
                    if (this._DocumentChildren == true)
                        this.PopulateTreeviewFromDocument(NewTreeNode, Document);

                    TreeView.Nodes.Add(NewTreeNode);
                }
            }
        }

        private void ContentTreeview_SelectionChanged(object sender, EventArgs e)
        {
            // The tree's selected value is a document id, so clicking a node adds that document if
            // it passes the same checks as ids set through Selected.
            this.AddDocumentToListBox(TreeView.SelectedValue);
        }
    }
}
