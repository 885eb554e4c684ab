/*
 * Hands each child added under this root the lowest free 1-based index. It stores that index in
 * the child's Tag as a TreeNodeInfo, prefixes the child's text with it when NodePrefix is set, and
 * inserts the child at position index - 1. RemoveNode reads that Tag back to free the index, so
 * children must be added through AddNode. A freed index is reused before any new one is handed
 * out.
 */
using System;
using System.Collections.Generic;
using Valnenix.Controls;
using PostSharp.Aspects;

namespace Valnenix.PowerControls.Controls
{
    public class PowerControlsRootNode : ValnenixTreeNode
    {
        #region Fields

        /// <summary>
        /// Maps every index handed out to whether it is in use; keys stay contiguous from 1 to
        /// Count because a new key is only added at Count + 1.
        /// </summary>
        SortedDictionary<int, bool> usedIndices = new SortedDictionary<int, bool>();
        int nextAvailableIndex = 1;

        #endregion

        #region	Properties	(3) 

        public string NodePrefix
        {
            get;
            set;
        }

        public IListProvider ListProvider { get; private set; }

        #endregion

        #region	Constructors	(1) 

        public PowerControlsRootNode(string text, IListProvider provider)
            : base(text, 0, 0)
        {
            ListProvider = provider;
        }

        public PowerControlsRootNode(string text, int imageIndex, int selectedImageIndex)
            : base(text, imageIndex, selectedImageIndex)
        { }

        #endregion

        #region	Events	(0) 

        #endregion

        #region	Methods	(13) 

        public override void AddNode(ValnenixTreeNode kotn)
        {
            int index = UseNextAvailableIndex();
            if (!String.IsNullOrEmpty(NodePrefix))
            {
                // E.g. prefix "Item", index 3 and text "Intro" give "Item 3 - Intro".
                string indexedLessonName =
                    String.Format("{0} {1} - {2}",
                    NodePrefix, index.ToString(), kotn.Text);
                kotn.Text = indexedLessonName;
            }
            TreeNodeInfo nodeInfo = new TreeNodeInfo(index);
            kotn.Tag = nodeInfo;
            InsertNode(index - 1, kotn);
        }

        public override void RemoveNode(ValnenixTreeNode kotn)
        {
            if (Nodes.Contains(kotn))
            {
                FreeIndex(((TreeNodeInfo)(kotn.Tag)).StoreIndex);
                base.RemoveNode(kotn);
            }
        }

        public override int GetChildCount()
        {
            return Nodes.Count;
        }

        public override void LoadChildren()
        {
        }

        public override bool AllowDrag()
        {
            return false;
        }

        public override bool AllowDrop(object source)
        {
            return false;
        }

        public override void Refresh()
        {
        }

        /// <summary>
        /// Indexes of the child nodes are 1-based.  
        /// Takes the next available index, marks it as used
        /// and moves on to the next free index.
        /// </summary>
        private int UseNextAvailableIndex()
        {
            // E.g. with keys 1..3, 2 freed and next at 2, this returns 2 and next moves to 4.
            int index = nextAvailableIndex;
            if (usedIndices.ContainsKey(nextAvailableIndex))
            {
                usedIndices[nextAvailableIndex] = true;
            }
            else
            {
                usedIndices.Add(nextAvailableIndex, true);
            }
            UpdateNextAvailableIndex();
            return index;
        }

        private void UpdateNextAvailableIndex()
        {
            // Slots below the start need no check because FreeIndex lowers nextAvailableIndex to
            // any lower freed index; if no freed key is found, the loop ends at Count + 1, the
            // next new key.
            int start = nextAvailableIndex + 1;
            int i;
            for (i = start; i <= usedIndices.Count; i++)
            {
                if (usedIndices[i] == false)
                    break;
            }
            nextAvailableIndex = i;
        }

        /// <summary>
        /// If an indexed item is deleted we free the index so that
        /// another node can use it next time a node is inserted.
        /// </summary>
        private void FreeIndex(int index)
        {
            // Unknown indices are ignored, and lowering nextAvailableIndex makes the freed index
            // the next one handed out when it is the lowest free one.
            if (usedIndices.ContainsKey(index))
            {
                usedIndices[index] = false;
                if (index < nextAvailableIndex)
                {
                    nextAvailableIndex = index;
                }
            }
        }
        #endregion
    }
}
