/// <summary>
/// A character's body parts; count is the number of parts.
/// </summary>
public enum CharPart
{
    e_head,
    e_armL,
    e_armR,
    e_legL,
    e_legR,
    e_torso,
    e_pelvis,
    count,
}
