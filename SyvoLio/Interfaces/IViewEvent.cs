namespace SyvoLio.Interfaces
{
    /// <summary>
    /// Marks a view that handles its own appearing / disappearing events (the master page).
    /// </summary>
    public interface IViewEvent
    {
    }
}
