/// <summary>
/// What a trigger knows about the moment it fires; the buy-page triggers need nothing more than
/// the moment itself.
/// </summary>
public class TriggerParams
{
}
