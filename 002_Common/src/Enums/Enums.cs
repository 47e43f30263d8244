/*
 * Several small enums: insight types, system logging action types, groups and lookup types, API
 * result codes, audit log types and cancellation reasons. Description attributes give display text
 * read through the Description extension.
 */
using System.ComponentModel;

namespace Common.Enums
{
    public enum VALSANOInsightTypes
    {
        [System.ComponentModel.Description("VALSANO Insight")]
        VALSANOInsight = 0,

        [System.ComponentModel.Description("File Upload")]
        FileUpload = 1
    }

    #region  "System Logging"

    public enum ActionTypes
    {
        [Description("Generic")]
        Generic = 1,
    }

    public enum ActionGroups
    {
        [Description("System")]
        System = 1,

        [Description("Event")]
        Event = 2,
    }

    public enum ActionLookupTypes
    {
        [Description("Invoice")]
        Invoice = 1,
    }

    /// <summary>
    /// Values below zero are failures, zero means unauthorised and positive values are successes,
    /// so a test for greater than zero covers both success codes.
    /// </summary>
    public enum ApiResultCode
    {
        ConnectionError = -2,
        UnexpectedError = -1,
        Unauthorised = 0,
        Success = 1,
        SuccessWithErrors = 2
    }

    /// <summary>
    /// Codes step by hundreds per kind of action; login failures use 501 to 507, so they stay in
    /// the 500 band with LogIn and LogOut.
    /// </summary>
    public enum AuditLogTypes
    {
        View = 100,
        Create = 200,
        Update = 300,
        Delete = 400,
        LogIn = 500,
        LogInError = 501,
        LoginErrorTooManyTimes = 502,
        LoginErrorAccountNotConfirmed = 503,
        LoginErrorAccountInactive = 504,
        LoginErrorIpRestricted = 505,
        LoginErrorInvalidClientAccount = 506,
        LoginErrorAccessDenied = 507,
        LogOut = 550
    }

    #endregion

    public enum CancellationReasons
    {
        Covid = 1
    }
}
