/*
 * Describes one line-in source option: its type, whether it is allowed, whether it is current, a
 * volume level, a name and an image path. Each setter calls Notify with the property name only
 * when the value actually changes.
 */
using ACME.Base;
using ACME.Interface;
using ACME.ViewModel;

namespace ACME.Data
{
    public class LineInSource : BaseViewModel, ILineInSource
    {
        private LineInSourceType srcType;
        public LineInSourceType SrcType
        {
            get { return srcType; }
            set
            {
                if (srcType != value)
                {
                    srcType = value;
                    this.Notify(nameof(SrcType));
                }
            }
        }

        private bool isAllow;
        public bool IsAllow
        {
            get { return isAllow; }
            set
            {
                if (isAllow != value)
                {
                    isAllow = value;
                    this.Notify(nameof(IsAllow));
                }
            }
        }

        private bool isCurrent;
        public bool IsCurrent
        {
            get { return isCurrent; }
            set
            {
                if (isCurrent != value)
                {
                    isCurrent = value;
                    this.Notify(nameof(IsCurrent));
                }
            }
        }

        private int vol;

        /// <summary>
        /// Signed and not range-checked, so any int is stored as given.
        /// </summary>
        public int Vol
        {
            get { return vol; }
            set
            {
                if (vol != value)
                {
                    vol = value;
                    this.Notify(nameof(Vol));
                }
            }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                // The static string.Equals compares ordinally and accepts null on either side.
                // Assigning null to a null name raises nothing, and a change in letter case counts
                // as a change.
                if (!string.Equals(name, value))
                {
                    name = value;
                    this.Notify(nameof(Name));
                }
            }
        }

        private string picUri;

        public string PicURI
        {
            get { return picUri; }
            set
            {
                if (!string.Equals(picUri, value))
                {
                    picUri = value;
                    this.Notify(nameof(PicURI));
                }
            }
        }
    }
}
