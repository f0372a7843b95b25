/*
 * One selectable output type that refers to an OutputTypeSelectGroup and an OutputTypePopupViewVM,
 * with side, position, frequency and flags for use and settability; the attribute makes each
 * property setter raise change notifications.
 */
using ACME.Base;
using System.Collections.Generic;
using PropertyChanged;

namespace ACME.ViewModel
{
    [AddINotifyPropertyChangedInterface]
    public class OutputTypeSelectVM
    {
        /// <summary>
        /// This is a field rather than a property, so assigning it raises no change notification.
        /// </summary>
        public OutputTypePopupViewVM root;
        public OutputTypeSelectGroup Belong { get; set; }
        public string DisplayText { get; set; }
        public string ItemText { get; set; }
        public OutputType OutputType { get; set; }
        public List<OutputType> ExcludeOutputType { get; set; }
        public bool Used { get; set; }
        /// <summary>
        /// 相同频率、相同侧、相同位置的情况下,使用当前输出通道的输出类型(已选择)
        /// </summary>
        public bool UsedByThis { get; set; }
        public Side Side { get; set; }
        public Pos Pos { get; set; }
        public Freq Freq { get; set; }
        /// <summary>
        /// 当前输出类型是否可以设置当前输出通道
        /// </summary>
        public bool CurrentCanSet { get; set; }
    }

}
