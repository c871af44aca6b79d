/*
 * Wraps a root OctreeNode that sorts drawable components into space by their drawable bounding
 * boxes. The root is split on construction, on Clear and on Resize, so it always has eight
 * children, reachable through indexes 0 to 7. Add normalises each box so that Min holds the
 * smaller coordinate on every axis before passing it to the nodes. Resize rebuilds the tree with
 * new bounds and re-adds every stored item.
 */
using System;
using Microsoft.Xna.Framework;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework
{
    public class Octree<T> where T : IDrawableComponent
    {
        #region Field Region

        private OctreeNode<T> _rootNode;

        #endregion

        #region Indexer Region

        public OctreeNode<T> this[int key]
        {
            get { return _rootNode[key]; }
        }

        #endregion

        #region Property Region

        public BoundingBox Bounds
        {
            get { return _rootNode.Bounds; }
        }

        #endregion

        #region Constructor Region

        /// <summary>
        /// The default depth of 2 means the root plus one level of leaves that never split, so the
        /// limit of 32 has no effect; larger depths let leaves split further.
        /// </summary>
        public Octree(Vector3 minimum, Vector3 maximum) : this(minimum, maximum, 2, 32) { }

        public Octree(Vector3 minimum, Vector3 maximum, int depth, int autoSplit)
        {
            if (depth < 2) { depth = 2; }

            _rootNode = new OctreeNode<T>(null, minimum, maximum, depth, autoSplit);
            _rootNode.Split();
        }

        #endregion

        #region Method Region

        #region Public Method Region

        public bool Add(T value)
        {
            var bounds = value.GetDrawableArea();

            var minimum = bounds.Min;
            var maximum = bounds.Max;

            // For example, a Min of (5,0,2) and a Max of (1,4,3) become (1,0,2) and (5,4,3).
            return _rootNode.Add(value, new Vector3(Math.Min(minimum.X, maximum.X), Math.Min(minimum.Y, maximum.Y), Math.Min(minimum.Z, maximum.Z)), new Vector3(Math.Max(minimum.X, maximum.X), Math.Max(minimum.Y, maximum.Y), Math.Max(minimum.Z, maximum.Z)));
        }

        /// <summary>
        /// Empties the octree; the root is split again, as the constructor leaves it.
        /// </summary>
        public void Clear() { _rootNode.Clear(); _rootNode.Split(); }

        public T[][] GetItems()
        {
            return _rootNode.GetItems();
        }

        public bool Remove(T value)
        {
            return _rootNode.Remove(value);
        }

        public void Resize(Vector3 minimum, Vector3 maximum, int depth, int autoSplit)
        {
            // Items are collected before the root is replaced. An item spanning several leaves
            // appears in several arrays, but leaves skip duplicates, so it ends up stored once in
            // each leaf it overlaps.
            var items = _rootNode.GetItems();

            // The depth is clamped and the new root split, as in the constructor.
            if (depth < 2) { depth = 2; }

            _rootNode = new OctreeNode<T>(null, minimum, maximum, depth, autoSplit);
            _rootNode.Split();

            for (var i = 0; i < items.Length; i++)
            {
                for (var j = 0; j < items[i].Length; j++)
                {
                    var area = items[i][j].GetDrawableArea();

                    var areaMin = area.Min;
                    var areaMax = area.Max;

                    _rootNode.Add(items[i][j], new Vector3(Math.Min(areaMin.X, areaMax.X), Math.Min(areaMin.Y, areaMax.Y), Math.Min(areaMin.Z, areaMax.Z)), new Vector3(Math.Max(areaMin.X, areaMax.X), Math.Max(areaMin.Y, areaMax.Y), Math.Max(areaMin.Z, areaMax.Z)));
                }
            }
        }

        #endregion

        #endregion
    }
}
