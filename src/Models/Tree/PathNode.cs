/*
 * Models a tree of path nodes whose check fill and color are both derived bottom-up. Each node
 * counts its children by fill and by color. When a child's State or Color changes, it reports to
 * its parent, which adjusts its counters and recomputes its own value, so the change ripples to
 * the top. Marking a node as root makes every node below it content, and content reads Full. After
 * any change, each attached node receives a copy of this node's INodeState values through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace iBardWpfClient.Models.Tree
{
    class PathNode : INodeState
    {
        private bool _isRoot = false;
        private readonly PathNode _parent = null;
        private int _partCounter = 0;
        /// <summary>
        /// Counts of direct children per fill value. They must match the children's current State,
        /// because DetermineNewState reads only these counters and never the children themselves.
        /// </summary>
        private int _nullCounter = 0;
        private int _fullCounter = 0;
        private bool _isContent = false;
        /// <summary>
        /// Counts of direct children colored Black or Green; Unknown children are not counted.
        /// </summary>
        private int _blackChildrenCounter = 0;
        private int _greenChildrenCounter = 0;
        private readonly List<PathNode> _succesors = new List<PathNode>();
        private readonly List<IAttachableNode> _attachedNodes = new List<IAttachableNode>();
        private NodeFill _nodeFill = NodeFill.Null;
        private NodeColor _color = NodeColor.Unknown;

        public PathNode(PathNode parent)
        {
            _parent = parent;  
        }

        #region IPathNode Members

        public virtual string Name{ get; set; }

        public IEnumerable<PathNode> Succesors
        {
            get { return _succesors;} 
        }

        public IEnumerable<IAttachableNode> AttachedNodes
        {
            get { return _attachedNodes; }
        }
        
        #endregion 

        #region IEquatable
        /// <summary>
        /// Two nodes are equal when their Names match, whatever their parents, so same-named nodes
        /// in different branches compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var otherPathNode = obj as PathNode;
            if (otherPathNode == null)
            {
                return false;
            }

            return this.Name == otherPathNode.Name;

        }

        public bool Equals(PathNode p)
        {
            if ((object)p == null)
            {
                return false;
            }

            return this.Name == p.Name;

        }

        /// <summary>
        /// Derived from Name alone, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        #endregion

        #region INodeState Members

        /// <summary>
        /// A content node always reads Full, whatever is stored. Setting a new value reports the
        /// old and new stored fill to the parent before attached nodes are refreshed, so the
        /// ancestor chain updates first.
        /// </summary>
        public virtual NodeFill State
        {
            get
            {
                return IsContent? NodeFill.Full : _nodeFill;
            }
            set
            {
                if (_nodeFill == value) return;
                var oldStatus = _nodeFill;
                _nodeFill = value;
                if (_parent != null) _parent.HandleChildNodeFillChanged(oldStatus, _nodeFill);
                HandleValueChanged();
            }
        }

        /// <summary>
        /// Moves one child from its old color counter to its new one, then sets this node's Color,
        /// which reports further up the tree.
        /// </summary>
        private void HandleChildNodeColorChanged(NodeColor oldColor, NodeColor newColor)
        {
            //Increment counters
            IncrementColorCounters(newColor);

            //Decrement counters
            DecrementColorCounters(oldColor);

            //change color
            Color = DetermineNewColor();
        }
        private void DecrementColorCounters(NodeColor oldColor)
        {
            switch (oldColor)
            {
                case NodeColor.Black:
                    _blackChildrenCounter -= 1;
                    break;
                case NodeColor.Green:
                    _greenChildrenCounter -= 1;
                    break;
            }
        }
        private void IncrementColorCounters(NodeColor newColor)
        {
            switch (newColor)
            {
                case NodeColor.Black:
                    _blackChildrenCounter += 1;
                    break;
                case NodeColor.Green:
                    _greenChildrenCounter += 1;
                    break;
                case NodeColor.Unknown:
                    break;
            }
        }
        /// <summary>
        /// Green wins over Black: one green and three black children give Green, and no counted
        /// children give Unknown.
        /// </summary>
        private NodeColor DetermineNewColor()
        {
            if (_greenChildrenCounter > 0)
            {
                return NodeColor.Green;
            }
            if (_blackChildrenCounter > 0)
            {
                return NodeColor.Black;
            }
            return NodeColor.Unknown;
        }

        /// <summary>
        /// Called by a child whose fill changed; setting State here passes the change on to this
        /// node's parent when the value differs.
        /// </summary>
        private void HandleChildNodeFillChanged(NodeFill oldValue, NodeFill newValue)
        {
            UpdateCounters(oldValue, newValue);
            State = DetermineNewState();
        }

        private void UpdateCounters(NodeFill oldValue, NodeFill newValue)
        {
            DecrementCounter(oldValue);
            IncrementCounter(newValue);
        }
        
        /// <summary>
        /// Any value other than Null, Part or Full throws ArgumentException, as in
        /// IncrementCounter.
        /// </summary>
        private void DecrementCounter(NodeFill oldValue)
        {
            switch (oldValue)
            {
                case NodeFill.Null:
                    _nullCounter -= 1;
                    break;
                case NodeFill.Part:
                    _partCounter -= 1;
                    break;
                case NodeFill.Full:
                    _fullCounter -= 1;
                    break;
                default:
                    throw new ArgumentException("Bad NodeFill value provided");

            }
        }
        private void IncrementCounter(NodeFill newValue)
        {
            switch (newValue)
            {
                case NodeFill.Null:
                    _nullCounter += 1;
                    break;
                case NodeFill.Part:
                    _partCounter += 1;
                    break;
                case NodeFill.Full:
                    _fullCounter += 1;
                    break;
                default:
                    throw new ArgumentException("Bad NodeFill value provided");

            }
        }
        /// <summary>
        /// Worked cases: null 2, part 0, full 0 gives Null, or Full if this node is content; null
        /// 0, part 0, full 3 gives Full; null 1, part 0, full 2 gives Part, as does any nonzero
        /// Part count.
        /// </summary>
        private NodeFill DetermineNewState()
        {
            if (_partCounter == 0 && _fullCounter == 0)
            {
                return IsContent ? NodeFill.Full : NodeFill.Null;
            }
            
            if (_nullCounter == 0 && _partCounter == 0 && _fullCounter > 0)
            {
                return NodeFill.Full;
            }
            return NodeFill.Part;
        }

        /// <summary>
        /// A new color is reported to the parent before attached nodes are refreshed; parents
        /// derive their own color through HandleChildNodeColorChanged.
        /// </summary>
        public virtual NodeColor Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_color == value) return;
                var oldColor = _color;
                _color = value;
                if (_parent != null) _parent.HandleChildNodeColorChanged(oldColor, _color);
                HandleValueChanged();
            }
        }

        /// <summary>
        /// A content node cannot become root and throws InvalidOperationException. Turning root on
        /// sets State to Full and makes every successor content, recursively through their
        /// IsContent setters. Turning it off sets State to Null and clears content below.
        /// </summary>
        public virtual bool IsRoot
        {
            get
            {
                return _isRoot;
            }
            set
            {
                if (value == _isRoot) return;

                if (IsContent)
                {
                    throw new InvalidOperationException("Cannot set content node as root");
                }

                _isRoot = value;
                
                if (_isRoot)
                {
                    State = NodeFill.Full;
                }
                else
                {
                    State = NodeFill.Null;
                }

                // This is O(n)
                foreach (var succ in _succesors)
                {
                    succ.IsContent = value;
                }

                HandleValueChanged();
            }
        }

        /// <summary>
        /// Copies each INodeState property that is both readable and writable from this node onto
        /// every attached node, so the attached nodes mirror this node's current values.
        /// </summary>
        protected void HandleValueChanged()
        {
            var type = typeof (INodeState);
            var properties = type.GetProperties();
            foreach (var node in _attachedNodes)
            {
                foreach (var info in properties)
                {
                    if (info.CanWrite && info.CanRead)
                    {
                        var value = info.GetValue(this, null);
                        info.SetValue(node, value, null);
                    }
                }
            }
        }

        /// <summary>
        /// Changing the flag updates this node, then its parent's counters, then every successor
        /// recursively, each of which reports to its own parent.
        /// </summary>
        public virtual bool IsContent
        {
            get
            {
                return _isContent;
            }
            set
            {
                if (value != _isContent)
                {
                    var oldState = State;
                    _isContent = value;

                    // Sets _nodeFill directly, bypassing State, and then tells the parent the old
                    // and the new State, so its fill counters stay in step.
                    if (_isContent)
                    {
                        _nodeFill = NodeFill.Full;
                    }
                    else
                    {
                        _nodeFill = NodeFill.Null;
                    }
                    if (_parent != null) _parent.HandleChildNodeFillChanged(oldState, State);

                    // This is O(n)
                    foreach (var succ in _succesors)
                    {
                        succ.IsContent = value;
                    }

                    HandleValueChanged();
                }

            }
        }
#endregion 

        /// <summary>
        /// The child is counted with its current State, then given content status when this node is
        /// root or content. That assignment adjusts the counters again through the child's setter.
        /// State is then recomputed in case the flag did not change. Content children also take
        /// this node's Color.
        /// </summary>
        public void AddSuccesor(PathNode newNode)
        {
            _succesors.Add(newNode);
            // Counted before IsContent is set: the child's IsContent setter then moves the
            // counters to the child's final State.
            IncrementCounter(newNode.State);

            newNode.IsContent = IsRoot || IsContent;

            State = DetermineNewState();
            if (newNode.IsContent)
            {
                newNode.Color = Color;
            }

            
        }

        /// <summary>
        /// An attached node gets this node's values at once rather than waiting for the next
        /// change.
        /// </summary>
        public void AttachNode(IAttachableNode attachableNode)
        {
            _attachedNodes.Add(attachableNode);
            FillValues(attachableNode);
        }

        private void FillValues(IAttachableNode aNode)
        {
            var type = typeof (INodeState);
            var properties = type.GetProperties();
            foreach (var info in properties)
            {
                if (info.CanWrite && info.CanRead)
                {
                    var value = info.GetValue(this, null);
                    info.SetValue(aNode, value, null);
                }
            }
        }

        /// <summary>
        /// A detached node keeps the last values it received.
        /// </summary>
        public void DetachNode(IAttachableNode attachableNode)
        {
            _attachedNodes.Remove(attachableNode);
        }

        public PathNode Parent { get { return _parent; } }

        /// <summary>
        /// Joins names from the top down with backslashes and drops null or empty names, such as
        /// the root's: names "", "C:", "Users" give C:\Users.
        /// </summary>
        public string FullPath
        {
            get
            {
                // go up and retrieve all names
                var result = new List<string>();
                for (var currentNode = this; currentNode != null; currentNode = currentNode.Parent)
                {
                    result.Add(currentNode.Name);
                }
                result.Reverse();
                result.RemoveAll(string.IsNullOrEmpty);
                return string.Join("\\", result.ToArray());
            }
        }
    }
}
