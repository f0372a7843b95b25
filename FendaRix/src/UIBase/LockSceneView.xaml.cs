/*
 * Password prompt dialog that gates access to a scene. The view is its own DataContext, so its
 * XAML binds directly to these properties, whose setters store only changed values. The caller
 * supplies SceneNo and four delegates. OKClick runs from the OK button or from Enter in the
 * password box. It passes SceneNo and the typed password to OnCheckAuth, then calls OnConfirm on
 * success or OnFail otherwise, and CloseClick runs Close. InitShow clears the password box and
 * Confirm each time the dialog is shown again.
 */
using ACME.Base;
using PropertyChanged;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ACME.UIBase
{
    /// <summary>
    /// LockSceneView.xaml 的交互逻辑
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public partial class LockSceneView : DialogViewBase
    {


        /// <summary>
        /// 初始化
        /// </summary>
        public LockSceneView()
        {
            InitializeComponent();
            // Binding to itself instead of to a separate view model makes every property below
            // both the dialog's state and its binding source.
            DataContext = this;
        }

        /// <summary>
        /// 信息提示内容
        /// </summary>
        public string InfoText
        {
            get
            {
                return this.infoText;
            }
            set
            {
                // Ordinal comparison means a change only in letter case still counts as new text
                // and is stored.
                if (string.Equals(this.infoText, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.infoText = value;
            }
        }

        /// <summary>
        /// 标题名称
        /// </summary>
        public string TitleText
        {
            get
            {
                return this.titleText;
            }
            set
            {
                if (string.Equals(this.titleText, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.titleText = value;
            }
        }


        /// <summary>
        /// 文本内容
        /// </summary>
        public string TextValue
        {
            get
            {
                return this.textValue;
            }
            set
            {
                if (string.Equals(this.textValue, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.textValue = value;
            }
        }

        /// <summary>
        /// 场景需求
        /// </summary>
        public uint SceneNo
        {
            get
            {
                return this.sceneNo;
            }
            set
            {
                if (this.sceneNo != value)
                {
                    this.sceneNo = value;
                }
            }
        }

        /// <summary>
        /// 场景名称
        /// </summary>
        public string SceneName
        {
            get
            {
                return this.sceneName;
            }
            set
            {
                if (string.Equals(this.sceneName, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.sceneName = value;
            }
        }

        /// <summary>
        /// 输入的密码
        /// </summary>
        public string Pwd
        {
            get
            {
                return this.pwd;
            }
            set
            {
                if (string.Equals(this.pwd, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.pwd = value;
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public bool Confirm
        {
            get
            {
                return this.confirm;
            }
            set
            {
                if (this.confirm != value)
                {
                    this.confirm = value;
                }
            }
        }

        /// <summary>
        /// 验证处理
        /// </summary>
        public Func<uint, string, ErrorEventArgs> OnCheckAuth
        {
            get
            {
                return this.onCheckAuth;
            }
            set
            {
                // Delegate equality compares target and method, so assigning an equal delegate
                // again changes nothing.
                if (!object.Equals(this.onCheckAuth, value))
                {
                    this.onCheckAuth = value;
                }
            }
        }

        /// <summary>
        /// 确定处理
        /// </summary>
        public Action<uint?> OnConfirm
        {
            get
            {
                return this.onConfirm;
            }
            set
            {
                if (!object.Equals(this.onConfirm, value))
                {
                    this.onConfirm = value;
                }
            }
        }

        /// <summary>
        /// 失败处理
        /// </summary>
        public Action OnFail
        {
            get
            {
                return this.onFail;
            }
            set
            {
                if (!object.Equals(this.onFail, value))
                {
                    this.onFail = value;
                }
            }
        }

        /// <summary>
        /// 关闭处理
        /// </summary>
        public Action Close
        {
            get
            {
                return this.close;
            }
            set
            {
                if (!object.Equals(this.close, value))
                {
                    this.close = value;
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="ctx"></param>
        public override void InitShow(ACME.Interface.IContext ctx)
        {
            // The base initialisation runs first. Then the box and Confirm are reset, so an
            // earlier entry does not carry over into the next showing.
            base.InitShow(ctx);
            this.txtPassword.Text = string.Empty;
            this.Confirm = false;
        }

        /// <summary>
        /// 关闭图标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void CloseClick(object sender, EventArgs e)
        {
            // Close is a caller-supplied delegate; if none is set, clicking the close icon does
            // nothing.
            if (this.Close != null)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 密码校验处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OKClick(object sender, EventArgs e)
        {

            // The password is read from txtPassword.Text directly, not from Pwd, which is never
            // bound in the XAML. An empty entry shows the prompt and does not reach OnCheckAuth.
            if(this.txtPassword.Text.IsNullOrEmpty())
            {
                errorMsg.Text = "请输入密码";
                errorMsg.Visibility = Visibility.Visible;
                return;
            }
            // OnCheckAuth has to be assigned before a non-empty entry is submitted. The result
            // counts as success only when it is not null and its Reason is FailReason.NONE; a null
            // result or any other reason goes to OnFail.
            ACME.Base.ErrorEventArgs result = this.OnCheckAuth(this.SceneNo, this.txtPassword.Text);
            if (result != null && result.Reason == Base.FailReason.NONE)
            {
                if (this.OnConfirm != null)
                {
                    // SceneNo converts implicitly to uint?, so OnConfirm receives a value here,
                    // never null.
                    this.OnConfirm(this.SceneNo);
                }
            }
            else
            {
                // The dialog stays as it is with the typed password still in the box; what follows
                // is up to OnFail.
                if (this.OnFail != null)
                {
                    this.OnFail();
                }
            }
        }

        /// <summary>
        /// 获取焦点后回车事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key.Return is the Enter key. Marking this tunnelling preview event handled keeps the
            // text box and later KeyDown handlers from also acting on it. Enter then behaves
            // exactly like the OK button.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                this.OKClick(sender, e);
            }
        }

        private string infoText;

        private string titleText;

        private string textValue;

        private uint sceneNo;

        private string sceneName;

        private string pwd;

        private bool confirm;

        private Func<uint, string, ErrorEventArgs> onCheckAuth;

        private Action<uint?> onConfirm;

        private Action onFail;

        private Action close;
    }
}
