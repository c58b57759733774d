<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="umbraco.cms.businesslogic.datatype" %>
<script runat="server">
    // The host's part and no more: it makes the data type that the query string's "type" names,
    // applies its settings from the query string, hands it the stored value and saves it back.
    // The query string's "id" is the page being edited; the editors read it themselves.
    static readonly Dictionary<string, object> StoredValues = new Dictionary<string, object>();
    static bool NodesLoaded;
    AbstractDataEditor Editor;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (!NodesLoaded) {
            umbraco.BusinessLogic.NodeStore.Load(Server.MapPath("~/App_Data/nodes.xml"));
            NodesLoaded = true;
        }
        Editor = (AbstractDataEditor)Activator.CreateInstance(System.Web.Compilation.BuildManager.GetType(Request.QueryString["type"], true));
        foreach (System.Reflection.PropertyInfo Property in Editor.GetType().GetProperties())
            foreach (DataEditorSetting Setting in Property.GetCustomAttributes(typeof(DataEditorSetting), true))
                if (Request.QueryString[Setting.Name] != null)
                    Property.SetValue(Editor, Request.QueryString[Setting.Name], null);
        lock (StoredValues) {
            object Value;
            if (StoredValues.TryGetValue(Editor.GetType().FullName, out Value))
                Editor.Data.Value = Value;
        }
        EditorHolder.Controls.Add(Editor.DataEditorControl);
    }

    void Save_Click(object sender, EventArgs e)
    {
        Editor.DataEditorControl.Save();
        lock (StoredValues)
            StoredValues[Editor.GetType().FullName] = Editor.Data.Value;
        StoredValue.Text = Server.HtmlEncode(Convert.ToString(Editor.Data.Value));
    }
</script>
<!DOCTYPE html>
<html>
<head><title><%= Editor.DataTypeName %></title></head>
<body>
    <form id="EditForm" runat="server">
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <h1><%= Editor.DataTypeName %></h1>
        <asp:PlaceHolder ID="EditorHolder" runat="server" />
        <p><asp:Button ID="Save" runat="server" Text="Save" OnClick="Save_Click" /></p>
        <p>Stored value: <asp:Label ID="StoredValue" runat="server" /></p>
    </form>
</body>
</html>
