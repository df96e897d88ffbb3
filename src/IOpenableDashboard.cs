/// <summary>
/// The task dashboard the taskbar's task button opens and closes.
/// </summary>
public interface IOpenableDashboard
{
    void OpenExtension(bool open);
    bool ExtensionOpen { get; set; }
}
