using System.Collections.Generic;

namespace Melvator.Farm
{
    /// <summary>
    /// Fruit trees of one kind that stand side by side on the farm (made by TreeGroupMgr); each member knows its group
    /// (FruitTree.TreeGroup).
    /// </summary>
    public class TreeGroup
    {
        private readonly List<FruitTree> members = new List<FruitTree>();

        public TreeGroup(string dataId)
        {
            this.DataId = dataId;
        }

        /// <summary>
        /// The kind of tree of the group.
        /// </summary>
        public string DataId { get; private set; }

        public IList<FruitTree> Members
        {
            get
            {
                return this.members.AsReadOnly();
            }
        }

        /// <summary>
        /// Puts newTree in oldTree's place in the group (the object that replaces it after an upgrade); with no newTree the
        /// old one just leaves the group.
        /// </summary>
        public void ChangeMemberComponent(FruitTree oldTree, FruitTree newTree)
        {
            int index = this.members.IndexOf(oldTree);
            if (index < 0)
            {
                return;
            }

            if (!object.ReferenceEquals(oldTree, null) && object.ReferenceEquals(oldTree.TreeGroup, this))
            {
                oldTree.TreeGroup = null;
            }

            if (!object.ReferenceEquals(newTree, null) && !this.members.Contains(newTree))
            {
                this.members[index] = newTree;
                newTree.TreeGroup = this;
            }
            else
            {
                this.members.RemoveAt(index);
            }

            if (this.members.Count == 0)
            {
                TreeGroupMgr.Forget(this);
            }
        }

        internal void Add(FruitTree tree)
        {
            if (!this.members.Contains(tree))
            {
                this.members.Add(tree);
            }
            tree.TreeGroup = this;
        }

        internal void Release()
        {
            foreach (FruitTree tree in this.members)
            {
                if (!object.ReferenceEquals(tree, null) && object.ReferenceEquals(tree.TreeGroup, this))
                {
                    tree.TreeGroup = null;
                }
            }
            this.members.Clear();
        }
    }
}
