using System;
using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.GenericTreeView;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.Views.Wizards
{
    public partial class RemoteLocationStepView : UserControl
    {
        public RemoteLocationStepView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The panel's tree selects its node after this event, so the step is told (and checks the
        /// chosen folder) once the event is done.
        /// </summary>
        private void OnRemoteTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var step = DataContext as RemoteLocationVM;
            if (step == null)
                return;
            var args = new RoutedTreeItemEventArgs<ITreeNode>(e.NewValue as ITreeNode, e.OldValue as ITreeNode);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                step.AfterSelectionChanged(sender, args);
                step.Validate();
            }));
        }
    }
}
