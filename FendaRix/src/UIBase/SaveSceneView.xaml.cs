/*
 * Dialog that confirms saving a scene, optionally with a password. OKClick checks the password
 * when IfEncrypt is set and stores it in Pwd. OK then sets Confirm, closes the dialog and runs
 * OnConfirm. InitShow resets Confirm so each showing starts unconfirmed.
 */
using ACME.Base;
using ACME.Controller;
using ACME.Device;
using ACME.Interface;
using PropertyChanged;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace ACME.UIBase
{
    public partial class SaveSceneView : DialogViewBase, INotifyPropertyChanged
    {
        public string InfoText { get; set; }
        public string SceneTitle { get; set; }
        /// <summary>
        /// 保存数据时文本控件的文本
        /// </summary>
        public string TextValue { get; set; }
        public string OKText { get; set; }
        public string CancelText { get; set; }
        public uint SceneNo { get; set; }
        public string SceneName { get; set; }
        public string Pwd
        {
            get;set;
        }
        /// <summary>
        /// When true, a non-empty password from txtPassword is required before saving.
        /// </summary>
        public bool IfEncrypt { get; set; }

        public bool Confirm
        {
            get;set;
        }

        public Action OnConfirm
        {
            get; set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SaveSceneView()
        {
            InitializeComponent();           
            // Binds the XAML to this view's own properties.
            this.DataContext = this;
        }
        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            Confirm = false;
        }
        public virtual void OKClick(object sender, EventArgs e)
        {
            // With encryption on, an empty password shows the error text and leaves the dialog
            // open.
            if (IfEncrypt && StringUtil.IsNullOrEmpty(txtPassword.Text))
            {
                errorMsg.Text ="请输入密码";
                errorMsg.Visibility = Visibility.Visible;
            }
            else
            {
                if (IfEncrypt)
                {
                    Pwd = txtPassword.Text;
                }
                else
                {
                    // Pwd is cleared when not encrypting, so a password from an earlier save is
                    // not reused.
                    Pwd = "";
                }
                OK();
            }
        }
        /// <summary>
        /// 单纯关闭保存场景的dialog
        /// </summary>
        public void OK()
        {
            // Confirm is set before closing, and OnConfirm runs after CloseMe, so the callback
            // sees Confirm as true.
            Confirm = true;
            CloseMe();
            OnConfirm?.Invoke();
        }

    }
}
