/*
 * The dialog view model for editing one security rule, held in Content as a SecurityItemVO. Save
 * becomes available only when both the rule text and its description are filled in. Saving then
 * checks that the rule text compiles as a .NET regular expression before closing with a true
 * result.
 */
namespace DormeDor.Web.Security
{
    using System;
    using PC.Common;
    using JRpc;
    using JRpc.DataTransfer;
    using System.Text.RegularExpressions;

    public class RuleSettingViewModel : DialogViewModel
    {
        private SecurityItemVO content;
        /// <summary>
        /// The setter raises no property change, so bindings see a newly assigned Content only if
        /// they read it again.
        /// </summary>
        public SecurityItemVO Content
        {
            get { return content; }
            set
            {
                if (content != value)
                {
                    content = value;
                }
            }
        }

        public RuleSettingViewModel(String machieId)
            : base(machieId)
        {
        }

        /// <summary>
        /// Empty override, so this dialog adds nothing to the base class's cache list.
        /// </summary>
        protected override void AddToCacheList()
        {
        }

        protected override void execute_Save(object param)
        {
            try
            {
                // The Regex is built only to validate the pattern. An invalid pattern such as "("
                // throws ArgumentException, so DialogResult is never set and the error text is
                // shown instead.
                Regex reg = new Regex(Content.rule);
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    PC.Common.MessageBox.Show(ViewBaseWin, "规则内容输入不合法，" + ex.Message);
                }));
            }
        }

        protected override bool canExecute_Save(object param)
        {
            // Whitespace-only text still counts as filled in; only null or empty strings disable
            // Save.
            if (this.Content == null || string.IsNullOrEmpty(this.Content.rule) ||
                string.IsNullOrEmpty(this.Content.description))
            {
                return false;
            }
            return true;
        }

        protected override void execute_Closed(object param)
        {
            this.DialogResult = false;
        }
    }
}
