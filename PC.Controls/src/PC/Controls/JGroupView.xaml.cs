/*
 * Dialog body for creating a new server group or renaming an existing one. The group passed in is
 * copied into Content, which is the DataContext, and a non-empty lastName switches the control
 * into rename mode. Text changes and Enter gate submitting through btnSubmit.IsEnabled. Submit
 * validates the name, shows a mask on the host window, and calls RenameGroup or AddGroup on the
 * view model. A callback whose errorcode is "0" closes the dialog; any other code shows errormeg
 * and keeps the dialog open.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PC.Common;
using System.Windows.Input;

namespace PC.Controls
{
    public partial class JGroupView : UserControl
    {
        #region Attribute
        public ServerGroup Content { get; private set; }
        private bool isInit;
        private MainCloudViewModel tmp_cloud_main_vm;
        private Window tmp_base_win;
        /// <summary>
        /// Stays empty in add mode and holds the original name in rename mode; every add-or-rename
        /// branch below checks it.
        /// </summary>
        private string lastName = string.Empty;
        #endregion
        public JGroupView()
        {
            this.JGroupViewEx(null);
        }
        public JGroupView(ServerGroup param)
        {
            this.JGroupViewEx(param);
        }

        private void JGroupViewEx(ServerGroup param)
        {
            InitializeComponent();
            
            // With no group given, a blank group is used and lastName stays empty, so the dialog
            // acts as add.
            if (param == null)
            {
                param = new ServerGroup();
            }
            else
            {
                lastName = param.name;
            }

            // Only id and name are copied, so edits made through binding never touch the caller's
            // object.
            Content=new ServerGroup(){ id=param.id, name=param.name};
            tmp_cloud_main_vm = MainCloudViewModel.CreateInstance();
            
            DataContext = Content;
            PreviewKeyDown += new KeyEventHandler(JGroupView_PreviewKeyDown); 
            Loaded += new RoutedEventHandler(JGroupView_Loaded);
        }

        void JGroupView_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit) { return; }
            isInit = true;
            // The host window is looked up only after load; if none is found, setMask does
            // nothing.
            tmp_base_win = Resource.GetWindow(this);
            // Reads Content.name rather than the box text. An empty name disables submit. In
            // rename mode, submit is also disabled when the group id is missing from ItemSource or
            // the name matches the stored one after trimming and lower-casing: stored "Web" and
            // typed " web " gives a disabled button.
            txtName.TextChanged += new TextChangedEventHandler((by, @as) =>
            {
                if (string.IsNullOrEmpty(Content.name))
                {
                    btnSubmit.IsEnabled = false;
                    return;
                }

                if (!string.IsNullOrEmpty(lastName))
                {
                    ServerGroup tmpSrv = tmp_cloud_main_vm.ItemSource.FirstOrDefault(A => A.id == Content.id);
                    if (tmpSrv == null || tmpSrv.name.ToLower().Trim() == Content.name.ToLower().Trim())
                    {
                        btnSubmit.IsEnabled = false;
                        return;
                    }
                } 

                btnSubmit.IsEnabled = true;
            });

            txtName.Focus();
            // A prefilled name starts enabled and is fully selected, so typing replaces it.
            if (!string.IsNullOrEmpty(Content.name))
            {
                btnSubmit.IsEnabled = true;
                txtName.SelectAll();
            }
        }

        /// <summary>
        /// Enter submits only while the button is enabled, so it obeys the same rules as clicking.
        /// </summary>
        void JGroupView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            if (!btnSubmit.IsEnabled)
            {
                return;
            }

            btnSubmit_Click(sender, e);
        }
        #region Event Handle
        /// <summary>
        /// 提交按钮
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Trims in place, so the trimmed name is also what gets sent.
            Content.name = Content.name.Trim();

            if ( string.IsNullOrEmpty(Content.name))
            {
                return;
            }

            if (Content.name.Contains("<script>")
                || Content.name.Contains("*"))
            {
                jError1.Text = "不允许输入特殊字符";
                txtName.Focus();
                txtName.SelectAll();
                return;
            }

            // Counts bytes in the system ANSI encoding, not characters. Under a double-byte code
            // page each CJK character counts as two: 7 such characters make 14 bytes and pass,
            // while 8 make 16 and fail.
            if (Encoding.Default.GetBytes(Content.name).Length > 14)
            {
                jError1.Text = "分组名称不能超过14个字符";
                txtName.Focus();
                txtName.SelectAll();
                return;
            }

            // An unchanged name in rename mode closes with a true result without sending any
            // request.
            if (!string.IsNullOrEmpty(lastName) && lastName.Trim() == Content.name.Trim())
            {
                JElementHelper.Close(this, true);
                return;
            }

            jError1.Text = string.Empty;
            // The mask stays up until the callback, and both callback branches hide it again.
            setMask(true, "数据提交中...");

            if (!string.IsNullOrEmpty(lastName))
            {
                // Rename path; the add path below is reached only when lastName is empty.
                tmp_cloud_main_vm.RenameGroup(Content, httpResult =>
                {
                    if (httpResult.errorcode != "0")
                    {
                        jError1.Text = httpResult.errormeg;
                        setMask(false, "");
                        txtName.Focus();
                        txtName.SelectAll();
                        return;
                    }

                    setMask(false, "");
                    JElementHelper.Close(this, true);
                });

                return;
            }

            tmp_cloud_main_vm.AddGroup(Content, httpResult =>
                {
                    if (httpResult.errorcode != "0")
                    {
                        jError1.Text = httpResult.errormeg;
                        setMask(false, "");
                        txtName.Focus();
                        txtName.SelectAll();
                        return;
                    }

                    setMask(false, "");
                    JElementHelper.Close(this, true);
                });
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without the true argument that the success paths pass.
            JElementHelper.Close(this);
        }
        #endregion
        /// <summary>
        /// Only WinDialog and WinSubDialog hosts get a mask; any other window type is ignored. The
        /// message is cleared whenever the mask is hidden.
        /// </summary>
        private void setMask(bool show,string message="")
        {
            if(tmp_base_win==null)
            {
                return;
            }

            bool showTmp = show;
            string msgTmp = showTmp ? message : string.Empty;

            if (tmp_base_win is WinDialog)
            {
                (tmp_base_win as WinDialog).ShowMask = showTmp;
                (tmp_base_win as WinDialog).Message = msgTmp;
            }
            else if (tmp_base_win is WinSubDialog)
            {
                (tmp_base_win as WinSubDialog).ShowMask = showTmp;
                (tmp_base_win as WinSubDialog).Message = msgTmp;
            }
        }
    }
}
