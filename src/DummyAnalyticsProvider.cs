/// <summary>
/// An IAnalyticsProvider whose send methods do nothing; EnableDebug is only stored.
/// </summary>
public class DummyAnalyticsProvider : IAnalyticsProvider
{
    public bool EnableDebug
    {
        get;
        set;
    }

    public void SendEvent(object obj)
    {
    }

    public void SendStandardEvent(object obj)
    {
    }
}
