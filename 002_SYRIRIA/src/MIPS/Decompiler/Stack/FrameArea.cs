/*
 * Groups stack-frame entities, each an offset, a size and opaque data, into named areas that
 * belong to a StackBuilder. An area's Offset is the lowest of a value set on it and the entity
 * offsets added so far. Its entity list is re-sorted by offset after every add, so Size can
 * measure from that offset to the end of the last entity.
 */
using System;
using System.Collections.Generic;

namespace SYRIRIA.MIPS.Decompiler.Stack
{
    class FrameArea
    {
        private StackBuilder _parent;
        
        private AreaID _id;
        private string _name;

        private int _offset;
        /// <summary>
        /// This flag marks whether the offset has been set, by the first entity or by Offset,
        /// because 0 is a valid offset and can't mean unset.
        /// </summary>
        private bool _offset_set;

        public string Name { get { return _name; } }
        public AreaID ID { get { return _id; } }

        public StackBuilder ParentStack { get { return _parent; } }

        public List<IEntity> Entities { get { return _entities; } }
        private List<IEntity> _entities = new List<IEntity>();

        /// <summary>
        /// Size needs at least one entity. For example, entities at 16 (size 4) and 24 (size 8)
        /// give 24 + 8 - 16 = 16.
        /// </summary>
        public int Size { get { return _entities[_entities.Count - 1].Offset +
                _entities[_entities.Count - 1].Size - _offset; } }

        /// <summary>
        /// A value set here is still lowered by later AddEntity calls whose offset is smaller.
        /// </summary>
        public int Offset { get { return _offset; } set {
            _offset = value; _offset_set = true; } }

        public FrameArea(StackBuilder parent, AreaID id, string name)
        {
            _id = id;
            _name = name;
            _parent = parent;
        }

        public void AddEntity(IEntity e)
        {
            if (!_offset_set)
            {
                _offset = e.Offset;
                _offset_set = true;
            }
            else _offset = Math.Min(e.Offset, _offset);

            _entities.Add(e);

            // Keeping the list ordered by offset makes the last element the one Size measures to.
            _entities.Sort(delegate(IEntity a, IEntity b) {
                return a.Offset.CompareTo(b.Offset);
            });
        }

        public override string ToString()
        {
            return "$sp + " + Offset + ": " + _name;
        }
    }

    class Entity : IEntity
    {
        private int _offset;
        private int _size;
        private object _data;

        public int Offset { get { return _offset; } }
        public int  Size  { get { return _size; } }
        public object Data { get { return _data; } set { _data = value; } }

        public Entity(int offset, int size, object data)
        {
            _offset = offset;
            _size = size;
            _data = data;
        }
    }
}
