namespace FenreVio
{
    /// <summary>
    /// State clips; the stance idle clips have the values of their CharStandState.
    /// </summary>
    public enum StateAnimNames
    {
        idle = (int)CharStandState.e_standing,
        ride_idle = (int)CharStandState.e_ride,
        supine_idle = (int)CharStandState.e_supine,
        prone_idle = (int)CharStandState.e_prone,
        prowl_idle = (int)CharStandState.e_prowl,
        combat_idle,
        blindage_idle,
        run,
        walk,
        rideTurnLeft,
        rideTurnRight,
        rideRun,
        rideWalk,
        supineMove,
        supineMoveFast,
        proneMove,
        proneMoveFast,
        prowlWalk,
        die,
        proneDie,
        supineDie,
        rideDie,
    }
}
