/*
 * A holder for a whitelist payload whose shape is left open as an untyped object.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using System;
    using JRpc;
    using JRpc.DataTransfer;
    using PC.Common;

    #endregion Using Directives

    public class rule_web_secure_white_list_vo : BaseVO
    {
        /// <summary>
        /// An auto-property with no change notification, unlike the other models here, so bindings
        /// do not see reassignment.
        /// </summary>
        public Object rule_web_secure_white_list { get; set; }
    }
}
