using System;
using System.Globalization;

/// <summary>
/// A line of the monitoring logs. Creating one adds it to the monitoring program; empty date and time
/// take the story's current date and time.
/// </summary>
public class MonitoringLogMessage : IComparable<MonitoringLogMessage>
{
    public DateTime Time;
    public string Message;

    public MonitoringLogMessage(string date, string time, string message)
    {
        DateTime now = ProgramSupervisor.instance.StoryManager.CurrentDateTime;
        Time = DateTime.ParseExact((date == "" ? now.ToString("dd.MM.yyyy") : date) + " " + (time == "" ? now.ToString("HH:mm") : time),
            "dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture);
        Message = message;
        ProgramSupervisor.instance.MonitoringProgram.logs.Add(this);
    }

    public int CompareTo(MonitoringLogMessage other)
    {
        return Time.CompareTo(other.Time);
    }

    public override string ToString()
    {
        return Time.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture) + "  " + Message;
    }
}
