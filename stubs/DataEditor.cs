// A stand-in for the host CMS's API: the data editor base classes and the setting attribute, as
// the host uses them. Only the members the data types call, and those the host itself reads.
using System;
using System.Web.UI;

namespace umbraco.cms.businesslogic.property
{
    /// <summary>The stored value of one property.</summary>
    public class PropertyData
    {
        public object Value { get; set; }
    }
}

namespace umbraco.cms.businesslogic.datatype
{
    public abstract class AbstractDataEditor
    {
        private readonly AbstractDataEditorControl _DataEditorControl;
        private readonly property.PropertyData _Data = new property.PropertyData();

        protected AbstractDataEditor()
        {
            _DataEditorControl = new AbstractDataEditorControl(this);
        }

        public abstract Guid Id { get; }
        public abstract string DataTypeName { get; }

        /// <summary>The editor's own control, shown inside DataEditorControl.</summary>
        public Control RenderControl { get; set; }

        /// <summary>The control the host puts on its edit page.</summary>
        public AbstractDataEditorControl DataEditorControl {
            get { return _DataEditorControl; }
        }

        public property.PropertyData Data {
            get { return _Data; }
        }
    }

    public class AbstractDataEditorControl : Control, INamingContainer
    {
        public delegate void SaveEventHandler(EventArgs e);
        public event SaveEventHandler OnSave;

        private readonly AbstractDataEditor _Editor;

        internal AbstractDataEditorControl(AbstractDataEditor Editor)
        {
            _Editor = Editor;
        }

        /// <summary>
        /// The RenderControl is added here, so that its own Init runs now and its view state and
        /// postback events follow the page's.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(_Editor.RenderControl);
        }

        public void Save()
        {
            if (OnSave != null)
                OnSave(EventArgs.Empty);
        }
    }

    /// <summary>Marks a data type's property as a setting stored under Name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataEditorSetting : Attribute
    {
        public DataEditorSetting(string Name)
        {
            this.Name = Name;
        }

        public string Name { get; private set; }
        public string description { get; set; }
        public string defaultValue { get; set; }
    }
}
