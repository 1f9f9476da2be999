using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IceShell.Apps.MainMenu.TreeView
{
    /// <summary>
    /// The session a tree node belongs to: app server, company and plant. Choosing a node of
    /// another context switches the session to it.
    /// </summary>
    public class NodeContext
    {
        public NodeContext(string appServerURL, string companyID, string plantID)
        {
            AppServerURL = appServerURL;
            CompanyID = companyID;
            PlantID = plantID;
        }

        public string AppServerURL { get; set; }

        public string CompanyID { get; set; }

        public string PlantID { get; set; }
    }

    /// <summary>
    /// What a tree node stands for: its context, its kind and, for menu nodes, the menu.
    /// </summary>
    public class TreeNodeInfo
    {
        public TreeNodeInfo(NodeContext nodeContext)
        {
            NodeContext = nodeContext;
            Type = NodeTypes.Folder;
        }

        public NodeContext NodeContext { get; }

        public NodeTypes Type { get; set; }

        public Menu Menu { get; set; }

        public string MenuID
        {
            get { return Menu == null ? null : Menu.MenuID; }
        }
    }

    /// <summary>
    /// A node of the menu tree: a company, a plant, or a menu folder. Children load when the node
    /// is first expanded (a placeholder child gives it an expander until then); selecting a node
    /// asks the navigator first, which may switch the session to the node's company and plant.
    /// </summary>
    public class MenuViewModel : NotifyPropertyChangedBase
    {
        private static readonly MenuViewModel DummyChild = new MenuViewModel();

        private readonly TreeNavigator navigator;
        private readonly MenuViewModel parent;
        private bool expanded;
        private bool selected;
        private bool hasChildren;
        private string image;
        private Menu loadedMenu;
        private readonly List<MenuViewModel> menuChildren = new List<MenuViewModel>();

        private MenuViewModel()
        {
        }

        public MenuViewModel(string key, string text, TreeNavigator navigator, TreeNodeInfo menuNodeInfo, MenuViewModel parent, bool lazyLoadChildren)
        {
            Key = key;
            Text = text;
            this.navigator = navigator;
            MenuNodeInfo = menuNodeInfo;
            this.parent = parent;
            Children = new ObservableCollection<MenuViewModel>();
            if (lazyLoadChildren)
            {
                Children.Add(DummyChild);
                hasChildren = true;
            }
        }

        public string Key { get; }

        public string Text { get; }

        public TreeNodeInfo MenuNodeInfo { get; }

        public ObservableCollection<MenuViewModel> Children { get; }

        public MenuViewModel Parent
        {
            get { return parent; }
        }

        public string Image
        {
            get { return image; }
            set { RaiseAndSetIfChanged(ref image, value, "Image"); }
        }

        public bool HasChildren
        {
            get { return hasChildren; }
            set
            {
                hasChildren = value;
                OnPropertyChanged("HasChildren");
            }
        }

        /// <summary>
        /// True while the placeholder child stands in for children not loaded yet.
        /// </summary>
        public bool HasDummyChild
        {
            get { return Children != null && Children.Count == 1 && Children[0] == DummyChild; }
        }

        public void RemoveDummyChild()
        {
            if (HasDummyChild)
            {
                Children.Remove(DummyChild);
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (value && parent != null)
                {
                    parent.Expanded = true;
                }

                if (value)
                {
                    LoadChildren();
                }

                RaiseAndSetIfChanged(ref expanded, value, "Expanded");
            }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                if (value == selected)
                {
                    return;
                }

                if (value && navigator != null && !navigator.OnBeforeMenuItemSelected(this))
                {
                    return;
                }

                selected = value;
                OnPropertyChanged("Selected");
                if (navigator != null)
                {
                    navigator.OnMenuItemSelected(this);
                }
            }
        }

        /// <summary>
        /// Finds the node with the key under root (root included), loading and expanding the
        /// nodes on the way; with select the found node is selected.
        /// </summary>
        public MenuViewModel ShowChild(MenuViewModel root, string key, bool select)
        {
            MenuViewModel found = FindNode(root, key);
            if (found != null)
            {
                if (found.parent != null)
                {
                    found.parent.Expanded = true;
                }

                if (select)
                {
                    found.Selected = true;
                }
            }

            return found;
        }

        /// <summary>
        /// The path from the top node down to this node.
        /// </summary>
        public List<MenuViewModel> GetHierarchy(List<MenuViewModel> hierarchy)
        {
            if (hierarchy == null)
            {
                hierarchy = new List<MenuViewModel>();
            }

            hierarchy.Insert(0, this);
            if (parent != null)
            {
                parent.GetHierarchy(hierarchy);
            }

            return hierarchy;
        }

        private static MenuViewModel FindNode(MenuViewModel node, string key)
        {
            if (node == null || node == DummyChild)
            {
                return null;
            }

            if (string.Equals(node.Key, key, StringComparison.OrdinalIgnoreCase))
            {
                return node;
            }

            node.LoadChildren();

            foreach (MenuViewModel child in node.Children.ToList())
            {
                MenuViewModel found = FindNode(child, key);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Fills the node with one child per sub-folder of its menu (again when the node was given
        /// another menu, e.g. after a company change); items are shown in the contents view, not
        /// in the tree. A node without a menu (a company whose plants hold the menu) keeps its
        /// children, and its placeholder until it has some.
        /// </summary>
        private void LoadChildren()
        {
            Menu menu = MenuNodeInfo == null ? null : MenuNodeInfo.Menu;
            if (menu == null || menu == loadedMenu)
            {
                return;
            }

            RemoveDummyChild();
            foreach (MenuViewModel oldChild in menuChildren)
            {
                Children.Remove(oldChild);
            }

            menuChildren.Clear();
            foreach (Menu child in menu.Children.Where(m => m.IsFolder))
            {
                var info = new TreeNodeInfo(MenuNodeInfo.NodeContext) { Type = NodeTypes.Folder, Menu = child };
                bool childHasFolders = child.Children.Any(m => m.IsFolder);
                var node = new MenuViewModel(child.MenuID, child.MenuDesc, navigator, info, this, childHasFolders);
                node.Image = TreeNavigator.GetTreeViewImagePath(NodeTypes.Folder);
                menuChildren.Add(node);
                Children.Add(node);
            }

            loadedMenu = menu;
            HasChildren = Children.Count > 0;
        }
    }
}
