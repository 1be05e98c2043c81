/// <summary>
/// Two scene states: menu is 0 and mission is 1.
/// </summary>
public enum SceneState
{
    menu, mission
}
