// Stand-in for ObjectListView (BrightIdeasSoftware), a list control that is not served here.
// A ListView in virtual mode over a list of objects; each cell shows the row's property named by its column's AspectName.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
        public Rectangle? CellPadding { get; set; }
        public bool FillsFreeSpace { get; set; }
        public int MinimumWidth { get; set; }
    }

    public class FastObjectListView : ListView, ISupportInitialize
    {
        readonly List<object> objects = new List<object>();

        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();

        public ListViewItem SelectedItem => SelectedIndices.Count > 0 ? Items[SelectedIndices[0]] : null;

        public void BeginInit() { }

        public void EndInit() { }

        public void AddObjects(ICollection modelObjects)
        {
            foreach (object model in modelObjects)
            {
                objects.Add(model);
            }
            VirtualListSize = objects.Count;
            Invalidate();
        }

        public void RefreshObject(object modelObject)
        {
            int index = objects.IndexOf(modelObject);
            if (index >= 0)
            {
                RedrawItems(index, index, false);
            }
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            object model = objects[e.ItemIndex];
            ListViewItem item = null;
            foreach (OLVColumn column in AllColumns)
            {
                object value = model.GetType().GetProperty(column.AspectName)?.GetValue(model);
                string text = value == null ? "" : value.ToString();
                if (item == null)
                {
                    item = new ListViewItem(text);
                }
                else
                {
                    item.SubItems.Add(text);
                }
            }
            e.Item = item ?? new ListViewItem("");
            base.OnRetrieveVirtualItem(e);
        }
    }
}
