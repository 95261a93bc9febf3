/*
 * Three turn directions, with none being zero and so the default value.
 */
namespace FenreVio
{
    public enum TURN_DIR
    {
        none = 0,
        left,
        right,
    }
}
