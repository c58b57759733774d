/*
 * Makes ContentTreeview a CMS data editor whose stored value is a comma-separated list of document
 * ids. The constructor wires two handlers. When the control initialises, the stored value goes
 * into its Selected setter. On save, the Selected getter is written back, so a value like
 * "1051,1062," goes into the list box and comes back out. The three settings pass straight through
 * to the control, which keeps them in its view state.
 */
using System;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.property;
using umbraco.cms.businesslogic.web;

namespace SoldaTro.DataTypes {

    public class ContentTreeDataType : AbstractDataEditor {

        /// <summary>
        /// One control instance per data type object; every setting and the saved value pass
        /// through it.
        /// </summary>
        private ContentTreeview _ContentTreeview = new ContentTreeview();

        public ContentTreeDataType()
        {
            // The tree control is what the editor renders, so the handlers below act on the same
            // instance the user sees.
            base.RenderControl = _ContentTreeview;
            _ContentTreeview.Init += new EventHandler(ContentTreeview_Initalised);
            base.DataEditorControl.OnSave += new AbstractDataEditorControl.SaveEventHandler(ContentTreeview_Saving);
        }

        private void ContentTreeview_Initalised(object sender, EventArgs e)
        {
            // A null stored value, as for a property never saved, leaves the list box empty
            // instead of failing on ToString.
            if (base.Data.Value != null)
                _ContentTreeview.Selected = base.Data.Value.ToString();
        }

        private void ContentTreeview_Saving(EventArgs e)
        {
            base.Data.Value = _ContentTreeview.Selected;
        }

        [DataEditorSetting("DocumentType", description = "Allowed document type", defaultValue = "")]
        public string DocumentType {
            get {
                return _ContentTreeview.DocumentType;
            }
            set {
                _ContentTreeview.DocumentType = value;
            }
        }

        [DataEditorSetting("Location", description = "Inital location", defaultValue = "")]
        public string Location {
            get {
                return _ContentTreeview.Location;
            }
            set {
                _ContentTreeview.Location = value;
            }
        }

        [DataEditorSetting("Document Children", description = "Show document children", defaultValue = "1")]
        public string DocumentChildren {
            get {
                return _ContentTreeview.DocumentChildren;
            }
            set {
                _ContentTreeview.DocumentChildren = value;
            }
        }

        public override Guid Id {
            get {
                // The same Guid comes back on every call, so this data type keeps one identity
                // across requests.
                return new Guid("562BE1C8-6784-43E2-8524-5B1F7C5C6F52");
            }
        }

        public override string DataTypeName {
            get {
                return "Content TreeView";
            }
        }
    }
}
