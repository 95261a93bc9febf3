/// <summary>
/// A character's equipment slots; count is the number of slots.
/// </summary>
public enum CharEquip
{
    e_Hair,
    e_Torso,
    e_Leg,
    e_Feet,
    count,
}
