namespace Implode
{
    /// <summary>
    /// Whether a gamer is signed in, as MainApp.getSignInState reports it.
    /// </summary>
    public enum SignInState
    {
        NotSignedIn,
        SignedIn,
    }
}
