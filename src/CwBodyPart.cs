/// <summary>
/// Four values numbered 0 to 3; leftHand is the default.
/// </summary>
public enum CwBodyPart
{
    leftHand, rightHand, tail, other
}
