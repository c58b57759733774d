/*
 * Presents Umbraco content documents in a tree whose node values are document ids, and keeps the
 * chosen document in the inherited Selected value and TextBox. On first load, ChildControlsCreated
 * adds a root node for each document returned by Functions.GetDocumentFromPath for the page id and
 * Location, optionally filling one level of children; deeper levels load on demand through
 * PopulateTreeView. Selecting a tree node, or assigning Selected, goes through AddDocument, which
 * accepts the id only when the document loads and matches DocumentType if one is set. DocumentType
 * and Location live in view state, while DocumentId is read from the request's id query string.
 */
using System;

namespace SoldaTro.DataTypes {
    [System.Web.UI.ToolboxData("<{0}:ContentTreeviewDropDownList runat=server></{0}:ContentTreeviewDropDownList>")]
    public class ContentTreeviewDropDownList : BaseTreeviewDropDownListControl {
        /// <summary>
        /// The setter builds the child controls first because AddDocument writes the TextBox; the
        /// value is then checked, so an id that fails the checks leaves the previous selection in
        /// place.
        /// </summary>
        public new string Selected {
            get {
                return base.Selected;
            }
            set {
                this.EnsureChildControls();
                AddDocument(value);
            }
        }
        /// <summary>
        /// Empty when unset, which AddDocument treats as allowing any content type.
        /// </summary>
        public string DocumentType {
            get {
                return ToStr(this.ViewState["DocumentType"]);
            }
            set {
                this.ViewState["DocumentType"] = value;
            }
        }
        /// <summary>
        /// 0 when the query string has no id or its value is not an integer.
        /// </summary>
        public int DocumentId {
            get {
                return ToInt(this.Page.Request.QueryString["id"]);
            }
        }
        public string Location {
            get {
                return ToStr(this.ViewState["Location"]);
            }
            set {
                this.ViewState["Location"] = value;
            }
        }
        /// <summary>
        /// Decides whether root nodes get their first level of children on first load; true unless
        /// set otherwise.
        /// </summary>
        bool _DocumentChildren = true;
        /// <summary>
        /// Kept as a string for settings: the getter yields "1" or "0", and the setter parses with
        /// ToInt and treats any non-zero number as true, so "-3" becomes true while "0", "" or
        /// "yes" become false.
        /// </summary>
        public string DocumentChildren {
            get {
                return Math.Abs(Convert.ToInt32(_DocumentChildren)).ToString();
            }
            set {
                _DocumentChildren = Convert.ToBoolean(Math.Abs(ToInt(value)));
            }
        }

        private umbraco.cms.businesslogic.web.Document[] GetInitalDocuments()
        {
            try
            {
                umbraco.cms.businesslogic.web.Document ParentDocument;

                if (Location.Length > 0)
                {
                    if (umbraco.helper.IsNumeric(Location))
                    {
                        ParentDocument = new umbraco.cms.businesslogic.web.Document(Convert.ToInt32(Location));
                        if (ParentDocument != null && ParentDocument.Id == Convert.ToInt32(Location)) return new umbraco.cms.businesslogic.web.Document[] { ParentDocument };
                    }
                    else
                    {
                        // Split up the location
                        string[] Path = Location.Split('/');
                        if (Location.StartsWith("/")) ParentDocument = umbraco.cms.businesslogic.web.Document.GetRootDocuments()[0];
                        else ParentDocument = new umbraco.cms.businesslogic.web.Document(DocumentId);

                        if (Location.Trim().Length > 0)
                        {
                            // Itterate through the path
                            foreach (string PathPart in Path)
                            {
                                if (PathPart == "..") ParentDocument = new umbraco.cms.businesslogic.web.Document(ParentDocument.ParentId);
                                else
                                {
                                    umbraco.cms.businesslogic.web.Document[] ChildDocuments = ParentDocument.Children;
                                    foreach (umbraco.cms.businesslogic.web.Document ChildDocument in ChildDocuments)
                                    {
                                        if (String.Compare(ChildDocument.Text, PathPart, true) == 0)
                                        {
                                            ParentDocument = ChildDocument;
                                            break;
                                        }
                                    }
                                }
                            }
                            return ParentDocument.Children;
                        }
                    }
                }
            }
            catch (Exception ex) {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
            return umbraco.cms.businesslogic.web.Document.GetRootDocuments();
        }
        /// <summary>
        /// An id of "0" clears both the text box and the selection. Any other numeric id is loaded
        /// and accepted only when its Id is non-zero and, if DocumentType is set, its content type
        /// alias matches case-sensitively, e.g. DocumentType "newsItem" rejects alias "NewsItem".
        /// Non-numeric input and any exception thrown while loading leave the current selection
        /// untouched.
        /// </summary>
        private void AddDocument(string DocumentId)
        {
            try
            {
                if (umbraco.helper.IsNumeric(DocumentId))
                {
                    if (DocumentId == "0")
                    {
                        TextBox.Text = "";
                        base.Selected = string.Empty;
                    }
                    else
                    {
                        umbraco.cms.businesslogic.web.Document Document = new umbraco.cms.businesslogic.web.Document(Convert.ToInt32(DocumentId));
                        if (Document != null && Document.Id != 0 && (DocumentType == "" || String.Compare(DocumentType, Document.ContentType.Alias) == 0))
                        {
                            base.Selected = Document.Id.ToString();
                            TextBox.Text = Document.Text;
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Node values are the document ids set when nodes are created, and nodes are added only
        /// under a document that has children. A non-numeric value makes Convert.ToInt32 throw, and
        /// nothing here catches it.
        /// </summary>
        protected override void PopulateTreeView(System.Web.UI.WebControls.TreeNodeEventArgs e)
        {
            umbraco.cms.businesslogic.web.Document Document = new umbraco.cms.businesslogic.web.Document(Convert.ToInt32(e.Node.Value));
            if (Document != null && Document.Id != 0 && Document.ChildCount != 0) this.PopulateTreeviewFromDocument(e.Node, Document);
        }
        /// <summary>
        /// Adds exactly one level of children under the given node. Children that have their own
        /// children are marked PopulateOnDemand, so their next level comes through PopulateTreeView
        /// when expanded; the rest stay leaves.
        /// </summary>
        private void PopulateTreeviewFromDocument(System.Web.UI.WebControls.TreeNode TreeNode, umbraco.cms.businesslogic.web.Document Document)
        {
            foreach (umbraco.cms.businesslogic.web.Document ChildDocument in Document.Children)
            {
                System.Web.UI.WebControls.TreeNode NewTreeNode = new System.Web.UI.WebControls.TreeNode();
                NewTreeNode.Text = ChildDocument.Text;
                NewTreeNode.Value = ChildDocument.Id.ToString();
                NewTreeNode.Expanded = false;
                if (ChildDocument.ChildCount != 0) NewTreeNode.PopulateOnDemand = true; else NewTreeNode.PopulateOnDemand = false;
                // An icon URL starting with "." is replaced by folder.gif, and any other URL is
                // appended to ImagePath.
                if (ChildDocument.ContentType.IconUrl.StartsWith(".")) NewTreeNode.ImageUrl = this.ImagePath + "folder.gif"; else { NewTreeNode.ImageUrl = this.ImagePath + ChildDocument.ContentType.IconUrl; }
                TreeNode.ChildNodes.Add(NewTreeNode);
            }
        }
        /// <summary>
        /// Runs on every request, so the SelectionChanged handler is attached each time, but root
        /// nodes are added only on the first load; on postback the TreeView keeps the nodes it
        /// already holds.
        /// </summary>
        protected override void ChildControlsCreated()
        {
            base.SelectionChanged += new BaseTreeviewDropDownListControl.SelectionChangedDelegate(ContentTreeviewDropDownList_SelectionChanged);
            if (!this.Page.IsPostBack)
            {
                System.Web.UI.WebControls.TreeNode NewTreeNode;
                foreach (umbraco.cms.businesslogic.web.Document Document in Functions.GetDocumentFromPath(DocumentId, Location))
                {
                    NewTreeNode = new System.Web.UI.WebControls.TreeNode();
                    // Falls back to "Content" for an empty title or the text "-1".
                    NewTreeNode.Text = (Document.Text != string.Empty && Document.Text != "-1" ? Document.Text : "Content");
                    NewTreeNode.Value = Document.Id.ToString();
                    NewTreeNode.ImageUrl = this.ImagePath + "folder.gif";
                    NewTreeNode.Expanded = false;
                    // When DocumentChildren is off, root nodes get no children and are not marked
                    // PopulateOnDemand, so they cannot be expanded.
                    if (_DocumentChildren) PopulateTreeviewFromDocument(NewTreeNode, Document);
                    base.TreeView.Nodes.Add(NewTreeNode);
                }
            }
        }
        /// <summary>
        /// SelectedValue is the clicked node's document id, which AddDocument checks before showing
        /// it.
        /// </summary>
        private void ContentTreeviewDropDownList_SelectionChanged(object sender, EventArgs e)
        {
            AddDocument(base.TreeView.SelectedValue);
        }

    }
}
