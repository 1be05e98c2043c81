using UnityEngine;

/// <summary>
/// One row of the fortress leaderboard: rank, name, floor, time and the hero's icon.
/// </summary>
public class ECLeaderboardItems : MonoBehaviour
{
    public UILabel rank;
    public UILabel username;
    public UILabel floor;
    public UILabel time;
    public UISprite charIcon;

    public void SetValues(int _rank, string _username, string _floor, string _time, string _charIcon)
    {
        rank.text = "#" + _rank;
        username.text = _username;
        floor.text = _floor;
        time.text = _time;
        charIcon.spriteName = _charIcon;
    }
}
