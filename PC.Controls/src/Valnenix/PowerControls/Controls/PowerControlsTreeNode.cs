/*
 * Presents an IPowerControlsObject as a lazily filled tree node whose children depend on the
 * object's ObjectType. GetChildCount and GetChildren map each type to the child type they query,
 * for example Lesson to Session and DataStoreGroup to Snapshot. LoadChildren fetches and sorts the
 * child objects in GetChildren, then AddChildren wraps each one in a new node that inherits this
 * node's list provider factory, image index provider, Tag and CheckChildCountsWhenLoading. AddNode
 * copies the StoreIndex from the shared TreeNodeInfo Tag into a child's list provider when that
 * provider implements IStoreIndex. Drag and drop permissions come from the object's
 * GetOperationsAllowed flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Valnenix.Controls;
using Valnenix.Logging;
using Valnenix.PowerControls.Types.Enumerations;
using Valnenix.PowerControls.Types.Exceptions;

namespace Valnenix.PowerControls.Controls
{
    public class PowerControlsTreeNode : ValnenixTreeNode
    {
        #region	Fields	(1) 

        /// <summary>
        /// Used by LoadChildren and AddChildren, which both log a failure and then log each line of
        /// its stack trace as a separate entry.
        /// </summary>
        private readonly ILog _logger = LogManager.GetLogger(typeof(PowerControlsTreeNode));
        #endregion

        #region	Properties	(3) 

        /// <summary>
        /// Kept so that AddChildren can build every child node with the same factory.
        /// </summary>
        public IListProviderFactory ListProviderFactory { get; private set; }
        #endregion

        #region	Properties	(3) 

        public Valnenix.PowerControls.Types.IPowerControlsObject PcObject { get; private set; }

        #endregion

        #region	Properties	(3) 

        public IListProvider ListProvider { get; private set; }

        #endregion

        #region	Constructors	(1) 


        /// <summary>
        /// obj is checked first; a null listProviderFactory throws NullReferenceException when
        /// Create is called. PcObject and ImageListIndexProvider must both be assigned before
        /// SetImageIndex, which reads them.
        /// </summary>
        public PowerControlsTreeNode(Valnenix.PowerControls.Types.IPowerControlsObject obj, IListProviderFactory listProviderFactory, IImageListIndexProvider imageListIndexProvider, [Optional] string name)
        {
            if(obj == null)
                throw new ArgumentNullException("obj");
            ListProvider = listProviderFactory.Create(obj);
            ListProviderFactory = listProviderFactory;
            PcObject = obj;
            Text = obj.DisplayName;
            Name = name;
            ImageListIndexProvider = imageListIndexProvider;
            SetImageIndex();
        }

        #endregion

        #region	Events	(0) 

        #endregion


        #region Properties

        public IImageListIndexProvider ImageListIndexProvider { get; private set; }

        #endregion

        #region	Methods	(11) 

        public override void AddNode(ValnenixTreeNode kotn)
        {
            // Only PowerControlsTreeNode children get this node's Tag. When the child's list
            // provider implements IStoreIndex, that Tag must be a TreeNodeInfo or the cast throws,
            // and the StoreIndex assigned by PowerControlsRootNode reaches the provider. Other
            // node types keep their own Tag.
            PowerControlsTreeNode path = kotn as PowerControlsTreeNode;
            if (path != null)
            {
                kotn.Tag = this.Tag;
                IStoreIndex node = path.ListProvider as IStoreIndex;
                if (node != null)
                {
                    node.StoreIndex = ((TreeNodeInfo)(kotn.Tag)).StoreIndex;
                }
            }
            base.AddNode(kotn);
        }

        /// <summary>
        /// Counts children of the same type GetChildren fetches, except PublicRoot, which counts
        /// UserDataStore children and asks for the PublicDataStore count only when that count is
        /// zero; data stores, LocalRoot and any unlisted type report 0.
        /// </summary>
        public override int GetChildCount()
        {
            int childCount = 0;
            switch (PcObject.ObjectType)
            {
                case PowerControlsObjectType.UserRoot:
                {
                    childCount = PcObject.GetChildCount(PowerControlsObjectTypes.UserDataStore);
                    break;
                }
                case PowerControlsObjectType.PublicRoot:
                {
                    childCount = PcObject.GetChildCount(PowerControlsObjectTypes.UserDataStore);
                    if (childCount == 0)
                    {
                        childCount = PcObject.GetChildCount(PowerControlsObjectTypes.PublicDataStore);
                    }
                    break;
                }
                case PowerControlsObjectType.PublicDataStore:
                case PowerControlsObjectType.UserDataStore:
                {
                    break;
                }
                case PowerControlsObjectType.DatastoreSchema:
                {
                    childCount = PcObject.GetChildCount(PowerControlsObjectTypes.Lesson);
                    break;
                }
                case PowerControlsObjectType.Lesson:
                {
                    childCount = PcObject.GetChildCount(PowerControlsObjectTypes.Session);
                    break;
                }
                case PowerControlsObjectType.Session:
                {
                    childCount = PcObject.GetChildCount(PowerControlsObjectTypes.Lesson);
                    break;
                }
                case PowerControlsObjectType.DataStoreGroup:
                {
                    childCount = PcObject.GetChildCount(PowerControlsObjectTypes.Snapshot);
                    break;
                }
                case PowerControlsObjectType.Snapshot:
                {
                    childCount = PcObject.GetChildCount(PowerControlsObjectTypes.SnapshotList);
                    break;
                }
                case PowerControlsObjectType.LocalRoot:
                {
                    childCount = 0;
                    break;
                }
            }
            return childCount;
        }

        public override void LoadChildren()
        {
            const string methodName = "PowerControlsTreeNode.LoadChildren";
            // Failures are logged with the message and one entry per stack trace line, then
            // rethrown with throw so the stack trace is kept; this includes the
            // OmmittedChildNodeException that AddChildren raises after adding the children it
            // could build.
            try
            {
                var children = GetChildren();

                AddChildren(children);
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("{0} - Failed: {1}", methodName, e.Message));
                foreach (string stackLine in e.StackTrace.Split('\n'))
                {
                    _logger.Error(string.Format("{0} - {1}", methodName, stackLine));
                }
                throw;
            }
        }


        public override bool AllowDrag()
        {
            bool result = false;

            // Sessions can always be dragged; other objects only when the flags returned for Move
            // contain Move.
            if (PcObject.ObjectType == PowerControlsObjectType.Session)
            {
                result = true;
            }
            else if (
                (PcObject.GetOperationsAllowed(Operations.Move) & Operations.Move) == Operations.Move)
            {
                result = true;
            }

            return result;
        }

        public override bool AllowDrop(object source)
        {
            bool result = false;
            // Starts at None, so a source that is neither a PowerControlsTreeNode nor an IList of
            // objects is refused.
            Operations move = Operations.None;
            var treeNode = source as PowerControlsTreeNode;
            if (treeNode != null)
            {
                move = PcObject.GetOperationsAllowed(Operations.Add, treeNode.PcObject);
            }
            else if (source is IList<Valnenix.PowerControls.Types.IPowerControlsObject>)
            {
                // A dragged list is checked as a whole in one GetOperationsAllowed call.
                move = PcObject.GetOperationsAllowed(Operations.Add, (IList<Valnenix.PowerControls.Types.IPowerControlsObject>)source);
            }

            if ((move & Operations.Add) == Operations.Add)
            {
                result = true;
            }
            return result;
        }

        public override void Refresh()
        {
            // Existing child nodes are discarded before reloading; if loading fails, the nodes
            // AddChildren already created stay in place and the exception propagates.
            Nodes.Clear();
            LoadChildren();
        }

        /// <summary>
        /// Gets the datastore name for this node.
        /// </summary>
        /// <param name="fullName">A value indicating if the full name should be returned.</param>
        /// <returns>Datastore name</returns>
        public string GetDataStoreDisplayName(bool fullName)
        {
            var name = string.Empty;
            var pcNode = this;

            // Walks from this node up through PowerControlsTreeNode parents and stops at the first
            // parent of another type, such as a PowerControlsRootNode. Each match overwrites name,
            // so the topmost match wins: for a node under a DataStoreGroup under a data store, the
            // group's DisplayPath is replaced by the data store's name. With no match the result
            // is an empty string.
            while (pcNode != null)
            {
                // check if the contents of pcNode.PcObject is either a snapshot
                // or a datastore. A snapshot is name as a group from its data store.
                var datastore = pcNode.PcObject as Valnenix.PowerControls.Types.IPowerControlsDataStore;
                if (datastore != null)
                {
                    name = fullName ? datastore.FullDisplayName : datastore.DisplayName;
                }

                // Runs after the data store check, so on a node that matches both, DisplayPath
                // takes precedence.
                if (pcNode.PcObject.ObjectType == PowerControlsObjectType.DataStoreGroup)
                {
                    name = pcNode.PcObject.DisplayPath;
                }

                pcNode = pcNode.Parent as PowerControlsTreeNode;
            }

            return name;
        }

        private System.Collections.ObjectModel.ReadOnlyCollection<Valnenix.PowerControls.Types.IPowerControlsObject> GetChildren()
        {
            // Fetch child objects
            IList<Valnenix.PowerControls.Types.IPowerControlsObject> children = null;
            IList<Valnenix.PowerControls.Types.IPowerControlsObject> lessons = null;
            var nodeList = new List<Valnenix.PowerControls.Types.IPowerControlsObject>();
            // LocalRoot and any type without a case here, including the data store types, leave
            // children null, giving an empty collection.
            switch (PcObject.ObjectType)
            {
                case PowerControlsObjectType.UserRoot:
                    {
                        children = PcObject.GetChildren(PowerControlsObjectTypes.UserDataStore);
                        break;
                    }
                case PowerControlsObjectType.PublicRoot:
                    {
                        children = PcObject.GetChildren(PowerControlsObjectTypes.UserDataStore);
                        // For PublicRoot the lessons list holds the PublicDataStore children,
                        // which are sorted on their own and placed after the sorted UserDataStore
                        // children.
                        lessons = PcObject.GetChildren(PowerControlsObjectTypes.PublicDataStore);
                        break;
                    }
                case PowerControlsObjectType.DatastoreSchema:
                    {
                        children = PcObject.GetChildren(PowerControlsObjectTypes.Lesson);
                        break;
                    }
                case PowerControlsObjectType.Lesson:
                    {
                        children = PcObject.GetChildren(PowerControlsObjectTypes.Session);
                        break;
                    }
                case PowerControlsObjectType.Session:
                    {
                        children = PcObject.GetChildren(PowerControlsObjectTypes.Lesson);
                        break;
                    }

                case PowerControlsObjectType.DataStoreGroup:
                    {
                        children = PcObject.GetChildren(PowerControlsObjectTypes.Snapshot);
                        break;
                    }
                case PowerControlsObjectType.Snapshot:
                    {
                        children = PcObject.GetChildren(PowerControlsObjectTypes.SnapshotList);
                        break;
                    }
                case PowerControlsObjectType.LocalRoot:
                    {
                        children = null;
                        break;
                    }
            }

            // Sort schemas and lessons by name and always have the schemas first
            if (children != null)
            {
                // Sorts a copy, so the list returned by GetChildren is not reordered.
                List<Valnenix.PowerControls.Types.IPowerControlsObject> childrenList = new List<Valnenix.PowerControls.Types.IPowerControlsObject>(children);
                childrenList.Sort(CompareObjectDisplayName);
                nodeList.AddRange(childrenList);
            }

            // Also sort the lessons
            if (lessons != null)
            {
                List<Valnenix.PowerControls.Types.IPowerControlsObject> lessonsList = new List<Valnenix.PowerControls.Types.IPowerControlsObject>(lessons);
                lessonsList.Sort(CompareObjectDisplayName);
                nodeList.AddRange(lessonsList);
            }

            // Never null: an empty collection when nothing was fetched.
            return nodeList.AsReadOnly();

        }


        /// <summary>
        /// Orders objects with a null DisplayName before all others and treats two nulls as equal;
        /// non-null names use string.CompareTo, which compares by the current culture. E.g. (null,
        /// "A") gives -1.
        /// </summary>
        private static int CompareObjectDisplayName(Valnenix.PowerControls.Types.IPowerControlsObject obj1, Valnenix.PowerControls.Types.IPowerControlsObject obj2)
        {
            if (obj1.DisplayName == null || obj2.DisplayName == null)
            {
                if (obj1.DisplayName != null)
                {
                    return 1;
                }
                else if (obj2.DisplayName != null)
                {
                    return -1;
                }
                return 0;
            }

            return obj1.DisplayName.CompareTo(obj2.DisplayName);
        }

        /// <summary>
        /// Protected virtual, so derived nodes can change how children are built. After the loop,
        /// one OmmittedChildNodeException is thrown carrying the last failure's message and inner
        /// exception plus the names of the failed children. A failed child with a null DisplayName
        /// is logged as "null" and left out of that name list.
        /// </summary>
        protected virtual void AddChildren(System.Collections.ObjectModel.ReadOnlyCollection<Valnenix.PowerControls.Types.IPowerControlsObject> children)
        {
            // Populate children node list
            const string methodName = "PowerControlsTreeNode.AddChildren";
            Exception finalEx = null;
            var omittedList = new List<string>();

            foreach (var child in children)
            {
                string displayName = "null";
                try
                {
                    var newnode = new PowerControlsTreeNode(child, this.ListProviderFactory, ImageListIndexProvider, "");
                    newnode.Tag = this.Tag;
                    newnode.CheckChildCountsWhenLoading = this.CheckChildCountsWhenLoading;
                    AddNode(newnode);
                }
                // If an object in the list could not be instantiated, catch the exception,
                // log it, and keep going.  We want all other Nodes in the list to be created.
                catch (Exception e)
                {
                    // Only the most recent exception is kept, so earlier failures appear only in
                    // the log.
                    finalEx = e;
                    if (child.DisplayName != null)
                    {
                        displayName = child.DisplayName;
                        omittedList.Add(displayName);
                    }
                    _logger.Error(string.Format("{0} - Failed on object {1}: {2}\n", methodName, displayName, finalEx.Message));
                    foreach (string stackLine in finalEx.StackTrace.Split('\n'))
                    {
                        _logger.Error(string.Format("{0} - {1}", methodName, stackLine));
                    }
                    
                }
            }

            // If any objects in the list could not be instantiated 
            // display the message and throw an exception
            if(finalEx != null)
            {
                var childEx = new OmmittedChildNodeException(finalEx.Message, finalEx);
                childEx.AddOmmittedChildNodes(omittedList);
                throw childEx;
            }
        }

        /// <summary>
        /// Sets the image index of this node.
        /// </summary>
        private void SetImageIndex()
        {
            // Without an image index provider, both indices fall back to 1.
            int imageIndex = ImageListIndexProvider != null ? ImageListIndexProvider.GetListImageIndex(PcObject) : 1;
            SelectedImageIndex = imageIndex;
            ImageIndex = imageIndex;
        }

        #endregion
    }
}
