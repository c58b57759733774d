/*
 * Builds a two-pane picker inside an UpdatePanel: a tree of nodes on the left, a list of chosen
 * items on the right, a Remove button between them, and Up and Down buttons that reorder the list.
 * CreateChildControls builds the controls, wires their events and then calls the
 * ChildControlsCreated hook, which is where subclasses fill the tree and add handlers. Tree nodes
 * marked for on-demand loading reach PopulateTreeView through TreeNodePopulate. Each button first
 * changes the list and then raises its matching public event, so subscribers see the list after
 * the change.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace umbracoControls.DataTypes {
    /// <summary>
    /// This class contains the functionality for saving and loading, plus the onscreen render of a treeview
    /// </summary>
    public abstract class BaseTreeviewControl : UpdatePanel {
        /// <summary>
        /// Each button event is raised after its click handler has run, even when the handler made
        /// no change. For example, Up is still raised when the first item is selected.
        /// </summary>
        public delegate void MoveUpDelegate(object sender, EventArgs e);
        public event MoveUpDelegate MoveUp;

        public delegate void MoveDownDelegate(object sender, EventArgs e);
        public event MoveDownDelegate MoveDown;

        public delegate void RemoveDelegate(object sender, EventArgs e);
        public event RemoveDelegate Remove;

        public delegate void SelectionChangedDelegate(object sender, EventArgs e);
        public event SelectionChangedDelegate SelectionChanged;

        /// <summary>
        /// These fields are null until CreateChildControls runs, so code that reads them must call
        /// EnsureChildControls first.
        /// </summary>
        private TreeView _Nodes;
        private ListBox _Selected;
        private Button _Remove;
        private Button _Up;
        private Button _Down;

        /// <summary>
        /// All three buttons share this width.
        /// </summary>
        private Unit _ButtonWidth = new Unit("60px");

        protected override void OnInit(EventArgs e) {            
            // Child controls are built during Init so the tree and list already exist before any
            // later stage reads or fills them.
            base.OnInit(e);
            //the treeview loads at PreRender, so need to ensure its created beforehand
            EnsureChildControls();
        }
        
        //Convert object to Int
        public int ToInt(object Value) {            
            try {
                // Null and DBNull both give 0. Other values are parsed from their string form, so
                // "42" gives 42, while "abc" or "4.5" gives 0.
                if (!(Value is DBNull || Value == null)) {
                    int ReturnValue;
                    if (int.TryParse(Value.ToString(), out ReturnValue)) {
                        return ReturnValue;
                    }
                }
            }
            catch {
 
            }
            return 0;
        }
        //convert object to string
        public string ToStr(object Value) {            
            try {
                // Null and DBNull give an empty string rather than null, so callers can read
                // Length without a null check.
                if (!(Value is DBNull || Value == null)) {
                    return Convert.ToString(Value);
                }
            }
            catch {

            }
            return string.Empty;
        }

        /// <summary>
        /// A reference to treeview used to display the data
        /// </summary>
        protected TreeView TreeView {
            get { return _Nodes; }
        }
        /// <summary>
        /// A reference to the listbox used to contain the selected items
        /// </summary>
        protected ListBox ListBox {
            get { return _Selected; }
        }

        /// <summary>
        /// The table must be built before the handlers are attached, because CreateTableControls is
        /// what creates the fields that the handlers attach to.
        /// </summary>
        protected override void CreateChildControls() {
            //create the markup for our controls
            this.ContentTemplateContainer.Controls.Add(CreateTableControls());

            _Nodes.SelectedNodeChanged += new EventHandler(_Nodes_SelectedNodeChanged);
            _Nodes.TreeNodePopulate += new TreeNodeEventHandler(_Nodes_TreeNodePopulate);

            _Remove.Click += new EventHandler(_Remove_Click);
            _Up.Click += new EventHandler(_Up_Click);
            _Down.Click += new EventHandler(_Down_Click);

            // The hook runs last so that overrides can use the tree and list and subscribe to the
            // public events.
            ChildControlsCreated();
        }
        /// <summary>
        /// This creates the three pieces of controlls plus the basic styling without litering UserControl page with .NET code
        /// </summary>
        private Table CreateTableControls() {
            _Nodes = new TreeView();
            _Nodes.Width = new Unit("280px");
            _Nodes.Height = new Unit("150px");
            _Nodes.ShowExpandCollapse = true;
            _Nodes.EnableClientScript = true;
            // The tree starts with one level expanded. Deeper levels rely on nodes with
            // PopulateOnDemand set, which raise TreeNodePopulate when they are opened.
            _Nodes.ExpandDepth = 1;

            _Selected = new ListBox();
            _Selected.ID = "Selected";
            _Selected.Width = new Unit("200px");
            _Selected.Height = new Unit("150px");

            _Remove = new Button();
            _Remove.Text = "Remove";
            _Remove.Width = _ButtonWidth;
            _Up = new Button();
            _Up.Text = "Up";
            _Up.Width = _ButtonWidth;
            _Down = new Button();
            _Down.Text = "Down";
            _Down.Width = _ButtonWidth;

            //a few controls needed for laying it out on screen
            Table ControlTable = new Table();
            // The single row holds four cells, in order: the tree inside a scrolling panel, the
            // Remove button, the list, and the Up and Down buttons.
            TableRow ControlTableRow = new TableRow();
            TableCell TableCell1 = new TableCell();
            TableCell TableCell2 = new TableCell();
            TableCell TableCell3 = new TableCell();
            TableCell TableCell4 = new TableCell();
            Panel NodePanel = new Panel();

            // The panel has a fixed 300x150 size with overflow set to auto, so a large tree
            // scrolls inside its border instead of stretching the page.
            NodePanel.Style.Add("border", "1px solid #999");
            NodePanel.Style.Add("width", new Unit("300px").ToString());
            NodePanel.Style.Add("height", new Unit("150px").ToString());
            NodePanel.Style.Add("overflow", "auto");
            NodePanel.Style.Add("background-color", "white");

            TableCell2.Width = new Unit("75px");
            TableCell2.Style.Add("text-align", "center");

            TableCell4.Width = new Unit("75px");
            TableCell4.Style.Add("text-align", "center");
            TableCell4.Style.Add("vertical-align", "top");

            ControlTable.CellPadding = 0;
            ControlTable.CellSpacing = 0;

            NodePanel.Controls.Add(_Nodes);
            TableCell1.Controls.Add(NodePanel);
            TableCell2.Controls.Add(_Remove);
            TableCell3.Controls.Add(_Selected);
            TableCell4.Controls.Add(_Up);
            TableCell4.Controls.Add(_Down);

            ControlTableRow.Cells.Add(TableCell1);
            ControlTableRow.Cells.Add(TableCell2);
            ControlTableRow.Cells.Add(TableCell3);
            ControlTableRow.Cells.Add(TableCell4);
            ControlTable.Rows.Add(ControlTableRow);

            return ControlTable;
        }
        /// <summary>
        /// ITems within this method will run after the generic controls (like buttons and such) have been created
        /// </summary>
        protected virtual void ChildControlsCreated() {

        }

        private void _Down_Click(object sender, EventArgs e) {
            // Moving down is skipped when nothing is selected or the last item is selected. With
            // three items and index 1 selected, the item is removed at 1 and reinserted at 2.
            if (ListBox.SelectedItem != null && !(ListBox.SelectedIndex == (ListBox.Items.Count - 1))) {
                int Current = ListBox.SelectedIndex;
                ListItem CurrentItem = ListBox.SelectedItem;
                ListBox.Items.RemoveAt(Current);
                ListBox.Items.Insert(Current + 1, CurrentItem);
            }
            if (MoveDown != null)
                MoveDown(this, new EventArgs());
        }
        private void _Up_Click(object sender, EventArgs e) {
            // Moving up is skipped at index 0. From index 2, the item is removed and reinserted at
            // 1.
            if (ListBox.SelectedItem != null && ListBox.SelectedIndex != 0) {
                int Current = ListBox.SelectedIndex;
                ListItem CurrentItem = ListBox.SelectedItem;
                ListBox.Items.RemoveAt(Current);
                ListBox.Items.Insert(Current - 1, CurrentItem);
            }
            if (MoveUp != null)
                MoveUp(this, new EventArgs());
        }
        private void _Remove_Click(object sender, EventArgs e) {
            // Only the selected item is removed. An empty selection changes nothing, but Remove is
            // still raised.
            if (ListBox.SelectedItem != null)
                ListBox.Items.RemoveAt(ListBox.SelectedIndex);
            if (Remove != null)
                Remove(this, new EventArgs());
        }
        private void _Nodes_TreeNodePopulate(object sender, TreeNodeEventArgs e) {
            // This forwards to the overridable PopulateTreeView, which receives the node being
            // expanded.
            PopulateTreeView(e);
        }
        private void _Nodes_SelectedNodeChanged(object sender, EventArgs e) {
            // The new selection is not passed along. Subscribers read it from the TreeView
            // property.
            if (SelectionChanged != null)
                SelectionChanged(this, new EventArgs());
        }
        /// <summary>
        /// Generic method allowing plugged in items to create dynamic treeview
        /// </summary>
        protected virtual void PopulateTreeView(TreeNodeEventArgs e) {

        }
    }
}
