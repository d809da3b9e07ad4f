// Stand-in for the report library's toolbox: not the real one. It keeps the items added to it by
// category and lists them in a tree, categories and their items in name order. Of the toolbox
// service it does only what the designer form calls; the other members are not supported.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    public class GroupListbar : TreeView, ISupportInitialize
    {
        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }
    }

    public class Toolbox : GroupListbar, IToolboxService
    {
        private readonly SortedDictionary<String, List<ToolboxItem>> categories = new SortedDictionary<String, List<ToolboxItem>>();

        public IDesignerHost DesignerHost { get; set; }

        public void AddToolboxItem(ToolboxItem toolboxItem, String category)
        {
            if (!categories.ContainsKey(category))
                categories.Add(category, new List<ToolboxItem>());
            categories[category].Add(toolboxItem);
        }

        /// <summary>
        /// Puts the items of each category in name order
        /// </summary>
        public void Reorder(Designer designer)
        {
            foreach (List<ToolboxItem> items in categories.Values)
                items.Sort((a, b) => String.Compare(a.DisplayName, b.DisplayName, StringComparison.Ordinal));
        }

        /// <summary>
        /// Lists every category with its items
        /// </summary>
        public void EnsureCategories()
        {
            Nodes.Clear();
            foreach (KeyValuePair<String, List<ToolboxItem>> category in categories)
            {
                TreeNode node = Nodes.Add(category.Key, category.Key);
                foreach (ToolboxItem item in category.Value)
                    node.Nodes.Add(item.DisplayName);
                node.Expand();
            }
        }

        /// <summary>
        /// Each IToolboxService member from here down throws NotSupportedException, whereas the
        /// library's toolbox implements the service; callers can use AddToolboxItem, Reorder and
        /// EnsureCategories but none of these.
        /// </summary>
        CategoryNameCollection IToolboxService.CategoryNames { get { throw new NotSupportedException(); } }
        String IToolboxService.SelectedCategory { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, String format) { throw new NotSupportedException(); }
        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, String format, IDesignerHost host) { throw new NotSupportedException(); }
        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) { throw new NotSupportedException(); }
        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, String category, IDesignerHost host) { throw new NotSupportedException(); }
        void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject) { throw new NotSupportedException(); }
        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
        ToolboxItem IToolboxService.GetSelectedToolboxItem() { throw new NotSupportedException(); }
        ToolboxItem IToolboxService.GetSelectedToolboxItem(IDesignerHost host) { throw new NotSupportedException(); }
        ToolboxItemCollection IToolboxService.GetToolboxItems() { throw new NotSupportedException(); }
        ToolboxItemCollection IToolboxService.GetToolboxItems(IDesignerHost host) { throw new NotSupportedException(); }
        ToolboxItemCollection IToolboxService.GetToolboxItems(String category) { throw new NotSupportedException(); }
        ToolboxItemCollection IToolboxService.GetToolboxItems(String category, IDesignerHost host) { throw new NotSupportedException(); }
        bool IToolboxService.IsSupported(object serializedObject, ICollection filterAttributes) { throw new NotSupportedException(); }
        bool IToolboxService.IsSupported(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
        bool IToolboxService.IsToolboxItem(object serializedObject) { throw new NotSupportedException(); }
        bool IToolboxService.IsToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
        void IToolboxService.RemoveCreator(String format) { throw new NotSupportedException(); }
        void IToolboxService.RemoveCreator(String format, IDesignerHost host) { throw new NotSupportedException(); }
        void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
        void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem, String category) { throw new NotSupportedException(); }
        void IToolboxService.SelectedToolboxItemUsed() { throw new NotSupportedException(); }
        object IToolboxService.SerializeToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
        bool IToolboxService.SetCursor() { throw new NotSupportedException(); }
        void IToolboxService.SetSelectedToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
    }
}
