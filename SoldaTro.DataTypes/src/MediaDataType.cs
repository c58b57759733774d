/*
 * Registers a media tree editor as an Umbraco data type. Its two settings pass straight through to
 * the inner MediaTreeview; the stored value is pushed into the tree's Selected on Init, and
 * Selected is written back to Data.Value on save.
 */
using System;
using System.Web.UI;

namespace SoldaTro.DataTypes
{
    public class MediaDataType : umbraco.cms.businesslogic.datatype.AbstractDataEditor {

        MediaTreeview _MediaTreeview = new MediaTreeview();

        /// <summary>
        /// Labelled as the DocumentType setting but stored on the tree's MediaType.
        /// </summary>
        [umbraco.cms.businesslogic.datatype.DataEditorSetting("DocumentType", description = "Allowed document type", defaultValue = "")]
        public string MediaType {
            get { return _MediaTreeview.MediaType; }
            set { _MediaTreeview.MediaType = value; }
        }

        [umbraco.cms.businesslogic.datatype.DataEditorSetting("Location", description = "Inital location", defaultValue = "")]
        public string Location {
            get { return _MediaTreeview.Location; }
            set { _MediaTreeview.Location = value; }
        }

        public override Guid Id {
            get { return new Guid("551DCED4-4356-4CAD-BC19-8E5C62FF322D"); }
        }

        public override string DataTypeName {
            get { return "Media TreeView"; }
        }

        /// <summary>
        /// Both handlers are attached in the constructor so they are in place before the control's
        /// Init runs and before any save.
        /// </summary>
        public MediaDataType()
        {
            RenderControl = _MediaTreeview;
            _MediaTreeview.Init += new EventHandler(MediaTreeview_Initalised);
            DataEditorControl.OnSave += new umbraco.cms.businesslogic.datatype.AbstractDataEditorControl.SaveEventHandler(MediaTreeview_Saving);
        }

        private void MediaTreeview_Initalised(object sender, EventArgs e) {
            if (this.Data.Value != null) _MediaTreeview.Selected = this.Data.Value.ToString();
        }
        private void MediaTreeview_Saving(EventArgs e) {
            this.Data.Value = _MediaTreeview.Selected;
        }
    }
}
