/*
 * Priority queue of key/value pairs, kept as a circular ring of heap-ordered trees. _min points at
 * the root with the smallest key, or the largest when the heap is built with reverse. Add splices
 * a single-node tree into the root ring next to _min. Pop and PopValue call ExtractMin, which
 * unlinks _min, lifts its children into the root ring and then consolidates: roots of equal degree
 * are linked until each degree appears once, and _min is recomputed along the way. Size is kept in
 * a separate counter, updated through SetSize on each add and extract.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Service.Utilities.Collections
{
    public class FibonacciHeap<K, V>: Heap<K, V>
    {
        /// <summary>
        /// Root with the best key according to _lt; null when the heap is empty.
        /// </summary>
        private Node _min;
        private readonly Comparer<K> _comparer;
        /// <summary>
        /// Strict less-than chosen in the constructor. Every ordering decision goes through it,
        /// which is how the same code serves as a min-heap or a max-heap.
        /// </summary>
        private readonly LT _lt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _size;

        public FibonacciHeap(Comparer<K> comparer = null, bool reverse = false)
        {
            SetSize(0);
            _comparer = comparer ?? Comparer<K>.Default;
            // With reverse, InvertedLt compares the arguments swapped, so a larger key counts as
            // smaller and the heap pops its largest key first.
            _lt = reverse ? new LT(InvertedLt) : new LT(DefaultLt);
        }

        public FibonacciHeap(bool reverse) : this(null, reverse)
        {}

        public int Size
        {
            get { return _size; }
        }
        
        private void SetSize(int value)
        {
            _size = value;
        }
        
        private bool DefaultLt(K a, K b)
        {
            return _comparer.Compare(a, b) < 0;
        }

        private bool InvertedLt(K a, K b)
        {
            return DefaultLt(b, a);
        }

        /// <summary>
        /// The new node goes just right of _min in the root ring. It replaces _min only when
        /// strictly better, so among equal keys the earlier one stays on top. Example: adding 5
        /// then 3 gives the ring 5, 3 with _min at 3.
        /// </summary>
        public void Add(K key, V value)
        {
            Node newNode = new Node(key, value);
            int size = Size;
            SetSize(size + 1);
            if (_min == null)
            {
                _min = newNode;
            }
            else
            {
                newNode.Left = _min;
                newNode.Right = _min.Right;
                _min.Right.Left = newNode;
                _min.Right = newNode;

                if (_lt(key, _min.Key))
                {
                    _min = newNode;
                }
            }
        }

        /// <summary>
        /// Returns default(V) on an empty heap, which looks the same as a stored default value;
        /// Peek returns null instead.
        /// </summary>
        public V PeekValue()
        {
            return _min != null ? _min.Value : default(V);
        }

        public KeyValuePair<K, V>? Peek()
        {
            return _min == null ? (KeyValuePair<K,V>?) null : new KeyValuePair<K, V>(_min.Key, _min.Value);
        }
        
        /// <returns>Extract minimum if it exists, else null</returns>
        private Node ExtractMin()
        {
            if (_min == null)
            {
                return null;
            }
            Node result = _min;

            int size = Size;
            SetSize(size - 1);

            // _min is the only root, so its child ring, or null when it has none, becomes the
            // whole root ring without consolidation.
            if (_min.Right == _min)
            {
                _min = _min.Child;
            }
            else
            {
                if (_min.Child == null)
                {
                    _min.Right.Left = _min.Left;
                    _min.Left.Right = _min.Right;
                }
                else
                {
                    // Splices the child ring into the root ring in place of _min. The old left
                    // neighbour links to Child, and the last child (Child.Left) links to the old
                    // right neighbour.
                    _min.Left.Right = _min.Child;
                    _min.Right.Left = _min.Child.Left;
                    _min.Child.Left.Right = _min.Right;
                    _min.Child.Left = _min.Left;
                }
                if (Size > 0)
                {
                    if (Size != 1)
                    {
                        // Slot i holds the root of degree i seen so far. The length is ceil(1.45 *
                        // ln Size); for example, Size 10 gives ceil(3.34) = 4 slots.
                        Node[] tempPointerTable = new Node[(int)Math.Ceiling((Math.Log(Size)*1.45))];

                        // The walk starts at the removed node's old right neighbour, which is
                        // still in the ring. _min is reset there and lowered whenever a better
                        // root is met.
                        Node current = _min.Right;
                        _min = current;
                        while (true)
                        {
                            int rank = current.Degree;
                            // First root of this degree: remember it and move on to the next root.
                            if (tempPointerTable[rank] == null)
                            {
                                tempPointerTable[rank] = current;
                                if (_lt(current.Key, _min.Key))
                                {
                                    _min = current;
                                }
                                current = current.Right;
                            }
                            else
                            {
                                // Meeting the node already stored for its own degree means the
                                // walk has come back round with no links left to make, so
                                // consolidation is finished.
                                if (tempPointerTable[rank] == current)
                                {
                                    break;
                                }
                                Node parent;
                                Node child;
                                // The smaller key becomes the parent. When current wins, the
                                // stored root is simply cut out of the root ring.
                                if (_lt(current.Key, tempPointerTable[rank].Key))
                                {
                                    parent = current;
                                    child = tempPointerTable[rank];
                                    if (_lt(current.Key, _min.Key))
                                    {
                                        _min = current;
                                    }
                                    child.Left.Right = child.Right;
                                    child.Right.Left = child.Left;
                                }
                                else
                                {
                                    // When the stored root wins, it takes current's place in the
                                    // ring so the walk carries on from the same spot, and current
                                    // now refers to the new parent.
                                    parent = tempPointerTable[rank];
                                    child = current;
                                    current = parent;
                                    if (child == _min)
                                    {
                                        _min = parent;
                                    }
                                    // If the ring holds only these two nodes, cutting out the
                                    // child leaves the parent alone, so it becomes a one-node
                                    // ring.
                                    if (parent.Right == child && parent.Left == child)
                                    {
                                        parent.Right = parent;
                                        parent.Left = parent;
                                    }
                                    else
                                    {
                                        parent.Left.Right = parent.Right;
                                        parent.Right.Left = parent.Left;
                                        parent.Right = child.Right;
                                        parent.Left = child.Left;
                                        child.Left.Right = parent;
                                        child.Right.Left = parent;
                                    }
                                }
                                // The child joins the parent's child ring, and Child keeps
                                // pointing at the child with the best key.
                                if (parent.Child == null)
                                {
                                    parent.Child = child;
                                    child.Right = child;
                                    child.Left = child;
                                }
                                else
                                {
                                    child.Left = parent.Child;
                                    child.Right = parent.Child.Right;
                                    parent.Child.Right.Left = child;
                                    parent.Child.Right = child;
                                    if (_lt(child.Key, parent.Child.Key))
                                    {
                                        parent.Child = child;
                                    }
                                }
                                // The merged tree's degree grows by one and its old slot is freed.
                                // current is not advanced, so the tree is looked up again under
                                // its new degree. For example, degree-0 roots 4 and 7 merge into 4
                                // with degree 1, which then checks slot 1.
                                parent.Degree++;
                                tempPointerTable[rank] = null;
                            }
                        }
                    }
                    else
                    {
                        // Only one node remains, and it is the removed node's neighbour in the
                        // root ring.
                        _min = _min.Right;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null on an empty heap; otherwise returns the removed key/value pair.
        /// </summary>
        public KeyValuePair<K, V>? Pop()
        {
            if (_min == null)
            {
                return null;
            }
            Node min = ExtractMin();
            return new KeyValuePair<K, V>(min.Key, min.Value);
        }

        /// <summary>
        /// Returns default(V) on an empty heap.
        /// </summary>
        public V PopValue()
        {
            return _min != null ? ExtractMin().Value : default(V);
        }
        
        /// <summary>
        /// Writes each tree of the root ring to the console, starting at _min.
        /// </summary>
        public void Print()
        {
            _min.PrettyPrint();
        }

        #region Nested type: LT
        private delegate bool LT(K a, K b);
        #endregion

        #region Nested type: Node
        /// <summary>
        /// Tree node linked through Left and Right into a circular doubly linked ring of siblings.
        /// Child points at one node of its child ring, and Degree counts its direct children.
        /// </summary>
        private sealed class Node
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private K _key;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private V _value;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Node _left;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Node _right;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Node _child;
            public int Degree = 0;

            /// <summary>
            /// A new node is a ring of one, pointing at itself in both directions.
            /// </summary>
            public Node(K key, V value)
            {
                SetKey(key);
                SetValue(value);
                Right = this;
                Left = this;
                Child = null;
            }

            public K Key
            {
                get { return _key; }
            }

            private void SetKey(K key)
            {
                _key = key;
            }

            public V Value
            {
                get { return _value; }
            }

            private void SetValue(V value)
            {
                _value = value;
            }

            public Node Left
            {
                get { return _left; }
                set { _left = value; }
            }

            public Node Right
            {
                get { return _right; }
                set { _right = value; }
            }

            public Node Child
            {
                get { return _child; }
                set { _child = value; }
            }

            public override string ToString()
            {
                return Key + " " + Value;
            }

            public void PrettyPrint()
            {
                foreach (Node n in GetListOfRootTree())
                {
                    n.PrettyPrint(string.Empty, true, true);
                }
            }

            /// <summary>
            /// Draws one subtree. The first node on a line gets '+-' and a last child gets a
            /// closing corner. Other children get '+-' with a '| ' indent, so the vertical rule
            /// continues under their siblings.
            /// </summary>
            private void PrettyPrint(string indent, bool last, bool firstOnLine)
            {
                Console.Write(indent);
                if (firstOnLine)
                {
                    Console.Write("+-");
                    indent += "  ";
                }
                else
                {
                    if (last)
                    {
                        Console.Write("'-");
                        indent += "  ";
                    }
                    else
                    {
                        Console.Write("+-");
                        indent += "| ";
                    }
                }

                List<Node> children = GetListOfChildren();
                for (int i = 0; i < children.Count; i++)
                {
                    children[i].PrettyPrint(indent, i == children.Count - 1, false);
                }
            }

            /// <summary>
            /// Walks the child ring once, starting and stopping at Child.
            /// </summary>
            private List<Node> GetListOfChildren()
            {
                List<Node> result = new List<Node>();
                if (Child == null)
                {
                    return result;
                }
                Node curr = Child;
                do
                {
                    result.Add(curr);
                    curr = curr.Right;
                } while ((curr != Child));

                return result;
            }


            /// <summary>
            /// Walks this node's own ring once, which for _min is the whole root list.
            /// </summary>
            private List<Node> GetListOfRootTree()
            {
                List<Node> result = new List<Node>();

                Node curr = this;
                do
                {
                    result.Add(curr);
                    curr = curr.Right;
                } while (curr != this);

                return result;
            }
        }
        #endregion
    }
}
