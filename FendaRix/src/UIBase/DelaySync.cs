/*
 * Dialog holding a MainViewModel and an IController, neither set here. Cancel and Save each just
 * close it through CloseMe, which forwards to the base implementation.
 */
using System.Windows;
using System.Windows.Controls;
using ACME.Interface;
using ACME.ViewModel;

namespace ACME.UIBase
{
    public class DelaySync : DialogViewBase
    {
    
        public MainViewModel Vm { get; set; }//添加数据模型实例

        public IController Controller { get; set; }



        public override void CloseMe()//关闭窗体
        {
            base.CloseMe();//关闭当前对象
        }

        protected void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        protected void Save_Button_Click(object sender, RoutedEventArgs e)
        {

            CloseMe();
        }

        protected void Calc_Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
