using System.Collections.Generic;

namespace Melvator.Farm
{
    /// <summary>
    /// Groups the fruit trees of the farm on show: trees of one kind whose cells touch side by side form a group
    /// (TreeGroup). A tree joins the groups next to it when it is placed (merging them when it joins several); a group
    /// is made anew when its trees have moved or left.
    /// </summary>
    public static class TreeGroupMgr
    {
        private static readonly List<TreeGroup> groups = new List<TreeGroup>();

        /// <summary>
        /// Puts a placed fruit tree that has no group into the group of its kind next to it, or into a new one.
        /// </summary>
        public static void MakeGroup(Facility facility)
        {
            FruitTree tree = facility as FruitTree;
            if (tree == null || tree.TreeGroup != null || !IsPlaced(tree))
            {
                return;
            }

            TreeGroup joined = null;
            foreach (TreeGroup group in groups.ToArray())
            {
                if (group.DataId != tree.DataId || !TouchesAny(group, tree))
                {
                    continue;
                }

                if (joined == null)
                {
                    joined = group;
                    continue;
                }

                // the tree links two groups: they become one
                foreach (FruitTree member in new List<FruitTree>(group.Members))
                {
                    joined.Add(member);
                }
                groups.Remove(group);
            }

            if (joined == null)
            {
                joined = new TreeGroup(tree.DataId);
                groups.Add(joined);
            }
            joined.Add(tree);
        }

        /// <summary>
        /// Groups the trees of the group anew (some have moved, been replaced or gone).
        /// </summary>
        public static void ReMakeGroup(TreeGroup group)
        {
            if (group == null)
            {
                return;
            }

            List<FruitTree> trees = new List<FruitTree>(group.Members);
            groups.Remove(group);
            group.Release();

            foreach (FruitTree tree in trees)
            {
                if (tree != null)
                {
                    MakeGroup(tree);
                }
            }
        }

        /// <summary>
        /// Dissolves every group (the farm is drawn anew).
        /// </summary>
        public static void RemoveAllGroups()
        {
            foreach (TreeGroup group in groups)
            {
                group.Release();
            }
            groups.Clear();
        }

        internal static void Forget(TreeGroup group)
        {
            groups.Remove(group);
        }

        /// <summary>
        /// The tree stands on the farm: it is owned (has an object id), not stored and not being moved.
        /// </summary>
        private static bool IsPlaced(FruitTree tree)
        {
            return tree != null && tree.Model != null && tree.Data != null && !tree.Model.IsStored && !tree.IsFloating && !string.IsNullOrEmpty(tree.ObjectId);
        }

        private static bool TouchesAny(TreeGroup group, FruitTree tree)
        {
            foreach (FruitTree member in group.Members)
            {
                if (member != null && !object.ReferenceEquals(member, tree) && Touches(member, tree))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The cells of the two trees share a side.
        /// </summary>
        private static bool Touches(Facility a, Facility b)
        {
            bool colsOverlap = a.Col < b.Col + b.ColSize && b.Col < a.Col + a.ColSize;
            bool rowsOverlap = a.Row < b.Row + b.RowSize && b.Row < a.Row + a.RowSize;
            bool rowsAdjoin = a.Row + a.RowSize == b.Row || b.Row + b.RowSize == a.Row;
            bool colsAdjoin = a.Col + a.ColSize == b.Col || b.Col + b.ColSize == a.Col;
            return (colsOverlap && rowsAdjoin) || (rowsOverlap && colsAdjoin);
        }
    }
}
