namespace iBardWpfClient.Services.Lifecycle
{
    /// <summary>
    /// Where the session stands; NotLogged before the first login, Unlogged after a logout or a failed login.
    /// </summary>
    public enum LoginState
    {
        NotLogged,
        Logging,
        Logged,
        Unlogged
    }
}
