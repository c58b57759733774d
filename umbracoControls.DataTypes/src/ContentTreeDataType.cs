/*
 * Wraps a ContentTreeview as an editor so that its chosen ids are loaded from and saved to the
 * stored value as one comma-separated string. The two settings pass straight through to the
 * treeview.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using umbraco.cms.businesslogic.datatype;

using umbracoControls.DataTypes;

namespace umbracoControls.DataTypes {
    public class ContentTreeDataType : AbstractDataEditor {
        private ContentTreeview _ContentTreeview = new ContentTreeview();

        [DataEditorSetting("DocumentType", description = "Allowed document type", defaultValue = "")]
        public string DocumentType {
            // The value is held in the treeview's view state, not in this class.
            get { return _ContentTreeview.DocumentType; }
            set { _ContentTreeview.DocumentType = value; }
        }
        [DataEditorSetting("Location", description = "Inital location", defaultValue = "")]
        public string Location {
            get { return _ContentTreeview.Location; }
            set { _ContentTreeview.Location = value; }
        }
	    public override Guid Id {
		    // A new Guid is built from the same constant on each call, so every call returns an
		    // equal value.
		    get { return new Guid("562BE1C8-6784-43E2-8524-5B1F7C5C6F52"); }
	    }
	    public override string DataTypeName {
		    get { return "Content TreeView"; }
	    }
        public ContentTreeDataType() {
           // The treeview is what gets shown, and its Init and the editor's save hook are what tie
           // it to Data.
           RenderControl = _ContentTreeview;

            _ContentTreeview.Init += new EventHandler(ContentTreeview_Initalised);            
            DataEditorControl.OnSave += new AbstractDataEditorControl.SaveEventHandler(ContentTreeview_Saving);
        }
        private void ContentTreeview_Initalised(object sender, EventArgs e) {            
            // A null stored value leaves the list empty. Otherwise its comma-separated ids are
            // added through the Selected setter.
            if(Data.Value != null)
                _ContentTreeview.Selected = Data.Value.ToString();
        }        
        private void ContentTreeview_Saving(EventArgs e) {
            // Whatever the list holds at save time, in its current order, replaces the stored
            // value.
            Data.Value = _ContentTreeview.Selected;
        }
    }
}
