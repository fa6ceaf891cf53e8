namespace Gravity.Farm
{
    /// <summary>
    /// Errors the server reports on its own (ClientService.NotifyErrorEvent).
    /// </summary>
    public enum ServerError
    {
    }
}
