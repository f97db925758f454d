/// <summary>
/// Whether a lucky card has been turned over.
/// </summary>
public enum CardState
{
    unopen,
    open
}
