// Stand-in for DarkTonic's Master Audio: the game only imports its namespace, so it holds just the manager type.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio : UnityEngine.MonoBehaviour
    {
    }
}
