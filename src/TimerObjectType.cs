/// <summary>
/// DASHBOARD_COUNTER and PENDING_INCIDENT timers are listed on the phase two dashboard.
/// </summary>
public enum TimerObjectType
{
    DEFAULT,
    PENDING_INCIDENT,
    DASHBOARD_COUNTER
}
