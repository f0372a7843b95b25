/*
 * Titled set of output type choices for one side and position.
 */
using ACME.Base;
using System.Collections.Generic;
using PropertyChanged;

namespace ACME.ViewModel
{
    [AddINotifyPropertyChangedInterface]
    public class OutputTypeSelectGroup
    {

        public string Title { get; set; }
        public Side Side { get; set; }
        public Pos Pos { get; set; }
        /// <summary>
        /// Only reassigning this list raises a notification, because List itself raises no item
        /// change events.
        /// </summary>
        public List<OutputTypeSelectVM> children { get; set; }

    }
}
