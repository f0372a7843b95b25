/*
 * A dialog that holds a title, an information line, an editable value and button captions as
 * properties which raise change notifications. It uses itself as its DataContext so its markup
 * binds to them directly. Each time it is shown, the Confirm flag is reset to false. OK sets
 * Confirm to true, closes the dialog and then runs the OnConfirm callback, so a caller can either
 * read Confirm after the dialog closes or supply the callback.
 */
using ACME.Interface;
using ACME.UIBase;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    public partial class InputBoxView : DialogViewBase, INotifyPropertyChanged
    {
        #region Prop.
        private String _InfoText;
        private String _TitleText;
        private String _TextValue;
        private String _OKText;
        private String _CancelText;
        private UInt32 _SceneNo;
        private Boolean _Confirm;
        private Action _OnConfirm;

        public event PropertyChangedEventHandler PropertyChanged;

        public String InfoText
        {
            get { return _InfoText; }
            set
            {
                // Ordinal comparison, so a change in case alone counts as a change. Assigning an
                // equal value, including null over null, raises no notification.
                if (string.Equals(_InfoText, value, StringComparison.Ordinal))
                    return;

                _InfoText = value;
                OnPropertyChanged(nameof(InfoText));
            }
        }

        public String TitleText
        {
            get { return _TitleText; }
            set
            {
                if (string.Equals(_TitleText, value, StringComparison.Ordinal))
                    return;

                _TitleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        public String TextValue
        {
            get { return _TextValue; }
            set
            {
                if (string.Equals(_TextValue, value, StringComparison.Ordinal))
                    return;

                _TextValue = value;
                OnPropertyChanged(nameof(TextValue));
            }
        }

        public String OKText
        {
            get { return _OKText; }
            set
            {
                if (string.Equals(_OKText, value, StringComparison.Ordinal))
                    return;

                _OKText = value;
                OnPropertyChanged(nameof(OKText));
            }
        }

        public String CancelText
        {
            get { return _CancelText; }
            set
            {
                if (string.Equals(_CancelText, value, StringComparison.Ordinal))
                    return;

                _CancelText = value;
                OnPropertyChanged(nameof(CancelText));
            }
        }

        public UInt32 SceneNo
        {
            get { return _SceneNo; }
            set
            {
                // An unchanged number raises no notification.
                if (_SceneNo == value)
                    return;

                _SceneNo = value;
                OnPropertyChanged(nameof(SceneNo));
            }
        }

        /// <summary>
        /// 是否有確認的動作
        /// </summary>
        public Boolean Confirm
        {
            get { return _Confirm; }
            set
            {
                if (_Confirm == value)
                    return;

                _Confirm = value;
                OnPropertyChanged(nameof(Confirm));
            }
        }

        public Action OnConfirm
        {
            get { return _OnConfirm; }
            set
            {
                // Delegate equality compares target and method, so assigning an equivalent
                // delegate is ignored.
                if (object.Equals(_OnConfirm, value))
                    return;

                _OnConfirm = value;
                OnPropertyChanged(nameof(OnConfirm));
            }
        }

        #endregion
        #region Construction
        public InputBoxView()
        {
            InitializeComponent();
            // Bindings in the markup resolve against this dialog's own properties.
            this.DataContext = this;
        }
        #endregion

        protected void OnPropertyChanged(String propertyName)
        {
            // With no subscribers the event is simply not raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            // The reset runs on every show, so a reused dialog does not keep the confirmation from
            // an earlier showing.
            this.Confirm = false;
        }

        public virtual void OKClick(Object sender, EventArgs e)
        {
            // The click handler only forwards to OK, so code can confirm the dialog without a
            // click event.
            this.OK();
        }

        public void OK()
        {
            // Confirm is set before CloseMe, so anything reacting to the close already sees true.
            // The callback runs only after the dialog has been closed.
            this.Confirm = true;
            this.CloseMe();
            OnConfirm?.Invoke();
        }
    }
}
