/*
 * Fills the base tree with content documents and keeps the chosen document ids in the list. On the
 * first request it adds one root node for each starting document, either the one given by Location
 * or the root documents, and loads each root's children at once. Deeper children load only when
 * their node is expanded, through PopulateTreeView. Selecting a node adds its document to the list
 * if it passes the DocumentType filter, and Selected turns the list into and out of a
 * comma-separated id string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using umbraco;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic.web;
using umbraco.cms.businesslogic;

namespace umbracoControls.DataTypes {
    [ToolboxData("<{0}:ContentTreeview runat=server></{0}:ContentTreeview>")]
    public class ContentTreeview : BaseTreeviewControl {
        private const string ImagePath = "/umbraco/images/umbraco/";

        public string Selected {
            // This returns the values in list order, for example "1050,1062". An empty list gives
            // an empty string.
            get {
                List<string> Items = new List<string>();
                foreach (ListItem Val in ListBox.Items)
                    Items.Add(Val.Value);
                return string.Join(",", Items.ToArray());
            }
            set {
                // The list must exist before ids are added to it. The setter adds to what is
                // already there and does not clear it first.
                EnsureChildControls();
                foreach(string DocumentId in value.Split(",".ToArray()))
                    AddDocumentToListBox(DocumentId);
            }
        }
        public string DocumentType {
            get { return ToStr(ViewState["DocumentType"]); }
            set { ViewState["DocumentType"] = value; }
        }
        public string Location {
            get { return ToStr(ViewState["Location"]); }
            set { ViewState["Location"] = value; }
        }
        /// <summary>
        /// A numeric Location whose document loads with the same id becomes the single root. An
        /// empty, non-numeric or failing Location falls back to all root documents, and any
        /// exception is only written to debug output.
        /// </summary>
        private Document[] GetInitalDocuments() {
            try {
                if (Location.Length != 0) {
                    if (helper.IsNumeric(Location)) {
                        Document Root = new Document(Convert.ToInt32(Location));
                        if(Root != null && Root.Id == Convert.ToInt32(Location)){
                            return new Document[] { Root };
                        }
                    }
                }
            }
            catch (Exception ex) {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
            return Document.GetRootDocuments();
        }
        private void AddDocumentToListBox(string DocumentId) {
            try {
                // Non-numeric ids and ids already in the list are skipped, so setting "5,5" adds
                // document 5 once.
                if (helper.IsNumeric(DocumentId) && ListBox.Items.FindByValue(DocumentId) == null) {
                    Document TDocument = new Document(Convert.ToInt32(DocumentId));
                    // An id that loads as 0 is dropped. When DocumentType is set, only documents
                    // whose content type alias matches it exactly, including case, are added.
                    // Exceptions are swallowed, so bad ids are skipped without notice.
                    if (TDocument != null && TDocument.Id != 0 && (this.DocumentType == string.Empty || string.Compare(DocumentType, TDocument.ContentType.Alias) == 0 ))
                        ListBox.Items.Add(new ListItem(TDocument.Text, TDocument.Id.ToString()));
                }
            }
            catch {

            }
        }
        protected override void PopulateTreeView(System.Web.UI.WebControls.TreeNodeEventArgs e) {
            Document Document = new Document(Convert.ToInt32(e.Node.Value));
            // A node with no children adds nothing.
            if (Document != null && Document.Id != 0 && Document.ChildCount != 0) {
                PopulateTreeviewFromDocument(e.Node, Document);
            }
        }
        /// <summary>
        /// Only one level is added. Children that have their own children are marked
        /// PopulateOnDemand so that expanding them calls PopulateTreeView.
        /// </summary>
        private void PopulateTreeviewFromDocument(TreeNode TreeNode, Document Document) {
            Document[] Children = Document.Children;
            for (int i = 0; i < Children.Length; i++) {
                Document Child = Children[i];
                
                TreeNode Node = new TreeNode();
                Node.Text = Child.Text;    
                Node.Value = Child.Id.ToString();                
                Node.Expanded = false;
                if (Child.ChildCount != 0) 
                    Node.PopulateOnDemand = true; 
                else 
                    Node.PopulateOnDemand = false;
                // An icon value starting with "." is shown as the folder image. Any other value is
                // treated as a file name under ImagePath.
                if(Child.ContentType.IconUrl.StartsWith("."))
                    Node.ImageUrl = ImagePath + "folder.gif";
                else
                    Node.ImageUrl = ImagePath + Child.ContentType.IconUrl;
                TreeNode.ChildNodes.Add(Node);
            }
        }
        protected override void ChildControlsCreated() {
            SelectionChanged += new SelectionChangedDelegate(ContentTreeview_SelectionChanged);

            // Root nodes are only built on the first request. On postbacks the tree restores its
            // nodes from view state, so building them again would duplicate them.
            if (!this.Page.IsPostBack) {
                Document[] Docs = GetInitalDocuments();
                for (int i = 0; i < Docs.Length; i++) {
                    Document OpenDoc = Docs[i];
                    TreeNode NewTreeNode = new TreeNode();
                    // A root whose text is empty or "-1" is labelled "Content".
                    NewTreeNode.Text = OpenDoc.Text != string.Empty && OpenDoc.Text != "-1" ? OpenDoc.Text : "Content";
                    NewTreeNode.Value = OpenDoc.Id.ToString();
                    NewTreeNode.ImageUrl = ImagePath + "folder.gif";
                    NewTreeNode.Expanded = false;
                    PopulateTreeviewFromDocument(NewTreeNode, OpenDoc);
                    TreeView.Nodes.Add(NewTreeNode);
                }
            }
        }
        private void ContentTreeview_SelectionChanged(object sender, EventArgs e) {
            AddDocumentToListBox(TreeView.SelectedValue);
        }
    }
}
