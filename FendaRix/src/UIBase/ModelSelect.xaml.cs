/*
 * Lets the user pick a device model from a fixed list of radio options. SetInit fills the list and
 * preselects a model, each checked radio button records its text in ModelSelected, and OK passes
 * that model to OnSelected, or shows a prompt if none is chosen.
 */
using ACME.Base;
using ACME.Device;
using ACME.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ACME.UIBase
{
    /// <summary>
    /// ModelSelect.xaml 的交互逻辑
    /// </summary>
    public partial class ModelSelect : UserControl
    {
       public string ModelSelected
        {
            get; set;
        }
        public Action<string> OnSelected ;
        public string  ProtocolVersionSelected
        {
            get; set;
        }
        List<string> ModelOptions = new List<string>() {
            "810","812","1012","1212","1216","1618"

        };
        List<string> ProtocolVersionOptions = new List<string>()
        {
            "V1.1","V1.2","V1.3"
        };
        public ModelSelect()
        {
            this.InitializeComponent();

        }
        /// <summary>
        /// Marks the option equal to the given one as selected. A null or empty option leaves
        /// ModelSelected as it was.
        /// </summary>
        public void SetInit(string option)
        {
            List<SingleSelection> op = new List<SingleSelection>();
            foreach (var s in ModelOptions)
            {
                var item = new SingleSelection()
                {
                    DisplayText = s,                  
                };
                if (s == option)
                {
                    item.Selected = true;
                }
                op.Add(item);
            }
            if(!ACME.Base.StringUtil.IsNullOrEmpty(option))
            ModelSelected = option;
            models.ItemsSource = op;
        }
       /// <summary>
       /// If OnSelected is unset, a valid choice does nothing visible.
       /// </summary>
       private  void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!ACME.Base.StringUtil.IsNullOrEmpty(ModelSelected))
            {
                OnSelected?.Invoke(ModelSelected);
            }
            else
            {
                new MessageBox("Message.PleaseSelectModel", "Text.Tip",
                                     MessageBoxImage.Asterisk, MessageBoxButton.OK).ShowDialog();             
            }
        }
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton r = sender as RadioButton;
            if(r != null)
            {
                // Reads the model text from the item bound to the checked button.
                if (r.IsChecked.GetValueOrDefault())
                {
                    SingleSelection one = r.DataContext as SingleSelection;
                    ModelSelected = one.DisplayText;
                }               
            }
        }
    }
}
