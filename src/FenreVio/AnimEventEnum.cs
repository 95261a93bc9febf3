namespace FenreVio
{
    /// <summary>
    /// What AnimStateMachine reports about a clip. e_PlayAnim (sent when a clip starts) and
    /// e_AnimPlay (what AnimEventManager starts a clip's events on) are one value.
    /// </summary>
    public enum AnimEvent
    {
        e_AnimPlay = 0,
        e_PlayAnim = e_AnimPlay,
        e_AnimLoop,
        e_AnimStop,
    }
}
