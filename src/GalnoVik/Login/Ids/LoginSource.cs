namespace GalnoVik.Login.Ids
{
    public enum LoginSource
    {
        None,
        Facebook,
        Google,
        Android
    }
}
