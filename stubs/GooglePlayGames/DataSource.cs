// Stand-in for Google Play Games' BasicApi data-source choice.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadNetworkOnly
    }
}
