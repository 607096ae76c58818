// Stand-in for the native bridge's achievement record (global namespace, as AppEventHandler.cs sees it).
public class AchievementInfo
{
    public AchievementInfo(string id, bool obtained) { Id = id; Obtained = obtained; }
    public string Id { get; private set; }
    public bool Obtained { get; private set; }
}
