/// <summary>
/// A single value, OnSceneStart, which is 0 and so the default.
/// </summary>
public enum ECConversationEvent
{
    OnSceneStart
}
