/*
 * Enum of email kinds, each with a fixed explicit number.
 */
namespace Common.Enums
{
    public enum EmailType
    {
        BookingCancelledByAdmin = 1,
        CovidCancellation = 2,
        PasswordReset = 3,
        ForgotUsername = 4

    }
}
