/*
 * Groups the MethodNode declarations that share a name, in the order they were added, across
 * overloads and merged class declarations.
 */
using System.Collections;
using DDW;

namespace Ice.Norvetra.TranslationTool
{
    internal class MethodRepositoryItem
    {
        public ArrayList methodNodes;

        public MethodRepositoryItem(MethodNode methodNode)
        {
            methodNodes = new ArrayList();
            Add(methodNode);
        }

        public void Add(MethodNode methodNode)
        {
            methodNodes.Add(methodNode);
        }

    }
}
