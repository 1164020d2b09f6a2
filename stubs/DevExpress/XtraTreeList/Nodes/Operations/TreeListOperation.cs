// Stand-in for DevExpress.XtraTreeList.Nodes.Operations (third-party DevExpress WinForms suite): an
// operation run on every node of a TreeList through TreeList.NodesIterator.DoOperation, as the
// documenter's tree view (Views/TreeView.cs) does to expand all or collapse to a level.
using System.Collections.Generic;

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
    }

    /// <summary>Visits every node of a tree, parents before children, hidden and collapsed ones too.</summary>
    public class TreeListNodesIterator
    {
        private readonly TreeList treeList;

        public TreeListNodesIterator(TreeList treeList)
        {
            this.treeList = treeList;
        }

        /// <summary>
        /// Runs the operation on every node. The nodes are listed before the first call, so nodes the
        /// operation adds (for example while expanding) are not visited.
        /// </summary>
        public void DoOperation(TreeListOperation operation)
        {
            List<TreeListNode> nodes = new List<TreeListNode>();
            Collect(treeList.Nodes, nodes);
            foreach (TreeListNode node in nodes)
                operation.Execute(node);
        }

        internal static void Collect(TreeListNodes nodes, List<TreeListNode> result)
        {
            foreach (TreeListNode node in nodes)
            {
                result.Add(node);
                Collect(node.Nodes, result);
            }
        }
    }
}
