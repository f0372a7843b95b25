/*
 * Shows a model picker seeded with an initial value. When the picker reports a choice, the window
 * stores it in ModelSelected and closes with DialogResult true; otherwise ModelSelected stays
 * empty.
 */
using System.Windows;
using System.Windows.Controls;
using ACME.UIBase;
using ACME.Base;
using ACME.ViewModel;
using ACME.Interface;

namespace ACME
{
    /// <summary>
    /// SelectModelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectModelWindow : Window
    {
        public string ModelSelected { get; set; } = string.Empty;
        public SelectModelWindow(string init)
        {
            InitializeComponent();

            modelSelect.SetInit(init);

            modelSelect.OnSelected = (s) =>
            {
                ModelSelected = s;
                this.DialogResult = true;
                this.Close();
                
            };
        }
    }
}
