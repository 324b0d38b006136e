// The game's server. It is not part of this source; the address points at this machine unless it is
// set to another.
public static class ServerConstants
{
    public static string ServerURL = "http://localhost:8080/";
    public const string VerifyPurchasePath = "verifyPurchase";

    public enum ResponceStatusCodes
    {
        NetworkError = -1,
        Failed = 0,
        Success = 1
    }
}
