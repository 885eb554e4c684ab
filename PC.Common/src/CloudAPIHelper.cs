/*
 * Builds and sends cloud API requests. GetPostUrl turns an eCloudAPIType into an https URL on the
 * configured cloud center. getCloudPostParamData turns a parameter list into a "message=" body
 * that holds a JSON object, optionally Base64-encoded and URL-escaped, and ExecCloudAPI posts that
 * body and converts the reply. All ExecAPI overloads lead to the list overload, which can first
 * ask the server through ExistRightsAsync whether the user holds the right for the function before
 * making the real call. Replies with error code 40 or 42 also raise a CloudDisconnect
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JRpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PC.Common
{
    public static class CloudAPIHelper
    {
        public static string GetPostUrl(this eCloudAPIType type)
        {
            return string.Format("https://{0}/client/{1}",
                YSClient.ClientConfig.CloudCenter, type.ToString());
        }

        /// <summary>
        /// Builds a body from nothing but the token, when token is true and a user is logged in.
        /// </summary>
        public static string getCloudPostParamData(bool token = true, bool isBase64 = true)
        {
            return getCloudPostParamData(null, token, isBase64);
        }

        /// <summary>
        /// Extension on the parameter list; a token is inserted into the caller's own list at index
        /// 0, and the "token" key check keeps a reused list from getting a second one.
        /// </summary>
        public static string getCloudPostParamData(this List<HttpsPostParam> para, bool token = true, bool isBase64 = true)
        {
            if (null == para) para = new List<HttpsPostParam>();

            // A token is added only when one is asked for, the list has no "token" key yet, and a
            // cloud user is logged in.
            if (token && 
                para.FirstOrDefault(A => A.Key=="token")==null &&
                Resource.LoginCloudUser!=null)
            {
                para.Insert(0,new HttpsPostParam() { Key = "token", Value = Resource.LoginCloudUser.accessToken });
            }

            // An empty list, for example token false with no parameters or no logged-in user,
            // yields an empty string rather than "message={}".
            if (null == para || para.Count == 0) return String.Empty;

            string jstr = "";
            para.ForEach(A =>
            {
                // Values are joined by hand: ints and anything that parses as JSON go in raw, and
                // the rest are quoted and escaped. For example token "ab" and id 5 give
                // {"token":"ab","id":5}.
                if (A.IsInt32)
                {
                    jstr += "\"" + A.Key + "\":" + A.Value + ",";
                }
                else if (JsonHelper.FromJsonString<object>(A.Value) != null)
                {
                    jstr += "\"" + A.Key + "\":" + A.Value + ",";
                }
                else
                {
                    jstr += "\"" + A.Key + "\":" + JsonConvert.ToString(A.Value) + ",";
                }
            });

            // Drops the comma after the last pair before the braces are added.
            jstr = jstr.TrimEnd(new char[] { ',' });
            jstr = "{" + jstr + "}";


            // Encoding first and escaping second keeps Base64 characters such as +, / and = intact
            // inside the form body.
            if (isBase64)
            {
                jstr = JsonHelper.Base64Encrypt(jstr);
                jstr = Uri.EscapeDataString(jstr);
            }

            jstr = "message=" + jstr;
            return jstr;
        }

        /// <summary>
        /// Asks the func_exist endpoint, with token and Base64 body, whether the user holds the
        /// right named func; the reply goes to callBack unchanged, and a null callBack is ignored.
        /// </summary>
        public static void ExistRightsAsync(eCloudAPIType func, Action<HttpsResult> callBack)
        {
            var rpara = new HttpsPostParam() { Key = "func", Value = func.ToString() };
            ExecCloudAPI(eCloudAPIType.func_exist, new List<HttpsPostParam>() { rpara }, 
                true, true, 
                (httpResult) =>
                {
                    if (callBack != null) callBack(httpResult);
                });
        }

        /// <summary>
        /// In single login mode the restart right is reported as granted without asking the server.
        /// </summary>
        public static void ExistResetServerRightsAsync(Action<HttpsResult> callBack)
        {
            if(Resource.LoginMode == eLoginMode.Single)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult() { errorcode = "0" });
                }
                return;
            }
            // Any other login mode asks the server about machine_restart.
            ExistRightsAsync(eCloudAPIType.machine_restart, callBack);
        }

        /// <summary>
        /// 重写的增强版方法
        /// </summary>
        /// <param name="cloudType">云地址</param>
        /// <param name="token">会自动加上token，传入false表示不加</param>
        /// <param name="isBase64">数据参数是否进行base64加密</param>
        /// <param name="callBack"></param>
        public static void ExecAPI(eCloudAPIType cloudType, 
            bool token = true, 
            bool isBase64 = true,
            bool isRights = false,
            bool isAutoMsg =false,
            Action<HttpsResult> callBack = null)
        {
            ExecAPI(cloudType, (List<HttpsPostParam>)null, token, isBase64, isRights, isAutoMsg, callBack);
        }

        public static void ExecAPI(eCloudAPIType cloudType,
            HttpsPostParam para,
            bool token = true,
            bool isBase64 = true,
            bool isRights = false,
            bool isAutoMsg = false,
            Action<HttpsResult> callBack = null)
        {
            if(null == para)
            {
                ExecAPI(cloudType,
                 (List<HttpsPostParam>)null, token, isBase64, isRights, isAutoMsg, callBack);
            }
            else
            {
                var paras = new List<HttpsPostParam>();
                paras.Add(para);
                ExecAPI(cloudType,
                 paras, token, isBase64, isRights, isAutoMsg, callBack);
            }
        }

        /// <summary>
        /// Main overload. With isRights false the call goes straight out. With isRights true the
        /// rights check decides: code "28" with isAutoMsg asks the user, any other non-"0" code is
        /// handed back to callBack without the real call, and "0" proceeds.
        /// </summary>
        public static void ExecAPI(eCloudAPIType cloudType, 
            List<HttpsPostParam> paras, 
            bool token = true, 
            bool isBase64 = true,
            bool isRights = false,
            bool isAutoMsg = false,
            Action<HttpsResult> callBack = null)
        {
            if (!isRights)
            {
                ExecCloudAPI(cloudType, paras, token, isBase64, callBack);
                return;
            }

            Action<HttpsResult> exec_Rights_complate = (callResult) =>
            {
                if(callResult.errorcode == "28" && isAutoMsg)
                {
                    // This resolves to this namespace's MessageBox, so errormeg is shown as the
                    // message and extramsg as the detail; only a Cancel result returns the rights
                    // result to callBack, and any other result makes the real call.
                    if(MessageBox.Show(callResult.errormeg, callResult.extramsg, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        if (callBack != null) callBack(callResult);
                        return;
                    }

                    ExecCloudAPI(cloudType, paras, token, isBase64, callBack);
                    return;
                }

                if (callResult.errorcode != "0")
                {
                    if (callBack != null) callBack(callResult);
                    return;
                }

                ExecCloudAPI(cloudType, paras, token, isBase64, callBack);
            };
            ExistRightsAsync(cloudType, exec_Rights_complate);
        }

        /// <summary>
        /// Posts the body to the function's URL; Resource.Convert turns the raw reply into an
        /// HttpsResult before the disconnect check and the callback.
        /// </summary>
        private static void ExecCloudAPI(eCloudAPIType cloudType, 
            List<HttpsPostParam> paras, 
            bool token, 
            bool isBase64,
            Action<HttpsResult> callBack)
        {
            var url = cloudType.GetPostUrl();
            var data = getCloudPostParamData(paras, token, isBase64);

            var rpcClient = new JRpcWebClient();
            rpcClient.OnSendPostCompleted += (sender) =>
            {
                var result = Resource.Convert(sender);

                // Codes 40 and 42 raise CloudDisconnect, and the result still reaches callBack
                // afterwards.
                if(result.errorcode == "40" ||
                    result.errorcode == "42" )
                {
                    IMessengerEx.Send(new NotificationMessage(result, result, null), eNotifyType.CloudDisconnect);
                }

                if (callBack != null) callBack(result);
            };
            rpcClient.AsyncSendPost(url, data);
        }
    }
}
