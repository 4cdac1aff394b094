namespace com.m3839.sdk
{
    /// <summary>Result of the licence check.</summary>
    public enum Status
    {
        Success,
        NotInstallError,
        UnExpected,
    }
}
