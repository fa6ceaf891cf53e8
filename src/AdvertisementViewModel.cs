using Gravity.Farm;

/// <summary>
/// Plays an ad through the server, which answers with ReplyViewAdEvent.
/// </summary>
public static class AdvertisementViewModel
{
    public static void PlayAd(AdCategory category)
    {
        ClientService.Instance.ServerService.ViewAd(category);
    }
}
