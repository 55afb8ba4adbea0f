/*
 * Collects a file name for a rename or add operation. Pressing OK raises OKCommandExecuted and
 * then closes the window, so subscribers can read FileName and Operation while the window is still
 * open. Subscriptions go through a ThreadSafeEventWrapper via custom add and remove accessors.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using ServiceClientCommon;
using System.Windows.Input;
using Language;
using Utils;

namespace iBardWpfClient.ViewModels.Modals.Actions
{
  [MultipleVM]
  public class RenameOrAddFileVM : WindowViewModel
  {
    string _fileName;
    ICommand _okCommand;

    readonly ThreadSafeEventWrapper<EventArgs> _safeOkEvent = new ThreadSafeEventWrapper<EventArgs>();
    public event EventHandler<EventArgs> OKCommandExecuted
    {
      add { _safeOkEvent.AddHandler(value); }
      remove { _safeOkEvent.RemoveHandler(value); }
    }

    public ICommand OkCommand
    {
      get
      {
        return LazyInit(ref _okCommand, () => new RelayCommand(() =>
        {
          // The event is raised before Close so that handlers can act on the entered name first.
          OnOk();
          Close();
        }));
      }
    }

    public string FileName
    {
      get
      {
        return _fileName;
      }
      set
      {
        Set(() => this.FileName, ref _fileName, value);
      }
    }

    public RenameOrAddFileVMOperation Operation { get; set; }

    private void OnOk()
    {
      _safeOkEvent.Raise(this, EventArgs.Empty);
    }
  }


}
