/*
 * Subscribes to the static OperateEnded event while loaded and moves each result to the UI
 * Dispatcher, where subclasses override OnViewShowResult and then OnViewProcessEnded. OnViewLoad
 * runs after every load.
 */
using CommonRegister.Enums;
using CommonRegister.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonRegister.Views.ViewControls
{
    /// <summary>
    /// Base of the account views. While loaded, a view gets every operation result on the UI
    /// thread and picks out those of its own view data.
    /// </summary>
    public class ViewControlBase : UserControl
    {
        public ViewControlBase()
        {
            Loaded += (sender, e) =>
            {
                // Removing first keeps a view loaded twice from being subscribed twice, which
                // would deliver each result twice.
                ViewDataBase.OperateEnded -= ViewData_OperateEnded;
                ViewDataBase.OperateEnded += ViewData_OperateEnded;
                OnViewLoad();
            };
            // Unsubscribing drops the static event's reference, so an unloaded view gets no
            // results.
            Unloaded += (sender, e) => ViewDataBase.OperateEnded -= ViewData_OperateEnded;
        }

        private void ViewData_OperateEnded(EnumCommonRegisterOperateType operate, ViewDataBase viewData)
        {
            // ResultType is read before queuing, so the shown result is this raise's even if the
            // shared ViewData changes before the dispatcher runs.
            var result = viewData.ResultType;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                OnViewShowResult(result, viewData);
                OnViewProcessEnded(operate, viewData);
            }));
        }

        protected virtual void OnViewLoad()
        {
        }

        internal virtual void OnViewShowResult(EnumResultType result, ViewDataBase viewData)
        {
        }

        internal virtual void OnViewProcessEnded(EnumCommonRegisterOperateType operate, ViewDataBase viewData)
        {
        }

        protected void CloseParentWindow()
        {
            // Does nothing when the control is in no window.
            Window.GetWindow(this)?.Close();
        }
    }
}
