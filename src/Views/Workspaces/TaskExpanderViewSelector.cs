/*
 * Picks the data template for one task in a group from the runtime type of its view model. Each
 * task kind has its own settable template, and NoTasksTemplate covers the empty case. An
 * unrecognised task view model type raises an error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iBardWpfClient.ViewModels.Items.Tasks;

namespace iBardWpfClient.Views.Workspaces
{
    /// <summary>
    /// Selects appropriate visual structure for single task in group
    /// </summary>
    public class TaskExpanderViewSelector : DataTemplateSelector
    {
        public DataTemplate TaskFileTemplate { get; set; }
        public DataTemplate TaskTwoWaySynchronizationTemplate{ get; set; }
        public DataTemplate TaskDbTemplate { get; set; }
        public DataTemplate TaskSQLServerTemplate { get; set; }
        public DataTemplate NoTasksTemplate { get; set; }

        public DataTemplate TaskSmbTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any item that is not a TaskBaseVM becomes null here and so gets NoTasksTemplate.
            TaskBaseVM task = item as TaskBaseVM;

            // Checks run in order and the first match wins, so a type passing two checks gets the
            // earlier template.
            if (task is TaskSmbVM)
            {
                return TaskSmbTemplate;
            }
            if (task is TaskFileVM)
            {
                return TaskFileTemplate;
            }
            if (task is TaskDbVM)
            {
                return TaskDbTemplate;
            }
            if (task is TaskSQLServerVM)
            {
                return TaskSQLServerTemplate;
            }
            if (task is TaskTwoWaySynchronizationVM)
            {
                return TaskTwoWaySynchronizationTemplate;
            }
            if (task == null)
            {
                return NoTasksTemplate;
            }
            // Reached only by a non-null TaskBaseVM matching none of the checks above.
            throw new ArgumentException("Unrecognized ViewModel while selecting task view template");
        }
    }
}
