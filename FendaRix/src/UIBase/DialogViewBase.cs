/*
 * Base for dialog views hosted in a MainWindowBase. InitShow stores the context that supplies the
 * controller, and CloseMe hides the view and asks the hosting window to drop it while it is still
 * the current dialog. Subclasses override CanClose to veto closing.
 */
using ACME;
using ACME.Interface;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    public class DialogViewBase : UserControl
    {
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DialogViewBase), new PropertyMetadata { DefaultValue = "" });

        public string Text
        {
            get => GetValue(TextProperty)?.ToString();
            set => SetValue(TextProperty, value);

        }

        public virtual bool CanClose()
        {
            return true;
        }

        protected IContext context;
        public virtual IContext Context
        {
            get => context;
            set => context = value;
        }
        /// <summary>
        /// Reads through Context on every access, so it throws NullReferenceException before
        /// InitShow or after ClearContext.
        /// </summary>
        protected IController controller { get => Context.Controller; }

        public virtual void InitShow(IContext ctx)
        {
            Context = ctx;
        }

        public virtual void ClearContext()
        {
            Context = null;
        }

        public virtual void CloseClick(object sender, EventArgs e)
        {
            CloseMe();
        }

        public virtual void CloseMe()
        {
            if (CanClose())
            {
                Visibility = Visibility.Collapsed;
                // The window is told to close the dialog only when this view is still its current
                // dialog; otherwise the view is just collapsed.
                var mw = this.FindParent<MainWindowBase>();
                if(mw!=null)
                {
                    if (mw.CurrentDialogView == this)
                        mw.CloseDialogView(true);
                }
            }
        }

    }
}
