/// <summary>
/// Query types a page can send; BrowserProgram and MonitoringProgram parse them by name, ignoring case.
/// </summary>
public enum JSQueryType
{
    REVEAL_SOLUTION,
    GET_RATING,
    MONITORING_GET_SERVER_STATUS,
    MONITORING_START_UPGRADE,
    LOG_MESSAGE
}
