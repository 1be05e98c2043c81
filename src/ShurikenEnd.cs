/// <summary>
/// Two ShurikenEnd values: destroy is 0 and ezPooling is 1.
/// </summary>
public enum ShurikenEnd
{
    destroy, ezPooling
}
