namespace iBardWpfClient.Services.Lifecycle
{
    /// <summary>
    /// Where the session stands. NotLogged and Unlogged are one state (no user logged in): the
    /// login service sets Unlogged after a logout or a failed login, the tray icon reads NotLogged.
    /// </summary>
    public enum LoginState
    {
        NotLogged,
        Logging,
        Logged,
        Unlogged = NotLogged
    }
}
