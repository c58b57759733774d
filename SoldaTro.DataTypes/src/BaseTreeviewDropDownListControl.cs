/*
 * An abstract UpdatePanel that builds a read-only text box and a TreeView inside a bordered,
 * scrolling panel, and lets subclasses supply the tree's content. Subclasses fill nodes in
 * PopulateTreeView, which runs when the tree asks for a node's children on demand. They can finish
 * their own setup in ChildControlsCreated, which is called once both controls are in the panel. A
 * change of the tree's selected node is passed on as this control's SelectionChanged event. The
 * picked id lives as text in view state under "Selected", and ToInt and ToStr turn loose values
 * into 0 or an empty string.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SoldaTro.DataTypes
{
    /// <summary>
    /// An UpdatePanel holding a text box that shows the picked item's name, with the tree to pick
    /// it from in a scrolling panel under it.
    /// </summary>
    public abstract class BaseTreeviewDropDownListControl : UpdatePanel
    {
        public delegate void SelectionChangedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised only from _Nodes_SelectedNodeChanged, with this control as sender rather than the
        /// tree, and always with EventArgs.Empty.
        /// </summary>
        public event SelectionChangedDelegate SelectionChanged;

        protected readonly string ImagePath = "/umbraco/images/umbraco/";

        private TextBox _TextBox;
        private TreeView _Nodes;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Child controls are made in OnInit so that view state and postback events find them.
            EnsureChildControls();
        }

        /// <summary>
        /// The picked id as text, kept across postbacks in view state.
        /// </summary>
        public string Selected {
            // ToStr turns a missing entry into an empty string, so the getter never returns null,
            // even before anything has been picked.
            get { return ToStr(ViewState["Selected"]); }
            set { ViewState["Selected"] = value; }
        }

        public int ToInt(object Value)
        {
            int Result;
            // Anything that doesn't parse as an int gives 0: "1062" gives 1062, while null, "",
            // "abc" or "99999999999" (overflow) all give 0, so 0 also stands for "no number".
            return Value != null && int.TryParse(Value.ToString(), out Result) ? Result : 0;
        }

        public string ToStr(object Value)
        {
            // DBNull and null both give an empty string; other values go through Convert.ToString,
            // so 1062 gives "1062".
            return Value == null || Value is DBNull ? string.Empty : Convert.ToString(Value);
        }

        /// <summary>
        /// These getters return null until CreateChildControls has run; OnInit makes sure it runs
        /// early.
        /// </summary>
        protected TextBox TextBox {
            get { return _TextBox; }
        }

        protected TreeView TreeView {
            get { return _Nodes; }
        }

        protected override void CreateChildControls()
        {
            _TextBox = new TextBox();
            // A fixed ID keeps the text box's client id and posted field name the same on every
            // request.
            _TextBox.ID = "Text";
            _TextBox.ReadOnly = true;
            _TextBox.Width = new Unit("300px");

            _Nodes = new TreeView();
            _Nodes.ShowExpandCollapse = true;
            _Nodes.EnableClientScript = true;
            // Only the first level below the roots renders expanded; deeper nodes wait for a
            // click.
            _Nodes.ExpandDepth = 1;
            // Both handlers only forward the tree's events to this class's hooks, so subclasses
            // never attach to the tree themselves.
            _Nodes.SelectedNodeChanged += new EventHandler(_Nodes_SelectedNodeChanged);
            _Nodes.TreeNodePopulate += new TreeNodeEventHandler(_Nodes_TreeNodePopulate);

            // The fixed 150px height with overflow auto keeps a large tree from stretching the
            // page; it scrolls inside the box instead.
            Panel NodePanel = new Panel();
            NodePanel.Style.Add("border", "1px solid #999");
            NodePanel.Style.Add("width", "300px");
            NodePanel.Style.Add("height", "150px");
            NodePanel.Style.Add("overflow", "auto");
            NodePanel.Style.Add("background-color", "white");
            NodePanel.Controls.Add(_Nodes);

            // Adding to ContentTemplateContainer puts both controls inside the update panel, so
            // clicks and expands refresh them without a full page load.
            ContentTemplateContainer.Controls.Add(_TextBox);
            ContentTemplateContainer.Controls.Add(NodePanel);

            // Called last, so overrides can rely on both TextBox and TreeView being set.
            ChildControlsCreated();
        }

        protected virtual void ChildControlsCreated()
        { }

        private void _Nodes_TreeNodePopulate(object sender, TreeNodeEventArgs e)
        {
            PopulateTreeView(e);
        }

        private void _Nodes_SelectedNodeChanged(object sender, EventArgs e)
        {
            // The null check keeps a selection without subscribers from throwing.
            if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The default adds nothing, so a node marked to load on demand stays empty unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual void PopulateTreeView(TreeNodeEventArgs e)
        { }
    }
}
