/// <summary>
/// Story events that DashP1Extension sends to StoryManager with a solution id.
/// </summary>
public enum StoryEventType
{
    REVEAL_SOLUTION,
    COMPLETE_DECISION
}
