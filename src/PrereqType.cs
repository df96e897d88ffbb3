/// <summary>
/// TRIGGER fires a card once its ids are in the history, EVENT_CARD puts it on the draw stack.
/// </summary>
public enum PrereqType
{
    TRIGGER,
    EVENT_CARD
}
