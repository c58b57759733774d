/*
 * Provides an abstract UpdatePanel that lays out a TreeView, a Remove button, a ListBox and
 * Up/Down buttons in one table row, and lets subclasses fill the tree and react to its events. The
 * child controls are built during OnInit. The button and tree handlers are then attached, and the
 * ChildControlsCreated hook runs last, so subclasses can add nodes once every field is set. The
 * Up, Down and Remove buttons reorder or delete the selected ListBox item on the server and then
 * raise matching events. Tree selection raises SelectionChanged, and on-demand node expansion is
 * routed to PopulateTreeView. ToInt and ToStr turn nullable database or view-state values into
 * plain defaults.
 */
using System;

namespace SoldaTro.DataTypes
{
    public abstract class BaseTreeviewControl : System.Web.UI.UpdatePanel
    {
        /// <summary>
        /// Each of the four events has its own delegate type with the standard sender/EventArgs
        /// shape, and each is raised with this control as sender and a new empty EventArgs.
        /// </summary>
        public delegate void MoveUpDelegate(object sender, System.EventArgs e);
        public event MoveUpDelegate MoveUp;

        public delegate void MoveDownDelegate(object sender, System.EventArgs e);
        public event MoveDownDelegate MoveDown;

        public delegate void RemoveDelegate(object sender, System.EventArgs e);
        public event RemoveDelegate Remove;

        public delegate void SelectionChangedDelegate(object sender, System.EventArgs e);
        public event SelectionChangedDelegate SelectionChanged;

        /// <summary>
        /// Building the child controls here means the TreeView, ListBox and buttons exist, with
        /// their handlers attached, before view state is loaded and postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        /// <summary>
        /// Returns 0 for null, DBNull and any text that Int32.TryParse rejects, so "42" gives 42
        /// while "4.5", "abc" or a number beyond the Int32 range all give 0; callers cannot tell a
        /// stored 0 from a missing value.
        /// </summary>
        public int ToInt(object Value)
        {
            try
            {
                int TempId;
                if (!(Value is System.DBNull || Value == null))
                {
                    if (Int32.TryParse(Value.ToString(), out TempId))
                    {
                        return TempId;
                    }
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Maps null and DBNull to an empty string and passes anything else through
        /// Convert.ToString, so callers can test Length without a null check.
        /// </summary>
        public string ToStr(object Value)
        {
            try
            {
                if (!(Value is System.DBNull || Value == null))
                {
                    return Convert.ToString(Value);
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Exposes the inner controls to subclasses; both are null until CreateChildControls has
        /// run.
        /// </summary>
        protected System.Web.UI.WebControls.TreeView TreeView
        {
            get { return _Nodes; }
        }
        protected System.Web.UI.WebControls.ListBox ListBox
        {
            get { return _Selected; }
        }

        /// <summary>
        /// The table must be built first because the handler lines below dereference the fields it
        /// assigns; the ChildControlsCreated hook runs last so overrides see a fully wired tree.
        /// </summary>
        protected override void CreateChildControls()
        {
            ContentTemplateContainer.Controls.Add(CreateTableControls());
            this._Nodes.SelectedNodeChanged += new EventHandler(this._Nodes_SelectedNodeChanged);
            this._Nodes.TreeNodePopulate += new System.Web.UI.WebControls.TreeNodeEventHandler(this._Nodes_TreeNodePopulate);
            this._Remove.Click += new EventHandler(this._Remove_Click);
            this._Up.Click += new EventHandler(this._Up_Click);
            this._Down.Click += new EventHandler(this._Down_Click);
            ChildControlsCreated();
        }


        System.Web.UI.WebControls.TreeView _Nodes; // nodes
        System.Web.UI.WebControls.ListBox _Selected; // selected
        System.Web.UI.WebControls.Button _Remove; // remove button
        System.Web.UI.WebControls.Button _Up; // up button
        System.Web.UI.WebControls.Button _Down; // down button

        /// <summary>
        /// Shared by all three buttons so they render with equal width.
        /// </summary>
        System.Web.UI.WebControls.Unit _ButtonWidth = new System.Web.UI.WebControls.Unit("60px");

        private System.Web.UI.WebControls.Table CreateTableControls()
        {
            _Nodes = new System.Web.UI.WebControls.TreeView();
            _Nodes.Width = new System.Web.UI.WebControls.Unit("280px");
            _Nodes.Height = new System.Web.UI.WebControls.Unit("150px");
            _Nodes.ShowExpandCollapse = true;
            _Nodes.EnableClientScript = true;
            // Expands nodes down to depth 1 by default; nodes that set Expanded themselves
            // override this.
            _Nodes.ExpandDepth = 1;

            _Selected = new System.Web.UI.WebControls.ListBox();
            _Selected.ID = "Selected";
            _Selected.Width = new System.Web.UI.WebControls.Unit("200px");
            _Selected.Height = new System.Web.UI.WebControls.Unit("150px");

            _Remove = new System.Web.UI.WebControls.Button();
            _Remove.Text = "Remove";
            _Remove.Width = this._ButtonWidth;

            _Up = new System.Web.UI.WebControls.Button();
            _Up.Text = "Up";
            _Up.Width = this._ButtonWidth;

            _Down = new System.Web.UI.WebControls.Button();
            _Down.Text = "Down";
            _Down.Width = this._ButtonWidth;


            System.Web.UI.WebControls.Table table = new System.Web.UI.WebControls.Table();

            System.Web.UI.WebControls.TableRow tr = new System.Web.UI.WebControls.TableRow();

            System.Web.UI.WebControls.TableCell tcNodes = new System.Web.UI.WebControls.TableCell();
            System.Web.UI.WebControls.TableCell tcRemove = new System.Web.UI.WebControls.TableCell();
            System.Web.UI.WebControls.TableCell tcList = new System.Web.UI.WebControls.TableCell();
            System.Web.UI.WebControls.TableCell tcRanking = new System.Web.UI.WebControls.TableCell();

            // The TreeView sits inside a fixed 300x150 bordered panel with overflow auto, so a
            // tree larger than the box scrolls instead of stretching the table row.
            System.Web.UI.WebControls.Panel p = new System.Web.UI.WebControls.Panel();
            p.Style.Add("border", "1px solid #999");
            p.Style.Add("width", new System.Web.UI.WebControls.Unit("300px").ToString());
            p.Style.Add("height", new System.Web.UI.WebControls.Unit("150px").ToString());
            p.Style.Add("overflow", "auto");
            p.Style.Add("background-color", "white");
            tcRemove.Width = new System.Web.UI.WebControls.Unit("75px");
            tcRemove.Style.Add("text-align", "center");

            tcRanking.Width = new System.Web.UI.WebControls.Unit("75px");
            tcRanking.Style.Add("text-align", "center");
            tcRanking.Style.Add("vertical-align", "top");

            table.CellPadding = 0;
            table.CellSpacing = 0;

            p.Controls.Add(_Nodes);
            tcNodes.Controls.Add(p);
            tcRemove.Controls.Add(_Remove);
            tcList.Controls.Add(_Selected);
            tcRanking.Controls.Add(_Up);
            tcRanking.Controls.Add(_Down);

            tr.Cells.Add(tcNodes);
            tr.Cells.Add(tcRemove);
            tr.Cells.Add(tcList);
            tr.Cells.Add(tcRanking);
            table.Rows.Add(tr);

            return table;
        }

        /// <summary>
        /// Hook for subclasses, called once the child controls exist and the handlers above are
        /// attached; the base body does nothing.
        /// </summary>
        protected virtual void ChildControlsCreated()
        { }

        /// <summary>
        /// Moves the selected item one slot later by removing and re-inserting it, e.g. index 2 of
        /// 5 goes to index 3. Nothing moves when no item is selected or the last one is, but
        /// MoveDown is raised in every case, including when the list is unchanged.
        /// </summary>
        private void _Down_Click(object sender, System.EventArgs e)
        {
            if (ListBox.SelectedItem != null && ListBox.SelectedIndex != ListBox.Items.Count - 1)
            {
                int selectedIndex = ListBox.SelectedIndex;
                System.Web.UI.WebControls.ListItem selectedListItem = ListBox.SelectedItem;
                ListBox.Items.RemoveAt(selectedIndex);
                ListBox.Items.Insert(selectedIndex + 1, selectedListItem);
            }
            if (this.MoveDown != null) this.MoveDown(this, new System.EventArgs());
        }
        /// <summary>
        /// Works like the Down handler in reverse: with no selection or index 0 the list is
        /// unchanged, otherwise index i goes to i - 1; MoveUp fires either way.
        /// </summary>
        private void _Up_Click(object sender, System.EventArgs e)
        {
            if (ListBox.SelectedItem != null && ListBox.SelectedIndex != 0)
            {
                int selectedIndex = ListBox.SelectedIndex;
                System.Web.UI.WebControls.ListItem selectedListItem = ListBox.SelectedItem;
                ListBox.Items.RemoveAt(selectedIndex);
                ListBox.Items.Insert(selectedIndex - 1, selectedListItem);
            }
            if (this.MoveUp != null) this.MoveUp(this, new System.EventArgs());
        }
        /// <summary>
        /// Deletes only the selected item, then raises Remove whether or not anything was deleted.
        /// </summary>
        private void _Remove_Click(object sender, System.EventArgs e)
        {
            if (ListBox.SelectedItem != null)
                ListBox.Items.RemoveAt(ListBox.SelectedIndex);
            if (this.Remove != null) this.Remove(this, new System.EventArgs());
        }

        /// <summary>
        /// The TreeView raises TreeNodePopulate when a node marked PopulateOnDemand is first
        /// expanded; the work goes to the overridable PopulateTreeView, whose base body adds
        /// nothing.
        /// </summary>
        private void _Nodes_TreeNodePopulate(object sender, System.Web.UI.WebControls.TreeNodeEventArgs e)
        {
            PopulateTreeView(e);
        }

        /// <summary>
        /// Relays the tree's selection change as this control's SelectionChanged event, with this
        /// control as sender.
        /// </summary>
        private void _Nodes_SelectedNodeChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null) SelectionChanged(this, new System.EventArgs());
        }

        protected virtual void PopulateTreeView(System.Web.UI.WebControls.TreeNodeEventArgs e)
        {
        }
    }
    }
