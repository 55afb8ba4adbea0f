/*
 * Tracks the item selected in a remote folder tree and works out whether it can serve as a target.
 * The constructor subscribes to the tree helper's selection event, and each selection change
 * re-evaluates IsTwoWaySynchronization and IsPathAcceptable. Only IsPathAcceptable raises a change
 * notification, so listeners should react to that one. Closing forwards to the helper's OnClosed.
 */
using System;
using System.IO;
using IBardCoreStructure.FunctionalSubsystems.Exceptions;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.Tree;

using Path = System.IO.Path;

namespace iBardWpfClient.ViewModels.Items
{
  public class RemoteTreeVM : BaseViewModel
  {
    readonly ITreeIBardTreePathHelper _treePathHelper;
    bool _acceptable;

    public RemoteTreeVM(ITreeIBardTreePathHelper treePathHelper)
    {
      _treePathHelper = treePathHelper;
      _treePathHelper.SelectedNodeChanged += TreePathHelperSelectedNodeChanged;
    }

    #region bindable properties

    public bool IsTwoWaySynchronization
    {
      get; set;
    }

    public ITreeIBardTreePathHelper TreePathHelper
    {
      get
      {
        return _treePathHelper;
      }
    }

    public UserRootNode UserRootNode { get; set; }

    public RemoteNode[] Roots
    {
      get
      {
        // A new one-element array is built on each read, holding only the user's root node.
        return new RemoteNode[] { UserRootNode };
      }
    }

    public string Name
    {
      get
      {
        return UserRootNode.Name;
      }
    }

    public bool ShowContextMenu
    {
      get { return false; }
    }

    #endregion

    public bool IsPathAcceptable
    {
      get { return _acceptable; }
      set
      {
        _acceptable = value;
        RaisePropertyChanged(() => IsPathAcceptable);
      }
    }

    public bool AllowTwoWaySynchronizedSelection { get; set; }

    #region ViewModelBase override


    protected override void OnClose()
    {
      base.OnClose();
      _treePathHelper.OnClosed();
    }

    #endregion

    #region event clauses

    void TreePathHelperSelectedNodeChanged(object sender, EventArgs e)
    {
      if (_treePathHelper.SelectedNode == null)
        return;
      try
      {
        var remotePath = _treePathHelper.SelectedNode.RemotePath;
        // Two-way mode needs both the caller's permission flag and the helper confirming the path
        // as a two-way root.
        IsTwoWaySynchronization = AllowTwoWaySynchronizedSelection && _treePathHelper.IsTwoWaySynchronizationRoot(remotePath);
        // Acceptable means writable and either not synchronized or a two-way root. For example, a
        // writable synchronized folder with AllowTwoWaySynchronizedSelection false is rejected.
        IsPathAcceptable = TreePathHelper.HasWritePrivilage(remotePath) && (!TreePathHelper.IsSynchronized(remotePath) || IsTwoWaySynchronization);
      }
      catch (FileSystemElementNotFoundException)
      {
        // A node that no longer exists is removed from its parent before the selection moves,
        // since the removal uses the current selection. The parent then becomes the selection and
        // is refreshed.
        _treePathHelper.SelectedNode.Parent.SubNodes.Remove(_treePathHelper.SelectedNode);
        _treePathHelper.SelectedNode = _treePathHelper.SelectedNode.Parent;
        _treePathHelper.SelectedNode.Refresh();
      }
    }

    #endregion
  }
}
