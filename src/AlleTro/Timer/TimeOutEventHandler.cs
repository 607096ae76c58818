namespace AlleTro.Timer
{
    /// <summary>Called by a Timer when its time runs out.</summary>
    public delegate void TimeOutEventHandler();
}
