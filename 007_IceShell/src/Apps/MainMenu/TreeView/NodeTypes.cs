/*
 * Kinds of menu tree node, with fixed values 0 to 3.
 */
using System.ServiceModel;
using System.Windows;

namespace IceShell.Apps.MainMenu.TreeView
{
    public enum NodeTypes
    {
        Company = 0,
        Plant = 1,
        Folder = 2,
        Item = 3
    }
}
