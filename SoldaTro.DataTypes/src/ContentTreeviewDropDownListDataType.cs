/*
 * Makes ContentTreeviewDropDownList a CMS data editor that loads and saves its value through the
 * control's Selected property. The constructor makes the control the rendered element. It then
 * hooks the control's Init to push the stored value in, and the editor's save event to read
 * Selected back into the stored data. The DocumentType, Location and Document Children settings
 * are not kept here; each one forwards to the control's property of the same name.
 */
using System;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.property;
using umbraco.cms.businesslogic.web;

namespace SoldaTro.DataTypes {

    public class ContentTreeviewDropDownListDataType : AbstractDataEditor {

        /// <summary>
        /// One control instance per data type object; every setting and the saved value pass
        /// through it.
        /// </summary>
        private ContentTreeviewDropDownList _ContentTreeviewDropDownList = new ContentTreeviewDropDownList();

        public ContentTreeviewDropDownListDataType()
        {
            base.RenderControl = _ContentTreeviewDropDownList;
            _ContentTreeviewDropDownList.Init += new EventHandler(ContentTreeviewDropDownList_Initalised);
            base.DataEditorControl.OnSave += new AbstractDataEditorControl.SaveEventHandler(ContentTreeviewDropDownList_Saving);
        }

        private void ContentTreeviewDropDownList_Initalised(object sender, EventArgs e)
        {
            // A null stored value, as for a property never saved, leaves the control without a
            // selection instead of failing on ToString.
            if (base.Data.Value != null)
                _ContentTreeviewDropDownList.Selected = base.Data.Value.ToString();
        }

        private void ContentTreeviewDropDownList_Saving(EventArgs e)
        {
            // Whatever the control reports as selected replaces the stored value on each save.
            base.Data.Value = _ContentTreeviewDropDownList.Selected;
        }

        [DataEditorSetting("DocumentType", description = "Allowed document type", defaultValue = "")]
        public string DocumentType {
            get {
                return _ContentTreeviewDropDownList.DocumentType;
            }
            set {
                _ContentTreeviewDropDownList.DocumentType = value;
            }
        }

        [DataEditorSetting("Location", description = "Inital location", defaultValue = "")]
        public string Location {
            get {
                return _ContentTreeviewDropDownList.Location;
            }
            set {
                _ContentTreeviewDropDownList.Location = value;
            }
        }

        /// <summary>
        /// Defaults to "1", so children are shown unless the setting is changed.
        /// </summary>
        [DataEditorSetting("Document Children", description = "Show document children", defaultValue = "1")]
        public string DocumentChildren {
            get {
                return _ContentTreeviewDropDownList.DocumentChildren;
            }
            set {
                _ContentTreeviewDropDownList.DocumentChildren = value;
            }
        }

        public override Guid Id {
            get {
                // The same Guid comes back on every call, so this data type keeps one identity
                // across requests.
                return new Guid("852C24D3-CA74-4FC4-B225-87BFFC0221A8");
            }
        }

        public override string DataTypeName {
            get {
                return "Content TreeView DropDownList";
            }
        }
    }
}
