/*
 * Sends HTTP requests through LoginCloudBase.http_request, either as a synchronous GET or as
 * asynchronous POST and GET calls that report back through events. Each call builds a JResult that
 * defaults to failure. A status of 200 counts as success; any other status, or a null response
 * treated as status 0, counts as failure, and the response message is copied either way. The async
 * methods run the request inside an action given to Resource.RunWorkerAsync, then raise their
 * event through Application.Current.Dispatcher.BeginInvoke, so subscribe before calling.
 */
using JRpc.LoginCloudBase;
using System;


namespace PC.Common
{
    public class JRpcWebClient
    {

        /// <summary>
        /// Raised once per AsyncSendPost call with its JResult, including the early failure from
        /// the parameter check.
        /// </summary>
        public event JEventHandler OnSendPostCompleted;//结果
        public event JEventHandler OnSendGetCompleted;//结果

        public JRpcWebClient()
        {
        }

        /// <summary>
        /// 请求url-异步-post
        /// </summary>
        /// <param name="postUrl"></param>
        /// <param name="postString"></param>
        /// <returns></returns>
        public void AsyncSendPost(string postUrl, string postString)
        {
            JResult result = new JResult();
            result.Result = false;//默认失败
            // Empty arguments fail at once with the parameter message. The event is still raised
            // through the dispatcher rather than directly, so handlers run the same way in both
            // cases.
            if (string.IsNullOrEmpty(postUrl) || string.IsNullOrEmpty(postString))
            {
                result.Message = "参数不正确.";
                AsyncSendPostCompleted(result);
                return;
            }

            // The action captures result, postUrl and postString; this same JResult object is
            // filled in here and then handed to the event.
            Action action = () =>
            {
                try
                {
                    LoginCloudBase loginCloudBase = new LoginCloudBase();
                    HttpResult httpResult = loginCloudBase.http_request(postUrl, postString);
                    if (httpResult == null)
                    {
                        httpResult = new HttpResult();
                        // A null response becomes status 0, so it takes the failure branch; with
                        // an empty message the text becomes "URL请求失败:0".
                        httpResult.status = 0;
                    }

                    // Only exactly 200 counts as success. A 201 or 204 is reported as failure with
                    // the server message, or with "URL请求失败:" plus the status when that message is
                    // empty.
                    if (httpResult.status != 200)
                    {
                        if (string.IsNullOrEmpty(httpResult.message))
                        {
                            httpResult.message = "URL请求失败:" + httpResult.status;
                        }
                        result.Result = false;
                        result.Message = httpResult.message;
                    }
                    else
                    {
                        result.Result = true;
                        result.Message = httpResult.message;
                    }

                    AsyncSendPostCompleted(result);
                }
                catch(Exception ex)
                {
                    // Any exception from the request is reported through the same event, with the
                    // exception text as Message.
                    result.Message = ex.Message;
                    AsyncSendPostCompleted(result);
                }
            };

            Resource.RunWorkerAsync(action);

        }
        /// <summary>
        /// 异步暴露异常
        /// </summary>
        /// <param name="result"></param>
        private void AsyncSendPostCompleted(JResult result)
        {
            // BeginInvoke queues the handler call on the application's dispatcher and returns
            // without waiting, so the worker does not block on handlers.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (OnSendPostCompleted != null)
                    {
                        OnSendPostCompleted(result);
                    }
                }
                catch(Exception ex)
                {
                    // Exceptions thrown by a handler are logged through ClientLog.ConsoleLog and
                    // go no further.
                    ClientLog.ConsoleLog(ex);
                }

            }));
        }
        /// <summary>
        /// 请求url-异步-get
        /// </summary>
        /// <param name="postUrl"></param>
        /// <returns></returns>
        public void AsyncSendGet(string postUrl)
        {
            JResult result = new JResult();
            result.Result = false;//默认失败
            if (string.IsNullOrEmpty(postUrl))
            {
                result.Message = "参数不正确.";
                AsyncSendGetCompleted(result);
                return;
            }

            Action action = () =>
            {
                try
                {
                    // The URL is escaped inside the worker, so characters such as spaces become
                    // percent-escapes before the request. AsyncSendPost does not escape its URL.
                    postUrl = Uri.EscapeUriString(postUrl);

                    LoginCloudBase loginCloudBase = new LoginCloudBase();
                    // Passing an empty string as the second argument is what separates this call
                    // from the POST path.
                    HttpResult httpResult = loginCloudBase.http_request(postUrl, "");
                    if (httpResult == null)
                    {
                        httpResult = new HttpResult();
                        httpResult.status = 0;
                    }

                    if (httpResult.status != 200)
                    {
                        if (string.IsNullOrEmpty(httpResult.message))
                        {
                            httpResult.message = "URL请求失败:" + httpResult.status;
                        }
                        result.Result = false;
                        result.Message = httpResult.message;
                    }
                    else
                    {
                        result.Result = true;
                        result.Message = httpResult.message;
                    }

                    AsyncSendGetCompleted(result);
                }
                catch(Exception ex)
                {
                    result.Message = ex.Message;
                    AsyncSendGetCompleted(result);
                }
                
            };
            Resource.RunWorkerAsync(action);
        }
        /// <summary>
        /// 异步暴露异常
        /// </summary>
        /// <param name="result"></param>
        private void AsyncSendGetCompleted(JResult result)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (OnSendGetCompleted != null)
                    {
                        OnSendGetCompleted(result);
                    }
                }
                catch(Exception ex)
                {
                    ClientLog.ConsoleLog(ex);
                }

            }));
        }
        /// <summary>
        /// 请求url-get-同步
        /// </summary>
        /// <param name="postUrl"></param>
        /// <returns></returns>
        public JResult SendGet(string postUrl)
        {
            // Uses the same status mapping as the async calls, but the request runs on the
            // caller's thread and the JResult is returned directly instead of raising an event. On
            // an exception, Result is set back to false explicitly.
            JResult result = new JResult();
            result.Result = false;//默认失败
            if (string.IsNullOrEmpty(postUrl))
            {
                result.Message = "参数不正确.";
               
                return result;
            }
            try
            {
                postUrl = Uri.EscapeUriString(postUrl);
                LoginCloudBase loginCloudBase = new LoginCloudBase();
                HttpResult httpResult = loginCloudBase.http_request(postUrl, "");
                if (httpResult == null)
                {
                    httpResult = new HttpResult();
                    httpResult.status = 0;
                }

                if (httpResult.status != 200)
                {
                    if (string.IsNullOrEmpty(httpResult.message))
                    {
                        httpResult.message = "URL请求失败:" + httpResult.status;
                    }
                    result.Result = false;
                    result.Message = httpResult.message;
                }
                else
                {
                    result.Result = true;
                    result.Message = httpResult.message;
                }
            }catch(Exception ex)
            {
                result.Result = false;
                result.Message = ex.Message;
            }
            return result;
        }
    }
}
