// Plain stand-in for the ad service: no ad is shown here.
public static class MyAdvertisement
{
    public static void ShowFullNormal()
    {
    }
}
