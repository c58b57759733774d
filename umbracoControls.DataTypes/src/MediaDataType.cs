/*
 * Wraps a MediaTreeview as an editor so that its chosen media ids are read from and written to the
 * stored value as one comma-separated string. The two settings forward to the treeview's view
 * state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using umbraco.cms.businesslogic.datatype;

using umbracoControls.DataTypes;

namespace umbracoControls.DataTypes {
    public class MediaDataType : AbstractDataEditor {
        private MediaTreeview _MediaTreeview = new MediaTreeview();

        [DataEditorSetting("DocumentType", description = "Allowed document type", defaultValue = "")]
        public string MediaType {
            get { return _MediaTreeview.MediaType; }
            // The MediaType value is stored on the treeview and used there to filter by media type
            // alias.
            set { _MediaTreeview.MediaType = value; }
        }
        [DataEditorSetting("Location", description = "Inital location", defaultValue = "")]
        public string Location {
            get { return _MediaTreeview.Location; }
            set { _MediaTreeview.Location = value; }
        }
	    public override Guid Id {
		    // A new Guid is built from the same constant on each call, so every call returns an
		    // equal value.
		    get { return new Guid("551DCED4-4356-4CAD-BC19-8E5C62FF322D"); }
	    }
	    public override string DataTypeName {
		    get { return "Media TreeView"; }
	    }
        public MediaDataType() {
           // The treeview is the visible control, and its Init event and the save hook below move
           // data between it and Data.
           RenderControl = _MediaTreeview;

            _MediaTreeview.Init += new EventHandler(MediaTreeview_Initalised);            
            DataEditorControl.OnSave += new AbstractDataEditorControl.SaveEventHandler(MediaTreeview_Saving);
        }
        private void MediaTreeview_Initalised(object sender, EventArgs e) {            
            // Stored ids are added only when a value exists. A null value leaves the list empty.
            if(Data.Value != null)
                _MediaTreeview.Selected = Data.Value.ToString();
        }        
        private void MediaTreeview_Saving(EventArgs e) {
            // The current list order is saved, so Up and Down changes last.
            Data.Value = _MediaTreeview.Selected;
        }
    }
}
