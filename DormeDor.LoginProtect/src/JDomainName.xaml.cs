/*
 * Provides a domain-name entry dialog: the JDomainName view lets Enter submit through its data
 * context, and JDomainNameViewModel holds the entered name and decides when saving is allowed.
 * Pressing Enter with nonblank text calls the view model's SaveCommand, whose save hook sets
 * DialogResult to true, while the close hook sets it to false.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PC.Common;
using PC.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// 域名录入控件
    /// </summary>
    public partial class JDomainName : UserControl
    {
        /// <summary>
        /// Handlers are attached after InitializeComponent because txtDomainName is only assigned
        /// once the XAML has been loaded.
        /// </summary>
        public JDomainName()
        {
            InitializeComponent();
            this.txtDomainName.KeyDown += new KeyEventHandler(txtDomainName_KeyDown);
            this.Loaded += new RoutedEventHandler(JDomainName_Loaded);
        }

        void JDomainName_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing and selecting all on Loaded lets the user overwrite any prefilled name by
            // typing straight away.
            this.txtDomainName.Focus();
            this.txtDomainName.SelectAll();
        }

        void txtDomainName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            // Whitespace-only input is ignored here, the same rule canExecute_Save applies to
            // ADName.
            if (String.IsNullOrEmpty(this.txtDomainName.Text.Trim()))
                return;
            if (this.DataContext == null)
                return;
            if (!(this.DataContext is DialogViewModel))
                return;
            (this.DataContext as DialogViewModel).SaveCommand.Execute(null);
        }
    }

    /// <summary>
    /// 域名录入控制器
    /// </summary>
    public class JDomainNameViewModel : DialogViewModel
    {
        public String ADName
        {
            get { return adName; }
            set
            {
                if (adName != value)
                {
                    adName = value;
                    this.RaisePropertyChanged("ADName");
                }
            }
        }
        private String adName = String.Empty;

        /// <summary>
        /// 初始化
        /// </summary>
        public JDomainNameViewModel() : base()
        {
            this.DlgTitle = "设置域名";
        }

        protected override Boolean canExecute_Save(object param)
        {
            return !String.IsNullOrWhiteSpace(ADName);
        }

        protected override void execute_Save(object param)
        {            
            this.DialogResult = true;
        }

        protected override void execute_Closed(object param)
        {
            this.DialogResult = false;
        }
    }
}
