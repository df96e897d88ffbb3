using System;

/// <summary>
/// A page of the monitoring program: the css class the monitoring html shows for it.
/// </summary>
[Serializable]
public class MonitoringPage
{
    public string name;
    public string htmlClass;
}

[Serializable]
public class MonitoringPageContainer
{
    public MonitoringPage[] pages;
    public string monitoringHtmlFile;
}
