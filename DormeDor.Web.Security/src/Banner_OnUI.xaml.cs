/*
 * A dialog for editing a single banner value for a machine. The constructor pre-fills the text box
 * from the first entry of the model's item list. Saving checks the text locally, then sends two
 * XML attribute entries through XmlDocumentViewModel for the machine id passed in. When the
 * asynchronous reply arrives, it logs the result and returns to the UI thread. On success it
 * writes the value back into the shared SecurityConfigVO and closes the dialog. On failure it
 * shows an error and leaves the dialog open.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using PC.Common;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    #endregion Using Directives

    public partial class Banner_OnUI : UserControl
    {
        private String _machineId;
        private SecurityConfigVO _model;
        private ServiceViewModel _service_vm;

        public Banner_OnUI(SecurityConfigVO model, String machineId)
        {
            InitializeComponent();
            if (model != null)
            {
                // Takes the first stored value, or an empty string when the list is empty; item
                // itself must not be null, because Count is read before any check.
                var kk = model.item.Count > 0 ? model.item[0] : "";
                this.txtName.Text = kk;
            }
            this._model = model;
            this._machineId = machineId;
            // The service view model is created here for this machine id but is not read anywhere
            // else in this class.
            this._service_vm = ServiceViewModel.CreateInstance(this._machineId);
        }

        #region buttonclick

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Counts bytes in the system default encoding, not characters. Because the regex below
            // allows only ASCII letters and digits, a text that passes both checks has at most 6
            // characters; for example "abc1234" is 7 bytes and is rejected here.
            var len = System.Text.Encoding.Default.GetBytes(this.txtName.Text).Length;
            if (len > 6)
            {
                PC.Common.MessageBox.Show(Resource.GetWindow(this), "最长6位！");
                return;
            }

            // The "+" means at least one character is required, so an empty box is rejected here
            // with the letters-or-digits message.
            var kk = System.Text.RegularExpressions.Regex.IsMatch(txtName.Text, "^[a-zA-Z0-9]+$");
            if (kk == false)
            {
                PC.Common.MessageBox.Show(Resource.GetWindow(this), "只支持英文或数字！");
                return;
            }

            // The mask stays up until the callback below runs; only the failure branch clears it,
            // because on success the whole control is closed.
            this.jMask1.ShowMask = true;
            // Both entries set attributes on the same "/banner_on" path: "value" carries the text
            // and "bool" is set to "1" to switch the rule on.
            var list = new System.Collections.Generic.List<JRpc.DataTransfer.WebXmlConent>();
            var tmp1 = new JRpc.DataTransfer.WebXmlConent
            {
                is_attr = true,
                path = "/" + SecurityRuleType.banner_on.ToString(),
                name = "value",
                value = this.txtName.Text
            };
            list.Add(tmp1);
            var tmp2 = new JRpc.DataTransfer.WebXmlConent
            {
                is_attr = true,
                path = "/" + SecurityRuleType.banner_on.ToString(),
                name = "bool",
                value = "1"
            };
            list.Add(tmp2);

          // The callback may run off the UI thread, so every change to the controls and the bound
          // model is pushed through Dispatcher.BeginInvoke.
          XmlDocumentViewModel.CreateInstance(this._machineId).set_webfilter_contents_async(PC.Common.eFuncType.Web_Security, list, (tmp_result) =>
          {
              ClientLog.UploadLogToCloudCenter(this._machineId, "DataTransfer.call_set_webfilter_attr_async", "隐藏服务器的Web环境信息 ",
                  OperationLogType.Modify, tmp_result, tmp_result.Desc());

              this.Dispatcher.BeginInvoke((Action)(() =>
              {
                  if (tmp_result == false)
                  {
                      jMask1.ShowMask = false;
                      PC.Common.MessageBox.Show(Resource.GetWindow(this), "保存失败！" + tmp_result.Desc());
                      // On failure, power is reset to false only when no value is stored, so the
                      // rule is never left on with an empty item list.
                      if (this._model.power && this._model.item.Count == 0)
                      {
                          this._model.power = false;
                      }
                  }
                  else
                  {
                      // The model is updated only after the server confirms the save. Clear then
                      // Add leaves exactly one entry, the one the constructor reads back as
                      // item[0].
                      this._model.item.Clear();
                      this._model.item.Add(this.txtName.Text);
                      this._model.power = true;
                      PC.Common.JElementHelper.Close(this, true);
                  }
              }));
          });
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            PC.Common.JElementHelper.Close(this, false);
        }

        #endregion buttonclick
    }
}
