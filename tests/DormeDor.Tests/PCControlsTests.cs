using PC.Common;
using PC.Controls;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// PC.Controls (003) jobs whose logic runs without WPF; the controls themselves are checked by
    /// reading.
    /// </summary>
    public class PCControlsTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this static login mode is set again
        /// before each test, whatever an earlier test left in it.
        /// </summary>
        public PCControlsTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        [Fact]
        public void IpScopeText_ConvertsToNumbersAndBack_AWildcardIsNoNumber()
        {
            long begin = "192.168.1.0".ConvertIPToInt();
            // Each octet fills one byte, most significant first: 192, 168, 1, 0 give C0 A8 01 00.
            Assert.Equal(0xC0A80100L, begin);
            Assert.Equal("192.168.1.0", begin.ConvertIntToIP());
            // Why the batch editor turns "192.168.1.*" into a range before it is stored.
            Assert.Equal(-999L, "192.168.1.*".ConvertIPToInt());
        }

        [Fact]
        public void AlertLogLine_GivesIpAndFileLinks()
        {
            var ip = "来自 10.5.0.7 的登录已被拦截".SplitLog();
            Assert.Equal(new[] { "来自 ", "10.5.0.7", " 的登录已被拦截" }, ip.Select(A => A.KeyWord));
            Assert.Equal(new[] { false, true, false }, ip.Select(A => A.IsIPAddress));

            var file = "网页浏览实时防护:D:\\site\\x.html 文件已被拦截".SplitLog();
            // The file part may carry the spaces around the path, so only the trimmed text is
            // compared.
            Assert.Equal("D:\\site\\x.html", file.Single(A => A.IsFile).KeyWord.Trim());

            // A protection line with neither verdict is shown whole.
            string passed = "网页浏览实时防护:D:\\site\\x.html 已放行";
            Assert.Equal(passed, Assert.Single(passed.SplitLog()).KeyWord);
        }

        [Fact]
        public void CrashReport_CarriesTheExceptionToTheClientErrorLogApi()
        {
            Assert.EndsWith("/client/AddWinClientExceptionLog", eCloudAPIType.AddWinClientExceptionLog.GetPostUrl());
            ClientLogVO report = new InvalidOperationException("boom").Convert();
            Assert.Equal("boom", report.Message.Message);
            // An exception with an empty message yields no report at all.
            Assert.Null(new Exception("").Convert());
        }

        [Fact]
        public void FeedbackReply_OnlyErrorCodeZeroCloses()
        {
            // The message is read as JSON only when the call succeeded; errorcode "0" is the one
            // reply that closes the feedback.
            Assert.Equal("0", new JResult { Result = true, Message = "{\"errorcode\":\"0\"}" }.Convert().errorcode);
            var failed = new JResult { Result = false, Message = "timeout" }.Convert();
            Assert.Equal(("-1", "timeout"), (failed.errorcode, failed.errormeg));
            // A successful call whose body is not JSON gets this fixed text instead of the body.
            Assert.Equal("远程服务器未返回异常信息.", new JResult { Result = true, Message = "<html/>" }.Convert().errormeg);
        }
    }
}
