/*
 * Makes MediaTreeviewDropDownList a CMS data editor whose stored value is a single media id. When
 * the control initialises, a non-null stored value goes to its Selected setter, which looks the
 * item up and shows its name. On save, the control's Selected value is written back. The MediaType
 * and Location settings pass through to the control, which keeps them in view state.
 */
using System;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.property;
using umbraco.cms.businesslogic.web;

namespace SoldaTro.DataTypes
{
    public class MediaTreeviewDropDownListDataType : AbstractDataEditor
    {
        private MediaTreeviewDropDownList _MediaTreeviewDropDownList = new MediaTreeviewDropDownList();

        public MediaTreeviewDropDownListDataType()
        {
            base.RenderControl = _MediaTreeviewDropDownList;
            _MediaTreeviewDropDownList.Init += new EventHandler(this.MediaTreeviewDropDownList_Initalised);
            base.DataEditorControl.OnSave += new AbstractDataEditorControl.SaveEventHandler(this.MediaTreeviewDropDownList_Saving);
        }

        private void MediaTreeviewDropDownList_Initalised(object sender, EventArgs e)
        {
            // A null stored value leaves the picker with no choice.
            if (base.Data.Value != null)
                this._MediaTreeviewDropDownList.Selected = base.Data.Value.ToString();
        }

        private void MediaTreeviewDropDownList_Saving(EventArgs e)
        {
            // The saved value is whatever id the control holds, cleared or replaced by the last
            // accepted selection.
            base.Data.Value = this._MediaTreeviewDropDownList.Selected;
        }

        /// <summary>
        /// The setting is stored under "MediaType" while the property is named DocumentType; either
        /// way it sets the control's MediaType filter.
        /// </summary>
        [DataEditorSetting("MediaType", description = "Allowed document type", defaultValue = "")]
        public string DocumentType {
            get {
                return this._MediaTreeviewDropDownList.MediaType;
            }
            set {
                this._MediaTreeviewDropDownList.MediaType = value;
            }
        }

        [DataEditorSetting("Location", description = "Inital location", defaultValue = "")]
        public string Location {
            get {
                return this._MediaTreeviewDropDownList.Location;
            }
            set {
                this._MediaTreeviewDropDownList.Location = value;
            }
        }

        public override Guid Id {
            get {
                // The same Guid comes back on every call, so this data type keeps one identity
                // across requests.
                return new Guid("E3150ACC-9DBA-4494-85A6-D24A4ED66D30");
            }
        }

        public override string DataTypeName {
            get {
                return "Media TreeView DropDownList";
            }
        }
    }
}
