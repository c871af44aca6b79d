/*
 * Node of a bounded octree: a leaf keeps a list of items, and an inner node keeps eight child
 * octants and no items. Add routes an item's box into every child octant it overlaps and appends
 * it to leaves. A leaf that passes the split count splits and pushes its items down, until the
 * depth limit is reached. An item can therefore sit in several leaves, and Count and GetItems see
 * one entry per leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework
{
    public class OctreeNode<T> where T : IDrawableComponent
    {
        #region Field Region

        private readonly List<OctreeNode<T>> _childNodes;
        /// <summary>
        /// _autoSplit is the item count a leaf may hold before splitting; _depth is the maximum
        /// level, the same for every node, and is compared with the computed Depth.
        /// </summary>
        private int _autoSplit;
        private int _depth;
        private bool _hasChildren;
        private List<T> _items;

        private Vector3 _maximum;
        private Vector3 _minimum;

        private OctreeNode<T> _parentNode;

        #endregion

        #region Indexer Region

        public OctreeNode<T> this[int key]
        {
            // Null on a leaf; on an inner node the key must be 0 to 7, laid out as x + 2y + 4z.
            get { return _hasChildren ? _childNodes[key] : null; }
        }

        #endregion

        #region Property Region

        public BoundingBox Bounds
        {
            get { return new BoundingBox(_minimum, _maximum); }
        }

        public int Depth
        {
            get { return _parentNode == null ? 1 : _parentNode.Depth + 1; }
        }

        public bool HasChildren
        {
            get { return _hasChildren; }
        }

        #endregion

        #region Constructor Region

        internal OctreeNode(OctreeNode<T> parentNode, Vector3 minimum, Vector3 maximum, int depth, int autoSplit)
        {
            _autoSplit = autoSplit;
            _childNodes = new List<OctreeNode<T>>();
            _depth = depth;
            _hasChildren = false;
            _items = new List<T>();

            _maximum = maximum;
            _minimum = minimum;

            _parentNode = parentNode;
        }

        #endregion

        #region Public Method Region

        public bool Add(T value, Vector3 minimum, Vector3 maximum)
        {
            var added = false;

            if (_hasChildren)
            {
                // Half the extent, not the centre: for bounds (0,0,0) to (10,10,10) it is (5,5,5),
                // and octant x = 1 spans X from 5 to 10.
                var halfPoint = (_maximum - _minimum) / 2.0f;

                for (var x = 0; x < 2; x++)
                {

                    var minX = _minimum.X + (x * halfPoint.X);
                    var maxX = minX + halfPoint.X;

                    // The comparisons are inclusive, so a box touching a dividing plane is sent to
                    // the octants on both sides.
                    if (maximum.X < minX || minimum.X > maxX) { continue; }

                    for (var y = 0; y < 2; y++)
                    {
                        var minY = _minimum.Y + (y * halfPoint.Y);
                        var maxY = minY + halfPoint.Y;

                        if (maximum.Y < minY || minimum.Y > maxY) { continue; }

                        for (var z = 0; z < 2; z++)
                        {
                            var minZ = _minimum.Z + (z * halfPoint.Z);
                            var maxZ = minZ + halfPoint.Z;

                            if (maximum.Z < minZ || minimum.Z > maxZ) { continue; }

                            // Matches Split's bit layout: x = 1, y = 0, z = 1 gives key 5, the
                            // octant offset by (1,0,1) half-extents.
                            var key = x + (y * 2) + (z * 4);

                            _childNodes[key].Add(value, minimum, maximum);
                            // Reported as added even when the child already held the item; a box
                            // outside all octants leaves this false.
                            added = true;
                        }
                    }
                }
            }
            else
            {
                if (!_items.Contains(value))
                {
                    _items.Add(value);

                    added = true;
                }

                // A leaf splits once its count exceeds the limit, e.g. on the 33rd item when the
                // limit is 32, unless its level has reached the depth limit.
                if (_items.Count > _autoSplit && Depth < _depth) { Split(); }
            }

            return added;
        }

        public void Clear()
        {
            if (_hasChildren)
            {
                for (var i = 0; i < _childNodes.Count(); i++)
                {
                    _childNodes[i].Clear();
                }

                // The children go too, so a later Split makes eight new ones in their place.
                _childNodes.Clear();
                _hasChildren = false;
            }

            _items.Clear();
        }

        public int Count()
        {
            var count = 0;

            if (_hasChildren)
            {
                for (var i = 0; i < _childNodes.Count; i++)
                {
                    if (_childNodes[i] == null) { continue; }

                    count += _childNodes[i].Count();
                }
            }
            else { count += _items.Count; }

            return count;
        }

        public T[][] GetItems()
        {
            var items = new List<T[]>();

            if (_hasChildren)
            {
                for (var i = 0; i < _childNodes.Count(); i++)
                {
                    items.AddRange(_childNodes[i].GetItems());
                }
            }
            else
            {
                // Each leaf contributes one array, empty or not, so a freshly split root with no
                // items yields eight empty arrays.
                var leafItems = new T[_items.Count];
                _items.CopyTo(leafItems, 0);
                items.Add(leafItems);
            }

            return items.ToArray();
        }

        public bool Remove(T value)
        {
            var removed = false;

            if (_hasChildren)
            {
                for (var i = 0; i < _childNodes.Count; i++)
                {
                    // Every child is visited because an item may be stored in several leaves;
                    // emptied children are kept.
                    if (_childNodes[i].Remove(value)) { removed = true; }
                }
            }
            else if (_items.Contains(value))
            {
                _items.Remove(value);
                removed = true;
            }

            return removed;
        }

        public void Split()
        {
            if (_hasChildren) { return; }

            // Set before re-adding, so the Add calls below go to the new children and leave _items
            // untouched while it is iterated.
            _hasChildren = true;

            var halfPoint = (_maximum - _minimum) / 2.0f;

            for (var i = 0; i < 8; i++)
            {
                var offsetKey = new Vector3((i & 1) != 0 ? 1 : 0, (i & 2) != 0 ? 1 : 0, (i & 4) != 0 ? 1 : 0);

                var min = _minimum + (offsetKey * halfPoint);

                // Children inherit the same depth limit and split count; their own level comes
                // from the parent link.
                _childNodes.Add(new OctreeNode<T>(this, min, min + halfPoint, _depth, _autoSplit));
            }

            // Items are re-added with their GetDrawableArea bounds sorted into min and max, the
            // way Octree.Add does.
            foreach (var item in _items)
            {
                var area = item.GetDrawableArea();

                Add(item, Vector3.Min(area.Min, area.Max), Vector3.Max(area.Min, area.Max));
            }

            _items.Clear();
        }

        #endregion
    }
}
