/*
 * Two-field input dialog whose labels come from the constructor, with a default label when a name
 * is blank and a full-width colon appended. Either field can be marked required. Save closes with
 * a true result only when every required field has text after trimming; otherwise the click is
 * ignored. Cancel closes with false.
 */
using PC.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;

namespace PC.Controls
{
	public partial class JInputUIEx : UserControl
    {
        #region 初始化

        bool _non_null1, _non_null2;

        /// <summary>
        /// Callers read trimmed text, so leading and trailing spaces never reach them.
        /// </summary>
        public String PropertyValue1 { get { return this.tbox1.Text.Trim(); } }

        public String PropertyValue2 { get { return this.tbox2.Text.Trim(); } }

        public JInputUIEx(String propertyName1, Boolean non_null1, String propertyName2,Boolean non_null2)
		{
			this.InitializeComponent();

            this._non_null1 = non_null1;
            this._non_null2 = non_null2;
            
            if(String.IsNullOrWhiteSpace(propertyName1))
                this.tb1.Text = "属性名：";
            else
                this.tb1.Text = propertyName1 + "：";

            if(String.IsNullOrWhiteSpace(propertyName2))
                this.tb2.Text = "属性名：";
            else
                this.tb2.Text = propertyName2 + "：";
		}

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty because of the Trim, so Save does nothing.
            if (this._non_null1 && String.IsNullOrEmpty(this.tbox1.Text.Trim()))
                return;
            if (this._non_null2 && String.IsNullOrEmpty(this.tbox2.Text.Trim()))
                return;
            JElementHelper.Close(this, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this, false);
        }

        #endregion
    }
}
