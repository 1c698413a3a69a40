namespace Helpers
{
    /// <summary>
    /// An item that Functions.Choose picks with chance Weight / total weight.
    /// </summary>
    public interface IWeighted
    {
        int Weight { get; set; }
    }
}
