/*
 * One choice in a selection list: its display text and whether it starts selected.
 */
namespace ACME.UIBase
{
    public class SingleSelection
    {
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool Selected
        {
            get;set;
        }

        public string DisplayText
        {
            get;set;
        }

    }
}
